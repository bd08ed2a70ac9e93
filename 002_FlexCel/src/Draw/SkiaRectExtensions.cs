/*
 * Rectangle size from edge coordinates; the result is negative when the edges are inverted.
 */
using SkiaSharp;
using FlexCel.Core;

namespace FlexCel.Draw;

#nullable disable
internal static class SkiaRectExtensions
{
    internal static float RectHeight(this SKRect r)
    {
        return r.Bottom - r.Top;
    }

    internal static float RectWidth(this SKRect r)
    {
        return r.Right - r.Left;
    }
}
