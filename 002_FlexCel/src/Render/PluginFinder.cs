/*
 * Records the outer bounding box of what a renderer would draw, without drawing anything. Each
 * rectangle and string call builds four corner points, AddQuad passes them through the current
 * matrix and widens the running box, and GetBounds reads the result. Rotate, Scale and the private
 * Translate change that shared matrix in place, SaveState pushes a copy of it and RestoreState
 * pops one back, so transforms apply only to calls made after them. Text sizes come from the
 * wrapped graphics object given to the constructor.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.IO;

namespace FlexCel.Render 
{
	/// <summary>
	/// This graphics class will only record the size and position of the text and objects, but won't draw anything.
	/// </summary>
	internal class PluginFinder: TBaseGraphics
	{
		/// <summary>
		/// Running box in transformed coordinates; meaningful only once inited is true.
		/// </summary>
		private double x1;
		private double y1;
		private double x2;
		private double y2;
		private bool inited;

		/// <summary>
		/// Wrapped graphics used for text measuring, clip bounds and font descent.
		/// </summary>
		private readonly IFlxGraphics ui;

		///<summary>Creates a new instance of the <see cref="PluginFinder"/> class. Internal use.</summary>
		///<param name="graphics">The <see cref="IFlxGraphics"/> that will be used to record text sizes.</param>
		public PluginFinder(IFlxGraphics graphics)
		{
			ui = graphics;
			x1 = 0;
			y1 = 0;
			x2 = 0;
			y2 = 0;
			inited = false;
		}

		public override TUIRectangle ClipBounds
		{
			get
			{
				return ui.ClipBounds;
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

		/// <summary>
		/// Beziers, polygons, lines and images return without touching the box, so only rectangles
		/// and strings count toward the bounds.
		/// </summary>
		public override void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] pts, bool[] be, TClippingStyle clipping)
		{
		}

		public override void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clipping)
		{

		}

		public override void DrawAndFillRectangle(TUIPen pen, TUIBrush brush, [byval] double x, [byval] double y, [byval] double w, [byval] double h)
		{
			AddRect(new TUIRectangle(x, y, w, h));
		}

		public override void DrawImage(TUIImage img, [byval] TUIRectangle r, [byval] TUIRectangle cropRect, long imageId, int transparent, int lockAspectRatio, int timeOut, TUIColor backColor, Stream szipStreamImage, Stream fepStreamImage)
		{

		}

		public override void DrawLineWithoutArrows(TUIPen pen, [byval] double x1, [byval] double y1, [byval] double x2, [byval] double y2)
		{
		}

		public override void DrawLinesWithoutArrows(TUIPen pen, TPointF[] points)
		{

		}

		public override void DrawRectangle(TUIPen pen, [byval] double x, [byval] double y, [byval] double w, [byval] double h)
		{
			AddRect(new TUIRectangle(x, y, w, h));
		}

		public override void DrawString(TTextAndUnicodeInfo s, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool updateX, double angle, TUIInfo ui)
		{
			// Measures with the wrapped graphics directly, without InvertFlip, so the size is in
			// untransformed units before AddQuad applies the matrix.
			TUISize size = this.ui.MeasureString(s, font, ui);

			// Treats y as the baseline: the box runs from y minus the height up to y, with x as
			// the left edge.
			var p1 = new TPointF(x, y - size.Height);
			var p2 = new TPointF(x, y);
			var p3 = new TPointF(x + size.Width, y - size.Height);
			var p4 = new TPointF(x + size.Width, y);

			AddQuad(p1, p2, p3, p4);

			// Moving x by the measured width lets the caller place the next run right after this
			// one.
			if (updateX)
				x += size.Width;

		}

		private void AddRect(TUIRectangle r)
		{
			var p1 = new TPointF(r.Left, r.Top);
			var p2 = new TPointF(r.Left, r.Bottom);
			var p3 = new TPointF(r.Right, r.Top);
			var p4 = new TPointF(r.Right, r.Bottom);

			AddQuad(p1, p2, p3, p4);
		}

		/// <summary>
		/// Transforming all four corners before taking the min and max keeps the box correct under
		/// rotation, where any corner can end up leftmost or topmost.
		/// </summary>
		private void AddQuad(TPointF p1, TPointF p2, TPointF p3, TPointF p4)
		{
			p1 = Transform(p1);
			p2 = Transform(p2);
			p3 = Transform(p3);
			p4 = Transform(p4);

			var x1 = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
			var y1 = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
			var x2 = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
			var y2 = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

			// The first quad sets the box outright, and later quads can only widen it. For
			// example, a first rectangle at x 0 to 10 followed by one at x 5 to 20 leaves x1 at 0
			// and x2 at 20.
			if (!inited)
			{
				this.x1 = x1;
				this.y1 = y1;
				this.x2 = x2;
				this.y2 = y2;
				inited = true;
				return;
			}
			else
			{
				if (x1 < this.x1)
					this.x1 = x1;
				if (y1 < this.y1)
					this.y1 = y1;
				if (x2 > this.x2)
					this.x2 = x2;
				if (y2 > this.y2)
					this.y2 = y2;
			}
		}


		/// <summary>
		/// Returns x unchanged, so the reading order never shifts the position.
		/// </summary>
		public override double IncX(double x, TFlxReadingOrder readingOrder)
		{
			return x;
		}

		private TUISize InvertFlip(TUISize size)
		{
			// The transformed origin is subtracted, so a translation does not change the size.
			TPointF p = Transform(new TPointF(size.Width, size.Height));
			TPointF o = Transform(TPointF.Empty);
			return new TUISize(p.X - o.X, p.Y - o.Y);
		}

		public override void DrawString(TTextAndUnicodeInfo s, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool updateX, double angle, TUIInfo ui)
		{
			DrawString(s, font, decoration, brush, ref x, y, updateX, angle, ui);
		}

		public override void FillRectangle(TUIBrush brush, [byval] TUIRectangle rect)
		{
			AddRect(rect);
		}

		public override void FillRectangle(TUIBrush brush, [byval] TUIRectangle rect, TClippingStyle mode)
		{
			AddRect(rect);
		}

		public override void FillRectangle(TUIBrush brush, [byval] double x, [byval] double y, [byval] double width, [byval] double height)
		{
			AddRect(new TUIRectangle(x, y, width, height));
		}

		public override double FontDescent(TUIFont font)
		{
			return ui.FontDescent(font);
		}

		public override double FontLinespacing(TUIFont font)
		{
			return font.FontLinespacing();
		}

		public override double[] GetMatrix()
		{
			// Returns the live array, so changes made by the caller alter this object's transform.
			return matrix;
		}

		public override TUISize MeasureString(TTextAndUnicodeInfo s, TUIFont font, TUIInfo ui)
		{
			return MeasureString(s, font, TPointF.Empty, ui);
		}

        public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont format, TPointF point, TUIInfo ui)
        {
            return InvertFlip(this.ui.MeasureString(text, format, point, ui));
        }

        public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo text, TUIFont format, TUIInfo ui)
		{
			return InvertFlip(this.ui.MeasureStringEmptyHasHeight(text, format, ui));
		}

		public override void ResetClip()
		{

		}

		readonly Stack<double[]> states = new Stack<double[]>();

		/// <summary>
		/// Each call needs an earlier SaveState; Stack.Pop throws on an empty stack.
		/// </summary>
		public override void RestoreState()
		{
			matrix = states.Pop();
		}

		public override void Rotate(double cx, double cy, double degrees)
		{
			// Moves the origin to the center, rotates, then moves it back, so the rotation turns
			// around (cx, cy). The angle is negated before it reaches the private Rotate.
			Translate(cx, cy);
			Rotate(-degrees);
			Translate(-cx, -cy);
		}

		public override void Scale(double scaleX, double scaleY, double cx, double cy)
		{
			// Translates by the first pair, scales by the second pair, then translates back, so
			// the scaling is centered on the point given by the first pair.
			Translate(scaleX, scaleY);
			Scale(cx, cy);
			Translate(-scaleX, -scaleY);
		}

		public override void Scale(double cx, double cy)
		{
			// Scales the two axis columns of the matrix and leaves the translation in entries 4
			// and 5 as it is.
			matrix[0] *= cx;
			matrix[1] *= cx;
			matrix[2] *= cy;
			matrix[3] *= cy;
		}

		private void Translate(double x, double y)
		{
			// Entries 0 to 3 are the linear part and 4 to 5 the offset. The move is expressed in
			// the current axes, so it goes through the existing scale and rotation.
			matrix[4] += x * matrix[0] + y * matrix[2];
			matrix[5] += x * matrix[1] + y * matrix[3];
		}

		private void Rotate(double angle)
		{
			double angleRad = angle * Math.PI / 180;
			double cos = Math.Cos(angleRad);
			double sin = Math.Sin(angleRad);
			for (int i = 0; i < 2; i++)
			{
				// The old matrix[i] is kept in Mx because the next line still needs it before it
				// is overwritten.
				double Mx = matrix[i] * cos + matrix[2 + i] * sin;
				matrix[2 + i] = -matrix[i] * sin + matrix[2 + i] * cos;
				matrix[i] = Mx;
			}
		}

		public override void SaveState()
		{
			// Cloning the matrix keeps later in-place changes from altering the saved copy.
			states.Push((double[])matrix.Clone());
		}

		public override void SetClipIntersect([byval] TUIRectangle rect)
		{
		}

		public override void SetClipReplace([byval] TUIRectangle rect)
		{
		}

		public override TPointF Transform([byval] TPointF point)
		{
			return Transform(point, matrix);
		}

		internal TUIRectangle GetBounds()
		{
			// Before any rectangle or string has been recorded, this returns an all-zero
			// rectangle.
			return TUIRectangle.FromLTRB(x1, y1, x2, y2);
		}

		/// <summary>
		/// Identity affine transform.
		/// </summary>
		private double[] matrix = new double[6] { 1, 0, 0, 1, 0, 0 };
	}
}
