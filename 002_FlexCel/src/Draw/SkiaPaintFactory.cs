/*
 * Builds a new SKPaint that the caller owns and must dispose; antialiasing is turned on only when
 * requested.
 */
using SkiaSharp;

namespace FlexCel.Draw;

internal static class SkiaPaintFactory
{
    public static SKPaint CreatePaint(bool antiAlias)
    {
        SKPaint result = new SKPaint();
        if (antiAlias)
        {
            result.IsAntialias = true;
        }
        return result; 
    }
}
