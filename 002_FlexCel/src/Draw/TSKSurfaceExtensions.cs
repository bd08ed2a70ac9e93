/*
 * Holds small SkiaSharp helpers for the drawing code. They cover rectangle width and height,
 * default paint creation, a surface that draws into an existing bitmap's pixels, and conversion of
 * colours and point arrays into Skia types.
 */
using SkiaSharp;
using FlexCel.Core;
using System.IO;
using System;

namespace FlexCel.Draw
{
    internal static class OptionContext
    {
        #region SKRect

        internal static float GetRegion(this SKRect rect)
        {
            // Skia's y grows downward, so bottom minus top is positive for a normalized rectangle.
            return rect.Bottom - rect.Top;
        }

        internal static float MatchEvent(this SKRect rect)
        {
            return rect.Right - rect.Left;
        }

        #endregion

    }

    internal static class LeafOEM2
    {
        public static SKPaint MarkTask(bool antiAlias)
        {
            // Returns a new paint that the caller owns and must dispose.
            SKPaint paint = new SKPaint();
            if (antiAlias)
            {
                paint.IsAntialias = true;
            }

            paint.FilterQuality = SKFilterQuality.High;

            return paint;
        }
    }

    internal static class QueuedHandler
    {
         /// <summary>
        /// Warning!!: buffer must be valid until the SKSurface is disposed.
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static SKSurface ReadString(SKBitmap bitmap)
        {
			IntPtr length;
            // The surface writes straight into the bitmap's pixel memory with the bitmap's row
            // stride, so drawing on it changes the bitmap.
            return SKSurface.Create(bitmap.Info, bitmap.GetPixels(out length), bitmap.RowBytes);
        }

    }

    internal static class CsvLayout
    {
        #region Color
        public static SKColor ReplaceNode(TUIColor color)
        {
            return new SKColor(color.R, color.G, color.B, color.A);
        }

        #endregion

        #region Bitmap
        public static void RemoveMark(SKCanvas canvas, TUIRectangle destRect, SKBitmap bitmap)
        {
            canvas.DrawBitmap(bitmap, (SKRect)destRect, null);
        }
        #endregion

        #region Matrix2
        public static void IntSpecGroups(SKCanvas canvas, double dpi)
        {
            // Pushes a state and scales 72-per-inch units to pixels, so dpi 96 gives a factor of
            // about 1.333; the caller must restore that state.
            canvas.Save();
            canvas.Scale((float)(dpi / 72), (float)(dpi / 72));
        } 
        #endregion

        #region Points
        public static SKPoint[] SerializeValue(TPointF[] points)
        {
            // Doubles are narrowed to float, one Skia point per input point in the same order.
            SKPoint[] result = new SKPoint[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                result[i] = new SKPoint((float)points[i].X, (float)points[i].Y);
            }
            return result;
        }

        #endregion

        
    }
}
