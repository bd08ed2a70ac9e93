/*
 * Records the area that rectangles, fills and text would cover, without drawing them. Each
 * recorded shape becomes four corners. The corners are mapped through the current transform
 * matrix, and the result widens one running bounding box, which LoadFullName reads back. Save and
 * restore calls keep a stack of matrix copies, and rotate and scale calls change the current
 * matrix, so shapes added later land in transformed space. Text measurement and font descent go to
 * the wrapped canvas, with measured sizes mapped through the matrix. Lines, polygons, Béziers and
 * images leave the box unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;


namespace FlexCel.Render
{
	internal class SsaBlock: TBaseGraphics
	{
		/// <summary>
		/// The wrapped canvas is used only for clip bounds, text measurement and font descent, and
		/// nothing is drawn on it.
		/// </summary>
		private readonly IFlxGraphics Canvas;

		private double BoundsLeft;
		private double BoundsTop;
		private double BoundsRight;
		private double BoundsBottom;
		/// <summary>
		/// Stays false until the first shape is recorded. Until then the four bounds are zero, and
		/// the first shape overwrites them instead of merging with them.
		/// </summary>
		private bool HasBounds;

		/// <summary>
		/// Starts as the identity matrix and is changed by the rotate, scale and restore calls.
		/// </summary>
		private double[] CurrentMatrix = new double[]{1,0,0,1,0,0};
		/// <summary>
		/// Holds the copies pushed by SaveState. Calling RestoreState when the stack is empty
		/// throws InvalidOperationException from Stack.Pop.
		/// </summary>
		private readonly System.Collections.Generic.Stack<double[]> MatrixStack = new System.Collections.Generic.Stack<double[]>();

		public SsaBlock(IFlxGraphics canvas)
		{
			Canvas = canvas;
			BoundsLeft = 0;
			BoundsRight = 0;
			BoundsTop = 0;
			BoundsBottom = 0;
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

		public override void CreateSFormat() { }
		public override void DestroySFormat() {}

		public override void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] modFlags, TClippingStyle cs)
		{
		}

        public override void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle cs)
		{
		}

		public override void DrawAndFillRectangle(TUIPen pen, TUIBrush brush, [byval] double x, [byval] double y, [byval] double width, [byval] double height)
		{
			AddRectangle(new TUIRectangle(x, y, width, height));
		}

		public override void DrawImage(TUIImage image, [byval] TUIRectangle destRect, [byval] TUIRectangle sourceRect, long transparentColor, int brightness,  int contrast, int gamma, TUIColor shadowColor, Stream imageStream, Stream originalImageStream)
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
			AddRectangle(new TUIRectangle(x, y, width, height));
		}

		public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration textStyle, TUIBrush brush, ref double x, double y, bool advanceX, double desiredSize, TUIInfo renderingInfo)
		{
            // Measured on the raw canvas, not through this class's MeasureString, because
            // AddCorners already transforms the corners and a transformed size would apply the
            // matrix twice.
            TUISize sz = Canvas.MeasureString(text, font, renderingInfo);

			// The box runs from y minus the text height down to y, so y is taken as the bottom of
			// the text. For width 40 and height 12 at (10, 100), the corners span x 10 to 50 and y
			// 88 to 100.
			TPointF tl = new TPointF(x, y - sz.Height);
			TPointF bl = new TPointF(x, y);
			TPointF tr = new TPointF(x + sz.Width, y - sz.Height);
			TPointF br = new TPointF(x + sz.Width, y);

			AddCorners(tl, bl, tr, br);

			// Advances by the untransformed width, which is the same coordinate space that x came
			// in.
			if (advanceX) x = x + sz.Width;
		}

		private void AddRectangle(TUIRectangle rect)
		{
			TPointF tl = new TPointF(rect.Left, rect.Top);
			TPointF bl = new TPointF(rect.Left, rect.Bottom);
			TPointF tr = new TPointF(rect.Right, rect.Top);
			TPointF br = new TPointF(rect.Right, rect.Bottom);

			AddCorners(tl, bl, tr, br);
		}

		/// <summary>
		/// All four corners are transformed, not just two, since a rotation can make any corner the
		/// extreme one. The axis-aligned box around them is then merged into the running bounds.
		/// For example, bounds (0, 0, 10, 10) and a new box (5, -2, 20, 8) give (0, -2, 20, 10).
		/// </summary>
		private void AddCorners(TPointF topLeft, TPointF bottomLeft, TPointF topRight, TPointF bottomRight)
		{
			topLeft = Transform(topLeft);
			bottomLeft = Transform(bottomLeft);
			topRight = Transform(topRight);
			bottomRight = Transform(bottomRight);

			double outLeft = Math.Min(Math.Min(Math.Min(topLeft.X, bottomLeft.X), topRight.X), bottomRight.X);
			double outTop = Math.Min(Math.Min(Math.Min(topLeft.Y, bottomLeft.Y), topRight.Y), bottomRight.Y);
			double outRight = Math.Max(Math.Max(Math.Max(topLeft.X, bottomLeft.X), topRight.X), bottomRight.X);
			double outBottom = Math.Max(Math.Max(Math.Max(topLeft.Y, bottomLeft.Y), topRight.Y), bottomRight.Y);

			if (!HasBounds)
			{
				BoundsLeft = outLeft;
				BoundsTop = outTop;
				BoundsRight = outRight;
				BoundsBottom = outBottom;
				HasBounds = true;

			}
			else
			{
				if (outLeft < BoundsLeft) BoundsLeft = outLeft;
				if (outTop < BoundsTop) BoundsTop = outTop;
				if (outRight > BoundsRight) BoundsRight = outRight;
				if (outBottom > BoundsBottom) BoundsBottom = outBottom;
			}
		}

		public override double IncX(double x, TFlxReadingOrder readingOrder)
		{
			return x;
		}

		/// <summary>
		/// Transforming both the size vector and the origin and subtracting one from the other
		/// cancels the translation, leaving only scaling and rotation. Under a rotation or a
		/// negative scale, the result can have a negative width or height.
		/// </summary>
		private TUISize TransformSize(TUISize size)
		{
			TPointF p = Transform(new TPointF(size.Width, size.Height));
			TPointF o = Transform(TPointF.Empty);
			return new TUISize(p.X - o.X, p.Y - o.Y);
		}

		public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration textStyle, TUIPen pen, TUIBrush brush, ref double x, double y, bool advanceX, double desiredSize, TUIInfo renderingInfo)
		{
			// The pen is ignored, so both overloads record the same box for the same text.
			DrawString(text, font, textStyle, brush, ref x, y, advanceX, desiredSize, renderingInfo);
		}

		public override void FillRectangle(TUIBrush brush, [byval] TUIRectangle rect)
		{
			AddRectangle(rect);
		}

		public override void FillRectangle(TUIBrush brush, [byval] TUIRectangle rect, TClippingStyle clip)
		{
			AddRectangle(rect);
		}

		public override void FillRectangle(TUIBrush brush, [byval] double x, [byval] double y, [byval] double width, [byval] double height)
		{
			AddRectangle(new TUIRectangle(x, y, width, height));
		}

		public override double FontDescent(TUIFont font)
		{
			return Canvas.FontDescent(font);
		}

        public override double FontLinespacing(TUIFont font)
        {
            return font.FontLinespacing();
        }

		public override double[] GetMatrix()
		{
			// Returns the live array, not a copy, so a caller that writes into it changes the
			// matrix that later shapes use.
			return CurrentMatrix;
		}

        public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TUIInfo renderingInfo)
        {
            return MeasureString(text, font, TPointF.Empty, renderingInfo);
		}

		public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TPointF cachedSize, TUIInfo renderingInfo)
		{
			return TransformSize(Canvas.MeasureString(text, font, cachedSize, renderingInfo));
		}

		public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo text, TUIFont font, TUIInfo renderingInfo)
		{
			return TransformSize(Canvas.MeasureStringEmptyHasHeight(text, font, renderingInfo));
		}

		public override void ResetClip()
		{
		}

		public override void RestoreState()
		{
			CurrentMatrix = MatrixStack.Pop();
		}

		public override void Rotate(double x, double y, double angle)
		{
			// Moving to (x, y), rotating and moving back turns the matrix about that point. The
			// angle is negated before it is converted to radians.
			TBaseGraphics.TranslateMatrix(ref CurrentMatrix, x, y);
			RotateDegrees(-angle);
            TBaseGraphics.TranslateMatrix(ref CurrentMatrix, -x, -y);
		}

		public override void Scale(double x, double y, double scaleX, double scaleY)
		{
			TBaseGraphics.TranslateMatrix(ref CurrentMatrix, x, y);
			Scale(scaleX, scaleY);
            TBaseGraphics.TranslateMatrix(ref CurrentMatrix, -x, -y);
		}

		public override void Scale(double scaleX, double scaleY)
		{
			TBaseGraphics.ScaleMatrix(ref CurrentMatrix, scaleX, scaleY);
		}

		private void RotateDegrees(double angle)
		{
			double degToRad = angle * Math.PI / 180;
			double cos = Math.Cos(degToRad);
			double sen = Math.Sin(degToRad);

			TBaseGraphics.RotateMatrix(ref CurrentMatrix, cos, sen);
		}

		public override void SaveState()
		{
			// Cloned so that later changes to CurrentMatrix cannot alter the saved copy.
			MatrixStack.Push((double[])CurrentMatrix.Clone());
		}

		/// <summary>
		/// Clip calls have no effect, so the bounds include shapes even where they would be
		/// clipped.
		/// </summary>
		public override void SetClipIntersect([byval] TUIRectangle rect)
		{
		}

		public override void SetClipReplace([byval] TUIRectangle rect)
		{
		}

		public override TPointF Transform([byval] TPointF p)
		{
			return Transform(p, CurrentMatrix);
		}

		/// <summary>
		/// Returns the accumulated box in transformed coordinates. If nothing was recorded, it is
		/// the zero rectangle at the origin.
		/// </summary>
		internal TUIRectangle LoadFullName()
		{
            return TUIRectangle.FromLTRB(BoundsLeft, BoundsTop, BoundsRight, BoundsBottom);
		}
	}

	/// <summary>
	/// Pairs an int with a matrix array. The constructor stores the array reference as given,
	/// without copying it.
	/// </summary>
	internal struct ContinueType
	{
		public ContinueType(int index, double[] matrix)
		{
			NewLineChars = index;
			AlwaysDeny = matrix;
		}

		public int NewLineChars;
		public double[] AlwaysDeny;
	}
}
