/*
 * Small SkiaSharp helpers. One makes a paint with high filter quality, antialiased only for
 * printing. One wraps a bitmap's own pixel memory in a surface, so drawing on it writes into that
 * bitmap. Others convert colours and point arrays and draw a cached bitmap.
 */
using System;
using FlexCel.Core;
using SkiaSharp;

#pragma warning disable 1591 // disable warning on XML doc.
// ReSharper disable RedundantUsingDirective
namespace FlexCel.Draw
{
    internal static class OwinResponse
    {
        public static SKPaint GetMagnitude(bool forPrinting)
        {
            SKPaint result = new SKPaint();

            if (forPrinting)
            {
                result.IsAntialias = true;
            }

            result.FilterQuality = SKFilterQuality.High;

            return result;
        }
    }

    internal static class WithStatement
    {
        /// <summary>
        /// The surface shares the bitmap's pixels and row stride, so the bitmap must outlive it.
        /// </summary>
        public static SKSurface ReplaceText(SKBitmap sKBitmap)
        {
            IntPtr tmp;
            return SKSurface.Create(sKBitmap.Info, sKBitmap.GetPixels(out tmp), sKBitmap.RowBytes);
        }
    }

    internal static class LocalVarSig
    {
        public static SKColor TestCeil(TUIColor color)
        {
            return new SKColor(color.R, color.G, color.B, color.A);
        }

        public static void MyMethod(SKCanvas skCanvas, TUIRectangle destRectangle, SKBitmap cachedBackground)
        {
            skCanvas.DrawBitmap(cachedBackground, (SKRect)destRectangle);
        }

        /// <summary>
        /// Saves the canvas before scaling by n100/72, so the caller must Restore. Example: 96
        /// gives about 1.333.
        /// </summary>
        public static void OnQueryCursor(SKCanvas skCanvas, double n100)
        {
            skCanvas.Save();
            skCanvas.Scale((float)(n100 / 72), (float)(n100 / 72));
        }

        /// <summary>
        /// Converts each point to float precision.
        /// </summary>
        public static SKPoint[] TestDecode(TPointF[] p)
        {
            SKPoint[] result = new SKPoint[p.Length];
            for (int i = 0; i < p.Length; i++)
            {
                result[i] = new SKPoint((float)p[i].X, (float)p[i].Y);
            }
            return result;
        }
    }
}
// ReSharper restore RedundantUsingDirective
