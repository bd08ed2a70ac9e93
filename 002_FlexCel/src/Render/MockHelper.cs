/*
 * Draws nothing and instead records the bounding box that drawing calls would cover, measured
 * after this object's own transform matrix is applied. Rectangle draws and fills, and strings,
 * pass the four corners of their area to CollectContent. CollectContent transforms the corners and
 * widens the running min/max box, which GetRange reads back. Lines, polygons, beziers and images
 * leave the box unchanged, and clip calls are ignored. Text measurement is delegated to the
 * wrapped graphics ti, and the sizes it returns are mapped through the current matrix. SaveState
 * and RestoreState keep a stack of matrix copies, so each RestoreState needs an earlier SaveState,
 * or Stack.Pop throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using FlexCel.Core;

namespace FlexCel.Render
{

    internal class MockHelper : TBaseGraphics
    {
        private readonly IFlxGraphics ti;
        private double minX;
        private double minY;
        private double maxX;
        private double maxY;
        /// <summary>
        /// Starts as the identity transform in six-value affine form, so points pass through
        /// unchanged until Rotate or Scale changes it.
        /// </summary>
        private double[] Matrix = { 1, 0, 0, 1, 0, 0 };
        private readonly Stack<double[]> MStack = new();

        /// <summary>
        /// Stays false until the first shape is recorded; until then GetRange returns a zero
        /// rectangle at the origin.
        /// </summary>
        private bool First;

        public MockHelper(IFlxGraphics ti)
        {

            this.ti = ti;
            this.minX = 0;
            this.minY = 0;
            this.maxX = 0;
            this.maxY = 0;
            this.First = false;
        }
        public override TUIRectangle ClipBounds => ti.ClipBounds;

        public override bool CanRenderRichText => false;

        public override void CreateSFormat()
        {
        }

        public override void DestroySFormat()
        {
        }

        public override void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] IsArray, TClippingStyle clippingStyle)
        {
        }

        public override void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
        {
        }

        public override void DrawAndFillRectangle(TUIPen pen, TUIBrush brush, double X, double Y, double Width, double Height)
        {
            Range(new TUIRectangle(X, Y, Width, Height));
        }

        public override void DrawImage(TUIImage Image, TUIRectangle elemRect, TUIRectangle imageSrcRect, long id, int left, int top, int right, int bottom, TUIColor mask, Stream original, Stream macro)
        {
        }

        public override void DrawLineWithoutArrows(TUIPen pen, double X1, double Y1, double X2, double Y2)
        {
        }

        public override void DrawLinesWithoutArrows(TUIPen pen, TPointF[] points)
        {
        }

        public override void DrawRectangle(TUIPen pen, double X, double Y, double Width, double Height)
        {
            Range(new TUIRectangle(X, Y, Width, Height));
        }

        public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double Y, bool Update, double letterSpacing, TUIInfo nfo)
        {
            // Measures through ti, which is untransformed, not through this class's own
            // MeasureString. CollectContent transforms the corners later, so using the transformed
            // size here would apply the matrix twice.
            var sz = ti.MeasureString(text, font, nfo);
            // The text box runs from the baseline Y up by the text height. For example, x=10, Y=50
            // and size 30x12 give corners (10,38) to (40,50).
            var p1 = new TPointF(x, Y - sz.Height);
            var p3 = new TPointF(x, Y);
            var p2 = new TPointF(x + sz.Width, Y - sz.Height);
            var p4 = new TPointF(x + sz.Width, Y);

            CollectContent(p1, p3, p2, p4);
            // The pen position advances by the untransformed width, matching the space in which x
            // was given.
            if (Update) x += sz.Width;
        }

        private void Range(TUIRectangle range)
        {
            var p1 = new TPointF(range.Left, range.Top);
            var p3 = new TPointF(range.Left, range.Bottom);
            var p2 = new TPointF(range.Right, range.Top);
            var p4 = new TPointF(range.Right, range.Bottom);
            CollectContent(p1, p3, p2, p4);
        }

        private void CollectContent(TPointF p1, TPointF p2, TPointF p3, TPointF p4)
        {
            // All four corners are transformed, not just two, because rotation can move any corner
            // to an extreme. The min/max over all four gives the axis-aligned box of the rotated
            // shape.
            p1 = Transform(p1); p2 = Transform(p2); p3 = Transform(p3); p4 = Transform(p4);

            var xMin = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
            var yMin = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);

            var xMax = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
            var yMax = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

            // The first shape seeds the box, so the zero starting values never enlarge it toward
            // the origin.
            if (!First)
            {
                minX = xMin; minY = yMin; maxX = xMax; maxY = yMax;
                First = true;
            }
            else
            {
                if (xMin < minX) minX = xMin;
                if (yMin < minY) minY = yMin;
                if (xMax > maxX) maxX = xMax;
                if (yMax > maxY) maxY = yMax;
            }
        }

        public override double IncX(double x, TFlxReadingOrder readingOrder)
        {
            return x;
        }

        /// <summary>
        /// Subtracting the transformed origin removes translation and keeps only scale and
        /// rotation. With a pure translation of (5,5), size (30,12) maps to (35,17) minus (5,5),
        /// giving (30,12) again. Under rotation the components can come out negative.
        /// </summary>
        private TUISize TransformSize(TUISize size)
        {
            var p1 = Transform(new TPointF(size.Width, size.Height));
            var o = Transform(TPointF.Empty);
            return new TUISize(p1.X - o.X, p1.Y - o.Y);
        }

        public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double Y, bool Update, double letterSpacing, TUIInfo nfo)
        {

            DrawString(text, font, decoration, brush, ref x, Y, Update, letterSpacing, nfo);
        }

        public override void FillRectangle(TUIBrush brush, TUIRectangle rect)
        {
            Range(rect);
        }
        public override void FillRectangle(TUIBrush brush, TUIRectangle rect, TClippingStyle clipping)
        {
            Range(rect);
        }

        public override void FillRectangle(TUIBrush brush, double x, double y, double width, double height)
        {
            Range(new TUIRectangle(x, y, width, height));
        }

        public override double FontDescent(TUIFont font)
        {
            return ti.FontDescent(font);
        }

        public override double FontLinespacing(TUIFont font)
        {
            // Taken from the font itself rather than from ti, and not passed through the matrix.
            return font.FontLinespacing();
        }

        public override double[] GetMatrix()
        {
            return Matrix;
        }

        public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TUIInfo Nfo)
        {
            return MeasureString(text, font, TPointF.Empty, Nfo);
        }

        public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TPointF Origin, TUIInfo nfo)
        {
            return TransformSize(ti.MeasureString(text, font, Origin, nfo));
        }

        public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo t, TUIFont fnt, TUIInfo nfo)
        {
            return TransformSize(ti.MeasureStringEmptyHasHeight(t, fnt, nfo));
        }

        public override void ResetClip()
        {
        }

        public override void RestoreState()
        {
            // Replaces the matrix with the last saved copy; calling this with no matching
            // SaveState throws on the empty stack.
            Matrix = MStack.Pop();
        }

        public override void Rotate(double dX, double dY, double angle)
        {
            // Moves the pivot (dX,dY) to the origin, rotates, then moves it back, so the rotation
            // turns around that point.
            TranslateMatrix(ref Matrix, dX, dY);
            Rotate(-angle);
            TranslateMatrix(ref Matrix, -dX, -dY);
        }

        public override void Scale(double X, double Y, double dX, double dY)
        {
            // Same pattern as Rotate: scaling is applied around the point (X,Y) rather than around
            // the origin.
            TranslateMatrix(ref Matrix, X, Y);
            Scale(dX, dY);
            TranslateMatrix(ref Matrix, -X, -Y);
        }

        public override void Scale(double X, double Y)
        {
            ScaleMatrix(ref Matrix, X, Y);
        }
        private void Rotate(double angle)
        {
            // Converts degrees to radians; for example, 90 gives π/2, so cos is 0 and sin is 1.
            var radAngle = angle * Math.PI / 180;
            var cos = Math.Cos(radAngle);
            var sin = Math.Sin(radAngle);

            RotateMatrix(ref Matrix, cos, sin);
        }

        public override void SaveState()
        {
            // Pushes a copy so that later changes to Matrix leave the saved state as it was.
            MStack.Push((double[])Matrix.Clone());
        }

        public override void SetClipIntersect(TUIRectangle rect)
        {
        }

        public override void SetClipReplace(TUIRectangle rect)
        {
        }

        public override TPointF Transform(TPointF p)
        {
            return Transform(p, Matrix);
        }

        /// <summary>
        /// The box is in transformed coordinates and covers only rectangles and strings recorded
        /// since construction.
        /// </summary>
        internal TUIRectangle GetRange()
        {
            return TUIRectangle.FromLTRB(minX, minY, maxX, maxY);
        }
    }
}
