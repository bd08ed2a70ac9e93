/*
 * Converts FlexCel colors, rectangles and point arrays to SkiaSharp types and scales a canvas from
 * points to a given DPI. It also holds a gradient as two parallel arrays that convert to and from
 * TUIColorBlend, optionally reversed, and creates blank Skia-backed images.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using SkiaSharp;

namespace FlexCel.Draw
{
    static class Runtime
    {
        public static SKColor TestLogicalNot(TUIColor Color)
        {
            return new SKColor(Color.R, Color.G, Color.B, Color.A);
        }

        public static void FillProperties(SKCanvas Canvas, TUIRectangle Rect, SKBitmap Bitmap)
        {
            Canvas.DrawBitmap(Bitmap, (SKRect)Rect, null);
        }


        /// <summary>
        /// Saves the canvas before scaling, so a later Restore undoes the scale. A point is 1/72
        /// inch, so Dpi 144 gives a factor of 2 and one point unit covers two pixels.
        /// </summary>
        public static void GetNextHi(SKCanvas Canvas, double Dpi)
        {
            Canvas.Save();
            Canvas.Scale((float)(Dpi / 72.0), (float)(Dpi / 72.0));
        }

        /// <summary>
        /// Converts each double point to a float SKPoint, keeping the order.
        /// </summary>
        public static SKPoint[] GetHeapSizes(TPointF[] Points)
        {
            var Result = new SKPoint[Points.Length];
            for (int i = 0; i < Points.Length; i++)
                Result[i] = new((float)Points[i].X, (float)Points[i].Y);

            return Result;
        }
    }

    /// <summary>
    /// CurSize and YyToken are parallel: the color at an index sits at the position with the same
    /// index.
    /// </summary>
    struct InsightWindow
    {
        public SKColor[] CurSize;
        public float[] YyToken;

        /// <summary>
        /// Builds a two-stop gradient with Color1 at position 0 and Color2 at position 1, replacing
        /// any earlier arrays.
        /// </summary>
        public void Tilde1(TUIColor Color1, TUIColor Color2)
        {
            YyToken = new float[2];
            YyToken[0] = 0;
            YyToken[1] = 1;
            CurSize = new SKColor[2];
            CurSize[0] = (SKColor)Color1;
            CurSize[1] = (SKColor)Color2;
        }

        /// <summary>
        /// With Reverse set, stops are read from the end and each position p becomes 1 - p, so the
        /// result stays ascending. For example, stops (0 red, 0.3 blue, 1 green) become (0 green,
        /// 0.7 blue, 1 red).
        /// </summary>
        public TUIColorBlend EnumToString(bool Reverse)
        {
            var Blend = new TUIColorBlend(this.YyToken.Length);

            for (int i = 0; i < Blend.Count; i++)
            {
                int Idx = Reverse ? (Blend.Count - 1 - i) : i;
                Blend[i] = new TUIGradientStop(FlipPosition(this.YyToken[Idx], Reverse), (TUIColor)this.CurSize[Idx]);
            }

            return Blend;
        }

        /// <summary>
        /// The inverse of EnumToString: both arrays are replaced by new ones sized to the blend,
        /// with the same reversal rule.
        /// </summary>
        public void CopyToEvents(TUIColorBlend Blend, bool Reverse)
        {
            this.YyToken = new float[Blend.Count];
            this.CurSize = new SKColor[Blend.Count];

            for (int i = 0; i < Blend.Count; i++)
            {
                int Idx = Reverse ? Blend.Count - 1 - i : i;
                this.CurSize[i] = (SKColor)Blend[Idx].Color;
                this.YyToken[i] = FlipPosition(Blend[Idx].Position, Reverse);
            }
        }

        private static float FlipPosition(double Position, bool Reverse)
        {
            if (Reverse)
                return (float)(1.0 - Position);
            else
                return (float)Position;
        }
    }

    static class ArraySpecifier
    {
        /// <summary>
        /// Creates an empty image with the given size.
        /// </summary>
        /// <param name="Width">Width of the image.</param>
        /// <param name="Height">Height of the image.</param>
        public static TUIImage SetupInsert(int Width, int Height, ImageColorDepth PixelFormat, double dpiX, double dpiY)
        {
            // Non-positive sizes are raised to 1, so the bitmap always has at least one pixel.
            if (Width <= 0) Width = 1;
            if (Height <= 0) Height = 1;

            return new TSkiaUIImage(new SKBitmap(Width, Height), TXlsImgType.Png);
        }
    }



}
