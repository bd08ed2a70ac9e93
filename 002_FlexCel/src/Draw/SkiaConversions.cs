/*
 * Helpers that turn FlexCel drawing values (colors, rectangles, point arrays) into SkiaSharp types
 * and apply common canvas operations, with positions treated as points at 72 per inch.
 */
using SkiaSharp;
using FlexCel.Core;

namespace FlexCel.Draw;

internal static class SkiaConversions
{
    public static SKColor ToSKColor(TUIColor tUIColor)
    {
        return new SKColor(tUIColor.R, tUIColor.G, tUIColor.B, tUIColor.A);
    }

    public static void DrawImage(SKCanvas canvas, TUIRectangle r, SKBitmap image)
    {
        // DrawBitmap with a destination rectangle stretches the whole bitmap to fill that
        // rectangle.
        canvas.DrawBitmap(image, (SKRect)r, SKSamplingOptions.Default, null);
    }

    public static void SaveAndScale(SKCanvas canvas, double zoom)
    {
        // Save pushes the canvas state, so the caller must call Restore later to undo this scale.
        // The scale maps points to pixels: a zoom of 144 gives a factor of 2.
        canvas.Save();
        canvas.Scale((float)(zoom / 72), (float)(zoom / 72));
    }

    public static SKPoint[] ToSKPoints(TPointF[] tPointF)
    {
        SKPoint[] result = new SKPoint[tPointF.Length];
        for (int i = 0; i < tPointF.Length; i++)
        {
            result[i] = new SKPoint((float)tPointF[i].X, (float)tPointF[i].Y);
        }

        return result;
    }
}
