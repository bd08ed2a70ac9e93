using System;
using System.IO;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Calculates the bounds of everything drawn, without drawing anything.
	/// </summary>
	internal class FuncUtil: TBaseGraphics
	{
		#region Private Variables
		private readonly IFlxGraphics OriginalCanvas;
		private double BoundsLeft;
		private double BoundsTop;
		private double BoundsRight;
		private double BoundsBottom;
		private bool HasBounds;

		//x -> x1*m11 + y1*m21 + m31
		//y -> x1*m12 + y1*m22 + m32
		//               | m11 m12 0 |
		//1 = [x1 y1 1]  | m21 m22 0 |
		//               | m31 m32 1 |
		double[] matrix = new double[] {1, 0, 0, 1, 0, 0};

		/// <summary>
		/// Holds matrix snapshots pushed by SaveState and popped by RestoreState, last in, first
		/// out.
		/// </summary>
		readonly Stack<double[]> matrixStack = new Stack<double[]>();

		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="FuncUtil"/> class.
		/// </summary>
		public FuncUtil(IFlxGraphics aCanvas)
		{
			// The wrapped canvas is used only to measure text and fonts and to report clip bounds.
			// It must not be null before DrawString, the MeasureString overloads, FontDescent or
			// ClipBounds are used.
			OriginalCanvas = aCanvas;
			BoundsLeft = 0;
			BoundsRight = 0;
			BoundsTop = 0;
			BoundsBottom = 0;
			// Starting with HasBounds false lets the first recorded shape set all four edges.
			HasBounds = false;
		}

		#endregion

		#region Public methods

		#region Overriden graphic methods

		/// <summary>
		/// Returns the current clip bounds. If no clipping is done, returns infinite rectangle (TRectangleF.Unbounded)
		/// </summary>
		public override TUIRectangle ClipBounds
		{
			get
			{
				// Clipping is not tracked here, because SetClipIntersect, SetClipReplace and
				// ResetClip do nothing. The clip is reported from the wrapped canvas, and recorded
				// bounds are never cut by a clip.
				return OriginalCanvas.ClipBounds;
			}
		}

		/// <summary>
		/// Returns true if this TBaseGraphics implementation supports rich text strings.
		/// False otherwise.
		/// </summary>
		public override bool CanRenderRichText
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Used on some graphic libraries to pre-create some structures to measure string. NOT thread-safe.
		/// </summary>
		public override void CreateSFormat(){}

		/// <summary>
		/// Must be called after CreateSFormat is used. NOT thread-safe
		/// </summary>
		public override void DestroySFormat(){}

		/// <summary>
		/// Draws and fills a series of Bezier curves without drawing any end-arrows.
		/// </summary>
		/// <param name="Pen">Pen used to draw the beziers. Can be null.</param>
		/// <param name="Brush">Brush used to fill the beziers. Can be null.</param>
		/// <param name="points">The points of the beziers.</param>
		/// <param name="closed">Whether each bezier is closed.</param>
		public override void DrawAndFillBeziersWithoutArrows(TUIPen Pen, TUIBrush Brush, TPointF[][] points,  bool[] closed, TClippingStyle clipping)
		{}

		/// <summary>
		/// Draws and fills a polygon.
		/// </summary>
		/// <param name="Pen">Pen used to draw the path. Can be null.</param>
		/// <param name="Brush">Brush used to fill the path. Can be null.</param>
		/// <param name="points">The points to fill or draw the path.</param>
		public override void DrawAndFillPolygon(TUIPen Pen, TUIBrush Brush,  TPointF[] points, TClippingStyle clipping)
		{}

		/// <summary>
		/// Draws and fills a rectangle.
		/// </summary>
		/// <param name="Pen">Pen used to draw the rectangle. Can be null.</param>
		/// <param name="Brush">Brush used to fill the rectangle. Can be null.</param>
		/// <param name="x">The x coordinate of the top left corner.</param>
		/// <param name="y">The y coordinate of the top left corner.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		public override void DrawAndFillRectangle(TUIPen Pen, TUIBrush Brush,  double x, double y, double width,  double height)
		{
			 // Pen and Brush are ignored, and the rectangle counts the same whether it is drawn,
			 // filled or both.
			 AddRect(new TUIRectangle(x, y, width, height));
		}

		/// <summary>
		/// Draws an image.
		/// </summary>
		/// <param name="image">Image to draw.</param>
		/// <param name="destRect">Bounds used for the image.</param>
		/// <param name="srcRect">The source rectangle.</param>
		public override void DrawImage(TUIImage image, TUIRectangle destRect,  TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor shadowColor, Stream imgData, Stream imgStream)
		{
		}

		/// <summary>
		/// Draws a line without drawing arrows.
		/// </summary>
		/// <param name="Pen">The Pen used to draw the line.</param>
		/// <param name="x1">x coordinate of one end of the line.</param>
		/// <param name="y1">y coordinate of one end of the line.</param>
		/// <param name="x2">x coordinate of the other end of the line.</param>
		/// <param name="y2">y coordinate of the other end of the line.</param>
		public override void DrawLineWithoutArrows(TUIPen Pen,  double x1,  double y1,  double x2,  double y2)
		{
		}

		/// <summary>
		/// Draws more than one line, without drawing any arrow end.
		/// </summary>
		/// <param name="Pen">Pen used to draw the line.</param>
		/// <param name="points">Points to use to create the lines.</param>
		public override void DrawLinesWithoutArrows(TUIPen Pen,  TPointF[] points)
		{ }

		/// <summary>
		/// Draws a rectangle with the specified pen.
		/// </summary>
		/// <param name="Pen">Pen used to draw the rectangle.</param>
		/// <param name="x">x coordinate of the top left corner.</param>
		/// <param name="y">y coordinate of the top left corner.</param>
		/// <param name="width">The horizontal size of the rectangle.</param>
		/// <param name="height">The vertical size of the rectangle.</param>
		public override void DrawRectangle(TUIPen Pen,  double x,  double y,  double width,  double height)
		{
			 // Only the geometric rectangle is recorded, so the pen width does not widen the
			 // bounds.
			 AddRect(new TUIRectangle(x, y, width, height));
		}

		/// <summary>
		/// Draws a string.
		/// </summary>
		/// <param name="Text">String to draw.</param>
		/// <param name="font">Font.</param>
		/// <param name="CFormat">Text decoration of the string.</param>
		/// <param name="Brush">Brush with the color to draw the string.</param>
		/// <param name="x">x coordinate of the string. It is increased by the width of the text if IncX is true.</param>
		/// <param name="y">y coordinate of the baseline of the string.</param>
		/// <param name="IncX">If true, the caret will be increased by the size of the text</param>
		/// <param name="width">Width of the area to write the string.</param>
		/// <param name="Info">Additional information for the string.</param>
		public override void DrawString(TTextAndUnicodeInfo Text, TUIFont font, TUITextDecoration CFormat, TUIBrush Brush, ref double x, double y, bool IncX, double width, TUIInfo Info)
		{
			// The size comes from OriginalCanvas rather than this class, so it is untransformed.
			// The matrix is then applied exactly once, to the corners in AddPoints.
			TUISize NeededArea=OriginalCanvas.MeasureString(Text, font, Info);
			// y is the baseline, so the box runs from y - Height up to y. Nothing below the
			// baseline is counted.
			var p1 = new TPointF(x, y - NeededArea.Height);
			var p2 = new TPointF(x, y);
			var p3 = new TPointF(x + NeededArea.Width, y - NeededArea.Height);
			var p4 = new TPointF(x + NeededArea.Width, y);

			AddPoints(p1, p2, p3, p4);

			// The caret advances by the untransformed width, in the same units as the incoming x.
			if (IncX) x += NeededArea.Width;
		}

		private void AddRect(TUIRectangle rect)
		{
			// All four corners are needed rather than just two, since a rotation in the matrix can
			// move any of them to an edge of the box.
			TPointF p1 = new TPointF(rect.Left, rect.Top);
			TPointF p2 = new TPointF(rect.Left, rect.Bottom);
			TPointF p3 = new TPointF(rect.Right, rect.Top);
			TPointF p4 = new TPointF(rect.Right, rect.Bottom);

			AddPoints(p1, p2, p3, p4);
		}

		/// <summary>
		/// Every corner is transformed before taking the minimum and maximum, because after a
		/// rotation any corner can be the extreme one. For example, transformed corners (0,10),
		/// (5,0), (15,5) and (10,15) give left 0, top 0, right 15 and bottom 15.
		/// </summary>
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

			// The first shape replaces the bounds instead of merging with them. Otherwise the
			// starting zeros would drag the origin into the box, and a lone rectangle from (10,10)
			// to (20,20) would report 0..20 instead of 10..20.
			if (!HasBounds)
			{
				BoundsLeft = minX;
				BoundsTop = minY;
				BoundsRight = maxX;
				BoundsBottom = maxY;
				HasBounds = true;
			}
			else
			{
				if (minX < BoundsLeft) BoundsLeft = minX;
				if (minY < BoundsTop) BoundsTop = minY;
				if (maxX > BoundsRight) BoundsRight = maxX;
				if (maxY > BoundsBottom) BoundsBottom = maxY;
			}
		}

		/// <summary>
		/// Should return just x. Used for writing right to left text.
		/// </summary>
		/// <param name="x">x coordinate as currently applied to the transform matrix.</param>
		/// <param name="ReadingOrder">Direction of the text.</param>
		/// <returns>The corrected x to write text.</returns>
		public override double IncX(double x,  TFlxReadingOrder ReadingOrder)
		{
			// x is returned unchanged, so no right-to-left adjustment happens here.
			return x;
		}

		private TUISize TransformSize(TUISize size)
		{
			TPointF p = Transform(new TPointF(size.Width, size.Height));
			TPointF o = Transform(TPointF.Empty);
			return new TUISize(p.X - o.X, p.Y - o.Y);
		}

		/// <summary>
		/// Draws a string.
		/// </summary>
		/// <param name="Text">String to draw.</param>
		/// <param name="font">Font.</param>
		/// <param name="CFormat">Text decoration of the string.</param>
		/// <param name="Pen">Pen to draw the string. If no pen is set, must use the font color of the Brush.</param>
		/// <param name="Brush">Brush with the color to draw the string.</param>
		/// <param name="x">x coordinate of the string. It is increased by the width of the text if IncX is true.</param>
		/// <param name="y">y coordinate of the baseline of the string.</param>
		/// <param name="IncX">If true, the caret will be increased by the size of the text</param>
		/// <param name="width">Width of the area to write the string.</param>
		/// <param name="Info">Additional information for the string.</param>
		public override void DrawString(TTextAndUnicodeInfo Text, TUIFont font, TUITextDecoration CFormat, TUIPen Pen, TUIBrush Brush,  ref double x, double y, bool IncX, double width, TUIInfo Info)
		{
			// The pen is ignored, so this overload records the same box as the brush-only one.
			DrawString(Text, font, CFormat, Brush, ref x, y, IncX, width, Info);
		}

		/// <summary>
		/// Fills a rectangle.
		/// </summary>
		/// <param name="Brush">Brush used to fill the rectangle.</param>
		/// <param name="R">The rectangle.</param>
		public override void FillRectangle(TUIBrush Brush,  TUIRectangle R)
		{
			AddRect(R);
		}

		/// <summary>
		/// Fills a rectangle.
		/// </summary>
		/// <param name="Brush">Brush used to fill the rectangle.</param>
		/// <param name="R">The rectangle.</param>
		/// <param name="clipping">Clipping style of the rectangle.</param>
		public override void FillRectangle(TUIBrush Brush,  TUIRectangle R, TClippingStyle clipping)
		{
			AddRect(R);
		}

		/// <summary>
		/// Fills a rectangle.
		/// </summary>
		/// <param name="Brush">Brush used to fill the rectangle.</param>
		/// <param name="x">x coordinate of the top left corner.</param>
		/// <param name="y">y coordinate of the top left corner.</param>
		/// <param name="width">The horizontal size of the rectangle.</param>
		/// <param name="height">The vertical size of the rectangle.</param>
		public override void FillRectangle(TUIBrush Brush,  double x,  double y,  double width,  double height)
		{
			AddRect(new TUIRectangle(x, y, width, height));
		}

		/// <summary>
		/// Returns the descent of the font.
		/// </summary>
		/// <param name="Font">Font to use.</param>
		/// <returns>Descent of the font.</returns>
		public override double FontDescent(TUIFont Font)
		{
			// Font descent is delegated to the wrapped canvas without any transform.
			return OriginalCanvas.FontDescent(Font);
		}

		/// <summary>
		/// Returns the line spacing, in points, for this font.
		/// </summary>
		/// <param name="Font">Font to use.</param>
		/// <returns>Line spacing of the font.</returns>
		public override double FontLinespacing(TUIFont Font)
		{
			// Line spacing is taken from the font itself rather than from the wrapped canvas, so
			// Font must not be null.
			return Font.FontLinespacing();
		}

		/// <summary>
		/// Gets the transform matrix.
		/// </summary>
		/// <returns>A double array of 6 elements with the drawing matrix to used to transform all drawing operations. Matrix is assumed to be identity if null.</returns>
		public override double[] GetMatrix()
		{
			// This returns the live array, not a copy, so a caller that changes its elements
			// changes the transform used for later shapes.
			return matrix;
		}

		/// <summary>
		/// Returns the size of the string for the font.
		/// </summary>
		/// <param name="Text">String to measure</param>
		/// <param name="font">Font used to measure.</param>
		/// <param name="Info">Additional information for the string.</param>
		/// <returns>The size of String.</returns>
		public override TUISize MeasureString(TTextAndUnicodeInfo Text, TUIFont font, TUIInfo Info)
		{
			return MeasureString(Text, font, TPointF.Empty, Info);
		}

		/// <summary>
		/// Returns the size of the string for the font.
		/// </summary>
		/// <param name="Text">String to measure</param>
		/// <param name="font">Font used to measure.</param>
		/// <param name="point">Point where we would like to measure the string.</param>
		/// <param name="Info">Additional information for the string.</param>
		/// <returns>The size of String.</returns>
		public override TUISize MeasureString(TTextAndUnicodeInfo Text, TUIFont font, TPointF point, TUIInfo Info)
		{
			return TransformSize(OriginalCanvas.MeasureString(Text, font, point, Info));
		}

		/// <summary>
		/// Retuns the size of the string.
		/// </summary>
		/// <param name="Text">Text.</param>
		/// <param name="font">Font.</param>
		/// <param name="Info">Additional information for the string.</param>
		/// <returns></returns>
		public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo Text, TUIFont font,  TUIInfo Info)
		{
			return TransformSize(OriginalCanvas.MeasureStringEmptyHasHeight(Text, font, Info));
		}

		/// <summary>
		/// Sets the clip bounds to the previous value, popping the value store in the stack.
		/// </summary>
		public override void ResetClip()
		{}

		/// <summary>
		/// Restores the graphics state that was saved by the Save method.
		/// </summary>
		public override void RestoreState()
		{
			// Pop throws InvalidOperationException on an empty stack, so every call must pair with
			// an earlier SaveState. Only the matrix is restored, and the bounds keep everything
			// recorded since the save.
			matrix = matrixStack.Pop();
		}

		/// <summary>
		/// Rotates the transform matrix.
		/// </summary>
		/// <param name="x">x coordinate of the rotation center.</param>
		/// <param name="y">y coordinate of the rotation center.</param>
		/// <param name="angle">Angle in degrees.</param>
		public override void Rotate(double x,  double y,  double angle)
		{
			// The order matters. Moving the centre to the origin, rotating, then moving back makes
			// the rotation turn about (x,y). The angle is negated before it is applied.
			TranslateMatrix(ref matrix, x, y);
			RotateZ(-angle);
			TranslateMatrix(ref matrix, -x, -y);
		}

		/// <summary>
		/// Scales the transform matrix.
		/// </summary>
		/// <param name="x">x coordinate of the scaling center.</param>
		/// <param name="y">y coordinate of the scaling center.</param>
		/// <param name="sx">Horizontal scale.</param>
		/// <param name="sy">Vertical scale.</param>
		public override void Scale(double x,  double y,  double sx,  double sy)
		{
			// The same move, apply, move back order keeps (x,y) fixed while everything else scales
			// about it.
			TranslateMatrix(ref matrix, x, y);
			Scale(sx,sy);
			TranslateMatrix(ref matrix, -x, -y);
		}

		/// <summary>
		/// Scales the transform matrix.
		/// </summary>
		/// <param name="sx">Horizontal scale.</param>
		/// <param name="sy">Vertical scale.</param>
		public override void Scale(double sx,  double sy)
		{
			ScaleMatrix(ref matrix, sx, sy);
		}

		private void RotateZ(double angle)
		{
			// Degrees are converted to radians, so 90 becomes about 1.5708.
			double a = (angle * Math.PI / 180);
			double c1 = Math.Cos(a);
			double s1 = Math.Sin(a);
			RotateMatrix(ref matrix, c1, s1);
		}

		/// <summary>
		/// Saves the current graphics state.
		/// </summary>
		public override void SaveState()
		{
			// A clone is pushed so that later changes to the current array cannot alter the saved
			// state.
			matrixStack.Push((double[])matrix.Clone());
		}

		/// <summary>
		/// Intersects the clipping region with the specified rectangle.
		/// </summary>
		/// <param name="clip">Rectangle that limits the drawing region.</param>
		public override void SetClipIntersect( TUIRectangle clip)
		{}

		/// <summary>
		/// Replaces the clipping region with the specified rectangle.
		/// </summary>
		/// <param name="clip">Rectangle</param>
		public override void SetClipReplace( TUIRectangle clip)
		{
		}

		/// <summary>
		/// Multiplies a point by the current transformation matrix.
		/// </summary>
		/// <param name="p">Point coordinate.</param>
		/// <returns>The point resulting from the matrix multiplication.</returns>
		public override TPointF Transform( TPointF p)
		{
			// Uses the current matrix, so the result depends on every Rotate, Scale and
			// RestoreState call made before it.
			return TBaseGraphics.Transform(p, matrix);
		}

		#region Private methods
		/// <summary>
		/// If nothing was drawn, this returns a zero-sized rectangle at the origin, because
		/// HasBounds is not checked here.
		/// </summary>
		internal TUIRectangle GetCalcBounds()
		{
			return TUIRectangle.FromLTRB(BoundsLeft, BoundsTop, BoundsRight, BoundsBottom);
		}

		#endregion
		#endregion
		#endregion
	}

	internal struct Authenticator
	{
		public int Index;
		public double[] Matrix;

		public Authenticator(int aIndex, double[] aMatrix)
		{
			Index = aIndex;
			Matrix = aMatrix;
		}
	}
}
