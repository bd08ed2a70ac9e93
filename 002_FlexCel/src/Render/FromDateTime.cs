/*
 * Works out the axis-aligned box, in transformed coordinates, that covers every rectangle and
 * string drawn through it. Beziers, polygons, lines and images are ignored. It keeps its own
 * affine matrix, changed by Rotate and Scale and saved or restored through a stack. Each recorded
 * shape has its four corners passed through that matrix before the box grows. Text measuring and
 * font metrics are forwarded to the wrapped canvas. GetChildren reads the result once drawing is
 * done.
 */
#region Using directives

using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.IO;


#endregion


namespace FlexCel.Render
{
    /// <summary>
    /// Graphics implementation that draws nothing and only keeps the bounds of what is drawn on it.
    /// </summary>
	internal class FromDateTime: TBaseGraphics
	{
        /// <summary>
        /// The wrapped canvas is only asked for measurements, font descent and clip bounds. Nothing
        /// is ever drawn on it.
        /// </summary>
        private readonly IFlxGraphics Canvas;
        private double BoundsLeft;
        private double BoundsTop;
        private double BoundsRight;
        private double BoundsBottom;
        /// <summary>
        /// Stays false until the first shape arrives. That shape sets the box outright rather than
        /// joining it with the zero start, so a lone rectangle at (10,10) sized 5x5 gives 10..15,
        /// not 0..15.
        /// </summary>
        private bool HasBounds;
        /// <summary>
        /// Starts as the identity matrix. Rotate and Scale update it in place through ref calls.
        /// </summary>
        private double[] CurrentMatrix = new double[]{1, 0, 0, 1, 0, 0};
        /// <summary>
        /// Holds copies of the matrix. Calling RestoreState more times than SaveState makes
        /// Stack.Pop throw InvalidOperationException.
        /// </summary>
        private readonly Stack<double[]> SavedStates = new Stack<double[]>();

        public FromDateTime(IFlxGraphics aCanvas)
        {
            Canvas = aCanvas;
            BoundsLeft = 0;
            BoundsRight = 0;
            BoundsTop = 0;
            BoundsBottom = 0;
            HasBounds = false;
        }

        #region IFlxGraphics Members

        public override TUIRectangle ClipBounds
        {
            get { return Canvas.ClipBounds; }
        }

        public override bool CanRenderRichText
        {
            get { return false; }
        }

        public override void CreateSFormat()
	    {
	    }

		public override void DestroySFormat()
		{
		}


		/// <summary>
		/// These drawing calls record nothing, so the shapes they draw never widen the box.
		/// </summary>
		public override void DrawAndFillBeziersWithoutArrows(TUIPen aPen, TUIBrush aBrush, TPointF[][] Points, bool[] Flags, TClippingStyle Clipping)
		{
		}

		public override void DrawAndFillPolygon(TUIPen aPen, TUIBrush aBrush, TPointF[] Points, TClippingStyle Clipping)
		{
		}

		public override void DrawAndFillRectangle(TUIPen aPen, TUIBrush aBrush, double x, double y, double width, double height)
		{
			AddRectangle(new TUIRectangle(x, y, width, height));
		}

		public override void DrawImage(TUIImage Image, TUIRectangle DestRect, TUIRectangle SrcRect, long TransparentColor, int Brightness, int Contrast, int Gamma, TUIColor ShadowColor, Stream ImageData, Stream ExtraImageData)
		{
		}

        public override void DrawLineWithoutArrows(TUIPen aPen, double x1, double y1, double x2, double y2)
		{
		}

		public override void DrawLinesWithoutArrows(TUIPen aPen, TPointF[] Points)
		{
		}

		public override void DrawRectangle(TUIPen aPen, double x, double y, double width, double height)
		{
			AddRectangle(new TUIRectangle(x, y, width, height));
		}


		/// <summary>
		/// The string is measured untransformed on the wrapped canvas, because AddPoints applies
		/// the matrix afterwards. Its box runs from the baseline y up by the measured height: with
		/// x=10, y=20 and a size of 30x8, the corners are (10,12) to (40,20). With AdvanceX set, x
		/// moves on by the raw width, here to 40.
		/// </summary>
		public override void DrawString(TTextAndUnicodeInfo Text, TUIFont aFont, TUITextDecoration Decoration, TUIBrush aBrush, ref double x, double y, bool AdvanceX, double Extra, TUIInfo Info)
		{
            TUISize USize = Canvas.MeasureString(Text, aFont, Info);
            
            TPointF PLeft = new TPointF(x, y - USize.Height);
            TPointF PLeftDown = new TPointF(x, y);
            TPointF PRight = new TPointF(x + USize.Width, y - USize.Height);
            TPointF PRightDown = new TPointF(x + USize.Width, y);
            AddPoints(PLeft, PLeftDown, PRight, PRightDown);
			if (AdvanceX) x += USize.Width;
		}

        private void AddRectangle(TUIRectangle Rect)
		{
            TPointF PLeft = new TPointF(Rect.Left, Rect.Top);
            TPointF PLeftDown = new TPointF(Rect.Left, Rect.Bottom);
            TPointF PRight = new TPointF(Rect.Right, Rect.Top);
            TPointF PRightDown = new TPointF(Rect.Right, Rect.Bottom);
            AddPoints(PLeft, PLeftDown, PRight, PRightDown);
		}


		/// <summary>
		/// All four corners are transformed, since under rotation any of them can become the
		/// extreme one. Their minimum and maximum X and Y then give an axis-aligned box around the
		/// turned shape.
		/// </summary>
		private void AddPoints(TPointF p1, TPointF p2, TPointF p3, TPointF p4)
		{
            p1 = Transform(p1);
            p2 = Transform(p2);
            p3 = Transform(p3);
            p4 = Transform(p4);

			double LeftSide   = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X),p4.X);
			double TopSide    = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y),p4.Y);
			double RightSide  = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X),p4.X);
			double BottomSide = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y),p4.Y);

			if (!HasBounds)
			{
				BoundsLeft = LeftSide;
				BoundsTop = TopSide;
				BoundsRight = RightSide;
				BoundsBottom = BottomSide;
				HasBounds = true;
				return;
			}

			if (LeftSide < BoundsLeft) BoundsLeft = LeftSide;
			if (TopSide < BoundsTop) BoundsTop = TopSide;
			if (RightSide > BoundsRight) BoundsRight = RightSide;
			if (BottomSide > BoundsBottom) BoundsBottom = BottomSide;
		}

        /// <summary>
        /// Returns x as given, whatever the reading order.
        /// </summary>
        public override double IncX(double x, TFlxReadingOrder ReadingOrder)
		{
			return x;
		}


        /// <summary>
        /// Transforms the size as a point, then subtracts the transformed origin, which cancels the
        /// translation. If (w,h) maps to (11,13) and the origin to (5,5), the result is (6,8).
        /// Under rotation a component can come out negative.
        /// </summary>
        private TUISize TransformSize(TUISize Size)
        {
            TPointF p = Transform(new TPointF(Size.Width, Size.Height));
            TPointF o = Transform(TPointF.Empty);
            return new TUISize(p.X - o.X, p.Y - o.Y);
        }

        /// <summary>
        /// The pen is ignored; the call goes to the brush overload.
        /// </summary>
        public override void DrawString(TTextAndUnicodeInfo Text, TUIFont aFont, TUITextDecoration Decoration, TUIPen aPen, TUIBrush aBrush, ref double x, double y, bool AdvanceX, double Extra, TUIInfo Info)
        {
            this.DrawString(Text, aFont, Decoration, aBrush, ref x, y, AdvanceX, Extra, Info);
        }


        public override void FillRectangle(TUIBrush aBrush, TUIRectangle Rect)
		{
			AddRectangle(Rect);
		}

        public override void FillRectangle(TUIBrush aBrush, TUIRectangle Rect, TClippingStyle Clipping)
		{
			AddRectangle(Rect);
		}

        public override void FillRectangle(TUIBrush aBrush, double x, double y, double width, double height)
		{
			AddRectangle(new TUIRectangle(x, y, width, height));
		}

		public override double FontDescent(TUIFont aFont)
		{
			return Canvas.FontDescent(aFont);
		}

        public override double FontLinespacing(TUIFont aFont)
		{
            return aFont.FontLinespacing();
		}

		/// <summary>
		/// Returns the live array, not a copy.
		/// </summary>
		public override double[] GetMatrix()
		{
			return CurrentMatrix;
		}

        public override TUISize MeasureString(TTextAndUnicodeInfo Text, TUIFont aFont, TUIInfo Info)
        {
            return MeasureString(Text, aFont, TPointF.Empty, Info);
        }

        public override TUISize MeasureString(TTextAndUnicodeInfo Text, TUIFont aFont, TPointF Origin, TUIInfo Info)
        {
            // Sizes from MeasureString are given in transformed units, unlike the raw size
            // DrawString uses for its own box.
            return TransformSize(Canvas.MeasureString(Text, aFont, Origin, Info));
        }

        public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo Text, TUIFont aFont, TUIInfo Info)
        {
            return TransformSize(Canvas.MeasureStringEmptyHasHeight(Text, aFont, Info));
        }

		public override void ResetClip()
		{
		}

		public override void RestoreState()
		{
			CurrentMatrix = SavedStates.Pop();
		}

		public override void Rotate(double x, double y, double Angle)
		{
			// The matrix moves to (x,y), rotates by the negated angle, then moves back, so the
			// turn happens around the point (x,y).
			TranslateMatrix(ref CurrentMatrix, x, y);
			RotateTransform(-Angle);
			TranslateMatrix(ref CurrentMatrix, -x, -y);
		}

		public override void Scale(double x, double y, double ScaleX, double ScaleY)
		{
			// As in Rotate, the scaling happens around the point (x,y).
			TranslateMatrix(ref CurrentMatrix, x, y);
			Scale(ScaleX, ScaleY);
			TranslateMatrix(ref CurrentMatrix, -x, -y);
		}

		public override void Scale(double ScaleX, double ScaleY)
		{
			ScaleMatrix(ref CurrentMatrix, ScaleX, ScaleY);
		}

		private void RotateTransform(double Angle)
		{
			// Degrees are turned into radians, so 90 gives π/2, with cos 0 and sin 1.
			double Radians = Angle * Math.PI/180;
			double cos = Math.Cos(Radians);
			double sin = Math.Sin(Radians);
			RotateMatrix(ref CurrentMatrix, cos, sin);
		}

		public override void SaveState()
		{
			// A clone is pushed so that later in-place changes to CurrentMatrix cannot alter the
			// saved state.
			SavedStates.Push((double[])CurrentMatrix.Clone());
		}

        public override void SetClipIntersect(TUIRectangle Rect)
		{
		}

        public override void SetClipReplace(TUIRectangle Rect)
		{
		}

        public override TPointF Transform(TPointF p)
		{
            return Transform(p, CurrentMatrix);
		}

        #endregion

        /// <summary>
        /// Gives the box built so far. If nothing was recorded, it is an empty rectangle at the
        /// origin.
        /// </summary>
        internal TUIRectangle GetChildren()
		{
			return TUIRectangle.FromLTRB(BoundsLeft, BoundsTop, BoundsRight, BoundsBottom);
		}
    }
}
