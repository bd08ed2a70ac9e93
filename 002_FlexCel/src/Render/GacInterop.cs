/*
 * Measures how much room a drawing would take instead of painting it. GacInterop takes the usual
 * graphics calls, pushes each rectangle or string box through the current affine matrix and widens
 * one bounding box, which LongSize then returns. Scale, Rotate and the private Translate change
 * that matrix in place. SaveState and RestoreState keep copies of it on a stack, so they must be
 * called in pairs. Text sizes come from the wrapped canvas, and only rectangle and string calls
 * widen the box. CreateDelegate pairs an int with a double array.
 */
using System;
using System.Collections.Generic;
using System.IO;
#region Using directives

using FlexCel.Core;

#endregion

namespace FlexCel.Render
{
    using System.Drawing;

    internal class GacInterop: TBaseGraphics
    {
        #region Private Members

        /// <summary>
        /// Only used for measuring text, font descent and clip bounds; nothing is drawn on it.
        /// </summary>
        private readonly IFlxGraphics Canvas;

        /// <summary>
        /// The box so far, in transformed coordinates; the four values mean nothing until HasBounds
        /// is true.
        /// </summary>
        private double MinX;
        private double MaxX;
        private double MinY;
        private double MaxY;
        private bool HasBounds;
        /// <summary>
        /// Six affine entries, starting as identity. Translate adds dx*[0]+dy*[2] to [4] and
        /// dx*[1]+dy*[3] to [5], so [0],[1] and [2],[3] act as the x and y axis columns.
        /// </summary>
        private double[] Matrix = new double[] {1, 0, 0, 1, 0, 0};
        /// <summary>
        /// Each entry is a clone made by SaveState, so later edits to Matrix do not change the
        /// saved copies.
        /// </summary>
        private readonly Stack<double[]>MatrixStack = new Stack<double[]>();
        #endregion

    #region Public Methods

        public GacInterop(IFlxGraphics aCanvas)
        {
            Canvas = aCanvas;
            MinX = 0;
            MaxX = 0;
            MinY = 0;
            MaxY = 0;
            HasBounds = false;
        }

        public override TUIRectangle ClipBounds
        {
            get
            {
                return Canvas.ClipBounds;
            }
        }

        public override bool CanRenderRichText
        {
            get
            {
                return false;
            }
        }

        public override void CreateSFormat()
        {
        }

        public override void DestroySFormat()
        {
        }

        public override void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] closed, TClippingStyle clippingStyle)
        {
        }

        public override void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
        {
        }

        public override void DrawAndFillRectangle(TUIPen pen, TUIBrush brush, [byval] double x, [byval] double y, [byval] double width, [byval] double height)
        {
            AddRect(new TUIRectangle(x, y, width, height));
        }

        public override void DrawImage(TUIImage image, [byval] TUIRectangle destRect, [byval] TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor shadowColor, Stream imageData, Stream originalData)
        {
        }

        public override void DrawLineWithoutArrows(TUIPen pen, [byval] double x1, [byval] double y1, [byval] double x2, [byval] double y2)
        {
        }

        public override void DrawLinesWithoutArrows(TUIPen pen, TPointF[] points)
        {
        }

        public override void DrawRectangle(TUIPen pen, [byval] double x, [byval] double y, [byval] double width, [byval] double height)
        {
            AddRect(new TUIRectangle(x, y, width, height));
        }

        /// <summary>
        /// The box runs from y - height up to y, so y is taken as its lower edge. The size comes
        /// straight from Canvas, not from this class's MeasureString, because AddPoints transforms
        /// the corners afterward and the matrix must not be applied twice.
        /// </summary>
        public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool advanceX, double angle, TUIInfo info)
        {
            TUISize Size = Canvas.MeasureString(text, font, info);
            TPointF p00 = new TPointF(x, y - Size.Height);
            TPointF p01 = new TPointF(x, y);
            TPointF p11 = new TPointF(x + Size.Width, y - Size.Height);
            TPointF p10 = new TPointF(x + Size.Width, y);
            AddPoints(p00, p01, p11, p10);

            // x moves by the untransformed width, in the same coordinates the caller passed in.
            if (advanceX)
            {
                x += Size.Width;
            }
        }

        /// <summary>
        /// All four corners are passed because, under a rotated matrix, the opposite corners alone
        /// would not bound the turned rectangle.
        /// </summary>
        private void AddRect(TUIRectangle rect)
        {
            TPointF p00 = new TPointF(rect.Left, rect.Top);
            TPointF p01 = new TPointF(rect.Left, rect.Bottom);
            TPointF p11 = new TPointF(rect.Right, rect.Top);
            TPointF p10 = new TPointF(rect.Right, rect.Bottom);
            AddPoints(p00, p01, p11, p10);
        }

        private void AddPoints(TPointF p1, TPointF p2, TPointF p3, TPointF p4)
        {
            p1 = Transform(p1);
            p2 = Transform(p2);
            p3 = Transform(p3);
            p4 = Transform(p4);

            double minX = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
            double minY = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
            double maxX = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
            double maxY = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

            // The first box sets the bounds outright, so the starting zeros are never merged in.
            // Without this, a single box from (5,5) to (10,10) would report a minimum of (0,0).
            if (!HasBounds)
            {
                MinX = minX;
                MinY = minY;
                MaxX = maxX;
                MaxY = maxY;
                HasBounds = true;
                return;
            }

            if (minX < MinX) MinX = minX;
            if (minY < MinY) MinY = minY;
            if (maxX > MaxX) MaxX = maxX;
            if (maxY > MaxY) MaxY = maxY;
        }

        public override double IncX(double x, TFlxReadingOrder readingOrder)
        {
            return x;
        }

        /// <summary>
        /// Transforming the origin and subtracting removes the translation, leaving only scale and
        /// rotation. With matrix {2,0,0,3,5,7}, size (4,1) maps to (13,10) and the origin to (5,7),
        /// giving (8,3).
        /// </summary>
        private TUISize TransformSize(TUISize size)
        {
            TPointF p1 = Transform(new TPointF(size.Width, size.Height));
            TPointF o = Transform(TPointF.Empty);
            return new TUISize(p1.X - o.X, p1.Y - o.Y);
        }

        public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool advanceX, double angle, TUIInfo info)
        {
            DrawString(text, font, decoration, brush, ref x, y, advanceX, angle, info);
        }

        public override void FillRectangle(TUIBrush brush, [byval] TUIRectangle rect)
        {
            AddRect(rect);
        }

        public override void FillRectangle(TUIBrush brush, [byval] TUIRectangle rect, TClippingStyle clippingStyle)
        {
            AddRect(rect);
        }

        public override void FillRectangle(TUIBrush brush, [byval] double x, [byval] double y, [byval] double width, [byval] double height)
        {
            AddRect(new TUIRectangle(x, y, width, height));
        }

        public override double FontDescent(TUIFont font)
        {
            return Canvas.FontDescent(font);
        }

        public override double FontLinespacing(TUIFont font)
        {
            return font.FontLinespacing();
        }

        /// <summary>
        /// Returns the live array, not a copy, so later Scale or Rotate calls show through a value
        /// returned earlier.
        /// </summary>
        public override double[] GetMatrix()
        {
            return Matrix;
        }

        public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TUIInfo info)
        {
            return MeasureString(text, font, TPointF.Empty, info);;
        }

        public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TPointF point, TUIInfo info)
        {
            return TransformSize(Canvas.MeasureString(text, font, point, info));
        }

        public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo text, TUIFont font, TUIInfo info)
        {
            return TransformSize(Canvas.MeasureStringEmptyHasHeight(text, font, info));
        }

        public override void ResetClip()
        {
        }

        /// <summary>
        /// Pop on an empty Stack throws InvalidOperationException, so each call needs an earlier
        /// SaveState.
        /// </summary>
        public override void RestoreState()
        {
            Matrix = MatrixStack.Pop();
        }

        /// <summary>
        /// Moving the origin to (x,y), turning by -angle and moving back turns the matrix about
        /// (x,y).
        /// </summary>
        public override void Rotate(double x, double y, double angle)
        {
            Translate(x, y);
            RotateMatrix(-angle);
            Translate(-x, -y);
        }

        public override void Scale(double x, double y, double scaleX, double scaleY)
        {
            Translate(x, y);
            Scale(scaleX, scaleY);
            Translate(-x, -y);
        }
        /// <summary>
        /// Scales the two axis columns and leaves the translation alone. Identity followed by
        /// Scale(2,3) gives {2,0,0,3,0,0}.
        /// </summary>
        public override void Scale(double scaleX, double scaleY)
        {
            Matrix[0] *= scaleX;
            Matrix[1] *= scaleX;
            Matrix[2] *= scaleY;
            Matrix[3] *= scaleY;
        }
        /// <summary>
        /// Works in the current local units. After Scale(2,3), Translate(10,0) adds 20 to entry
        /// [4].
        /// </summary>
        private void Translate(double dx, double dy)
        {
            Matrix[4] += dx * Matrix[0] + dy * Matrix[2];
            Matrix[5] += dx * Matrix[1] + dy * Matrix[3];
        }

        private void RotateMatrix(double angle)
        {
            double rad = angle * Math.PI / 180;
            double c = Math.Cos(rad), s = Math.Sin(rad);
            for (int i = 0; i < 2; i++)
            {
                // temp keeps the new x-column entry until the old Matrix[i] has been used for the
                // y column on the next line.
                var temp = Matrix[i] * c + Matrix[2 + i] * s;
                Matrix[2 + i] = -Matrix[i] * s + Matrix[2 + i] * c;
                Matrix[i] = temp;
            }
        }

        public override void SaveState()
        {
            MatrixStack.Push((double[])Matrix.Clone());
        }

        public override void SetClipIntersect([byval] TUIRectangle rect)
        {
        }

        public override void SetClipReplace([byval] TUIRectangle rect)
        {
        }

        public override TPointF Transform([byval] TPointF p)
        {
            return Transform(p, Matrix);
        }

        /// <summary>
        /// Returns a rectangle of zero size at (0,0) if no rectangle or string was recorded.
        /// </summary>
        internal TUIRectangle LongSize()
        {
            return TUIRectangle.FromLTRB(MinX, MinY, MaxX, MaxY);
        }
        #endregion
    }

    /// <summary>
    /// A value pair that sets both of its fields from the constructor arguments unchanged.
    /// </summary>
    struct CreateDelegate
    {
        public int XmlData;
        public double[] SeatTypes;

        public CreateDelegate(int index, double[] values)
        {
            XmlData = index;
            SeatTypes = values;
        }
    }
}
