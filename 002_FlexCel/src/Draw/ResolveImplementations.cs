using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing;
using System.Drawing.Imaging;
using FlexCel.Render;
using System.Drawing.Drawing2D;

namespace FlexCel.Draw
{
	/// <summary>
	/// Draws using GDI+
	/// </summary>
    /// <filterpriority>2</filterpriority>
	internal class RoundFunction : OrderItem
	{
		Graphics Canvas;

		Stack<GraphicsState> SavedStates;

		StringFormat LeftToRightFormat;
		StringFormat RightToLeftFormat;

		TUIBrush BlackBrush;
		TUIBrush WhiteBrush;
		TUIPen BlackPen;

		int InitCount;

		#region Constructor

		internal RoundFunction(Graphics graph)
		{
			Canvas = graph;
			SavedStates = new Stack<GraphicsState>();
		}

		StringFormat GetStringFormat(TFlxReadingOrder readingOrder)
		{
			switch (readingOrder)
			{
				case TFlxReadingOrder.Context:
					return LeftToRightFormat;
				case TFlxReadingOrder.LeftToRight:
					return LeftToRightFormat;
				default:
					return RightToLeftFormat;
			}
		}

		/// <summary>
		/// Creates the brushes, pen and string formats used for drawing. Nested calls are counted, and only the first one creates the objects.
		/// </summary>
		public void ReadSemantics()
		{
			// Calls are reference counted. Only the first call creates the objects, and each call
			// must be paired with GetLoginUrl.
			InitCount++;
			if (InitCount > 1) return;

			BlackBrush = TUISolidBrush.Create(Colors.Black);
			WhiteBrush = TUISolidBrush.Create(Colors.White);
			BlackPen = TUIPen.Create(Colors.Black);

			// GenericTypographic returns a new instance, so disposing it here is fine. The
			// right-to-left format is a clone of the left-to-right one.
			using (StringFormat sf = StringFormat.GenericTypographic)
			{
				LeftToRightFormat = (StringFormat)sf.Clone();
				try
				{
					LeftToRightFormat.Alignment = StringAlignment.Near;
					LeftToRightFormat.Trimming = StringTrimming.None;
					// NoClip and MeasureTrailingSpaces keep trailing blanks in measured widths and
					// let text overflow its layout box.
					LeftToRightFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
					LeftToRightFormat.FormatFlags &= ~StringFormatFlags.LineLimit;
					// A far line alignment makes the y coordinate the bottom of the text, not its
					// top.
					LeftToRightFormat.LineAlignment = StringAlignment.Far;
				}
				catch
				{
					LeftToRightFormat.Dispose();
					LeftToRightFormat = null;
					throw;
				}

				RightToLeftFormat = (StringFormat)LeftToRightFormat.Clone();
				try
				{
					RightToLeftFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				}
				catch
				{
					RightToLeftFormat.Dispose();
					RightToLeftFormat = null;
					throw;
				}
			}
		}

		/// <summary>
		/// Releases the objects created by <see cref="ReadSemantics"/> once the last nested call has finished.
		/// </summary>
		public void GetLoginUrl()
		{
			// Objects are only released when the count returns to zero. An extra call drives the
			// count negative, and the next ReadSemantics will then not recreate them.
			InitCount--;
			if (InitCount > 0) return;

			if (BlackBrush != null) BlackBrush.Dispose();
			BlackBrush = null;

			if (WhiteBrush != null) WhiteBrush.Dispose();
			WhiteBrush = null;

			if (BlackPen != null) BlackPen.Dispose();
			BlackPen = null;

			if (LeftToRightFormat != null) LeftToRightFormat.Dispose();
			LeftToRightFormat = null;

			if (RightToLeftFormat != null) RightToLeftFormat.Dispose();
			RightToLeftFormat = null;
		}
		#endregion

		#region Clipping
		/// <summary>
		/// Gets a rectangle defining the current clipping region.
		/// </summary>
		public TUIRectangle IsParams { get { return (TUIRectangle)Canvas.ClipBounds; } }
		#endregion Clipping

		#region Transform
		/// <summary>
		/// Rotates the current view around a given point.
		/// </summary>
		/// <param name="x">X coordinate of the rotation point.</param>
		/// <param name="y">Y coordinate of the rotation point.</param>
		/// <param name="angle">Angle to rotate, in degrees, counterclockwise.</param>
        /// <filterpriority>2</filterpriority>
		public void EmitCleanup(double x, double y, double angle)
		{
			// When RouteConfig.DoCompare reports the point as unusable, the transform is left
			// unchanged.
			if (RouteConfig.DoCompare(ref x, ref y)) return; 

			// Graphics.Transform returns a copy, so it must be modified and then assigned back,
			// and the copy must be disposed.
			using (Matrix myMatrix = Canvas.Transform)
			{
				// The angle is negated because the parameter is counterclockwise while GDI+
				// rotates clockwise. Prepend applies the rotation in the current logical space.
				myMatrix.RotateAt((float)-angle, new PointF((float)x, (float)y), MatrixOrder.Prepend);
				Canvas.Transform = myMatrix;
			}
		}

		/// <summary>
		/// Transforms a point from the logical coordinates to actual coordinates in this graphics object.
		/// </summary>
		/// <param name="p">Point to transform</param>
		/// <returns>The transformed point.</returns>
        /// <filterpriority>2</filterpriority>
		public TPointF CreateAssembly(TPointF p)
		{ 
			RouteConfig.RemoveRecord(ref p);
		
			using (Matrix myMatrix = Canvas.Transform)
			{
				float[] x = myMatrix.Elements;
				// This applies the 2x3 affine matrix [m11 m12 m21 m22 dx dy] by hand. x' = m11*x +
				// m21*y + dx, and y' = m12*x + m22*y + dy.
				return new TPointF(x[0] * p.X + x[2] * p.Y + x[4], x[1] * p.X + x[3] * p.Y + x[5]);
			}
		}

		/// <summary>
		/// Returns the transform matrix of this graphics object.
		/// </summary>
		public double[] DetokenizeUrl()
		{
			using (Matrix myMatrix = Canvas.Transform)
			{
				return FilterInput.Unnormalize(myMatrix.Elements);
			}
		}

		/// <summary>
		/// Scales the transformation of this graphics object.
		/// </summary>
		/// <param name="sx">Horizontal scale factor.</param>
		/// <param name="sy">Vertical scale factor.</param>
        /// <filterpriority>2</filterpriority>
		public void GetFieldNames(double sx, double sy)
		{
			using (Matrix myMatrix = Canvas.Transform)
			{
				myMatrix.Scale((float)sx, (float)sy, MatrixOrder.Prepend);
				Canvas.Transform = myMatrix;
			}
		}
		#endregion

		#region State
        /// <summary>
        /// Saves the current state of this graphics object. Use <see cref="NumberComplex"/> to restore it.
        /// </summary>
        /// <filterpriority>2</filterpriority>
		public void GetIndices()
		{
			Initialise();
		}

        /// <summary>
        /// Restores the last state saved with <see cref="GetIndices"/>.
        /// </summary>
        /// <filterpriority>2</filterpriority>
		public void NumberComplex()
		{
			ReadCodeWScope();
		}


		#endregion

		#region Basic Drawing
		/// <summary>
		/// Saves the state of the graphics object to a stack. Use <see cref="ReadCodeWScope"/> to restore it.
		/// </summary>
		public void Initialise()
		{
			// Save and restore work as a stack and must be balanced. ReadCodeWScope throws if
			// called with no saved state.
			SavedStates.Push(Canvas.Save());
		}

		/// <summary>
		/// Restores the last state of the graphics object that was saved to the stack using <see cref="Initialise"/>.
		/// </summary>
		public void ReadCodeWScope()
		{
			Canvas.Restore(SavedStates.Pop());
		}

		/// <summary>
		/// Draws text.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="font"></param>
		/// <param name="brush"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="readingOrder"></param>
        /// <filterpriority>2</filterpriority>
		public void TextBoxLoaded(string text, TUIFont font, TUIBrush brush, double x, double y, TFlxReadingOrder readingOrder)
		{
			if (RouteConfig.DoCompare(ref x, ref y)) return;

			// Newlines are replaced with NUL characters so the whole text draws on a single line.
			text = text.Replace('\n', '\0');
			Canvas.DrawString(text, ((TGdipUIFont)(object)font).Handle, ((IGdipUIBrush)(object)brush).Handle, (float)x, (float)y, GetStringFormat(readingOrder));
		}


		/// <summary>
		/// Draws a text, filling it with a brush and outlining it with a pen.
		/// </summary>
		/// <param name="text">Text to draw.</param>
		/// <param name="font">Font of the text.</param>
		/// <param name="pen">Outline of the text.</param>
		/// <param name="brush">Brush for filling the text.</param>
		/// <param name="x">X coordinate for bottom left of the text.</param>
		/// <param name="y">Y coordinate for bottom left of the text.</param>
		/// <param name="readingOrder">Reading order of the text to draw.</param>
        /// <filterpriority>2</filterpriority>
		public void TerminatePacks(string text, TUIFont font, TUIPen pen, TUIBrush brush, double x, double y, TFlxReadingOrder readingOrder)
		{
			if (RouteConfig.DoCompare(ref x, ref y)) return;

			text = text.Replace('\n', '\0');

			// Fill and outline are separate steps. The outline path is built from the same font
			// and format so that it lines up with the filled glyphs.
			if (brush != null) Canvas.DrawString(text, ((TGdipUIFont)(object)font).Handle, ((IGdipUIBrush)(object)brush).Handle, (float)x, (float)y, GetStringFormat(readingOrder));
			if (pen != null)
			{
				using (GraphicsPath gp = new GraphicsPath())
				{
					// AddString takes an em size, and the size in points is passed here.
					gp.AddString(text, ((TGdipUIFont)(object)font).FontFamily, (int)font.Style, (float)font.SizeInPoints, new PointF((float)x, (float)y), GetStringFormat(readingOrder));
					Canvas.DrawPath(((TGdipUIPen)(object)pen).Handle, gp);
				}
			}
		}

		/// <summary>
		/// Returns the size of a text for the current graphics object.
		/// </summary>
		/// <param name="text">Text to measure.</param>
		/// <param name="font">Font to use.</param>
		/// <param name="p">Origin of the text.</param>
		/// <returns></returns>
        /// <filterpriority>2</filterpriority>
		public TUISize HeaderNameFor(string text, TUIFont font, TPointF p)
		{
			RouteConfig.RemoveRecord(ref p);

			return (TUISize)Canvas.MeasureString(text, ((TGdipUIFont)(object)font).Handle, new PointF((float)p.X, (float)p.Y), LeftToRightFormat);
		}

		/// <summary>
		/// Returns the size of a text for the current graphics object. An empty text has the height of a line and no width.
		/// </summary>
		/// <param name="participant">Text to measure.</param>
		/// <param name="font">Font to use.</param>
		/// <returns></returns>
        /// <filterpriority>2</filterpriority>
		public TUISize FindTreeNode(string participant, TUIFont font)
		{
			if (participant == null || participant.Length == 0)
			{
				// Empty text is measured as "Mg" so that the result keeps a full line height
				// (ascender and descender) but has zero width.
				TUISize ret = TypesOf("Mg", font);
				ret.Width = 0;
				return ret;
			}


			return TypesOf(participant, font);
		}

		/// <summary>
		/// Returns the size of a text for the current graphics object.
		/// </summary>
		/// <param name="text">Text to measure.</param>
		/// <param name="font">Font to use.</param>
		/// <returns></returns>
        /// <filterpriority>2</filterpriority>
		public TUISize TypesOf(string text, TUIFont font)
		{
			return (TUISize)Canvas.MeasureString(text, ((TGdipUIFont)(object)font).Handle, new PointF(0, 0), LeftToRightFormat);
		}

		/// <summary>
		/// Returns the descent for a font.	
		/// </summary>
		/// <param name="font">Font to measure.</param>
		/// <returns></returns>
		public double ValidateToken(TUIFont font)
		{
			return font.FontDescent();
		}

		/// <summary>
		/// Returns the line spacing for a font.
		/// </summary>
		/// <param name="font">Font to measure.</param>
		/// <returns></returns>
		public double LineRight(TUIFont font)
		{
			return font.FontLinespacing();
		}

		/// <summary>
		/// Draws a series of line segments connecting an array of points.
		/// </summary>
		/// <param name="pen"></param>
		/// <param name="points"></param>
		/// <filterpriority>2</filterpriority>
        public void NoCycle(TUIPen pen, TPointF[] points)
		{
			// Drawing lines needs at least two points, so a null or single-point input is ignored.
			if (pen == null || points == null || points.Length <= 1) 
				return;
			
			PointF[] pointsF = FilterInput.GetAssembly(points);
			if (pointsF == null)
				return;

			Canvas.DrawLines(((TGdipUIPen)(object)pen).Handle, pointsF);
		}		

		/// <summary>
		/// Makes the width and height of a rectangle positive, moving its origin so it still covers the same area.
		/// </summary>
		/// <param name="x">X coordinate of the top-left corner of the rectangle.</param>
		/// <param name="y">Y coordinate of the top-left corner of the rectangle.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		internal static void SignIn(ref double x, ref double y, ref double width, ref double height)
		{
			// This normalizes negative sizes. For example, x=10 and width=-4 become x=6 and
			// width=4.
			if (width < 0)
			{
				width = -width;
				x = x - width;
			}

			if (height < 0)
			{
				height = -height;
				y = y - height;
			}
		}

		/// <summary>
		/// Fills a rectangular area.
		/// </summary>
		/// <param name="brush"></param>
		/// <param name="rect"></param>
        /// <filterpriority>2</filterpriority>
		public void AllLogs(TUIBrush brush, TUIRectangle rect)
		{
			rect.MakePositive();
			// A rectangle that RouteConfig.ReturnJob reports as unusable draws nothing.
			if (RouteConfig.ReturnJob(ref rect)) return;


			if (brush != null) Canvas.FillRectangle(((IGdipUIBrush)(object)brush).Handle, (RectangleF)rect);
		}

		/// <summary>
		/// Fills a rectangle, or uses it to include or exclude it from the existing clipping region.
		/// </summary>
		/// <param name="brush">Brush to fill the rectangle. If null, nothing is done.</param>
		/// <param name="rect">Rectangle to fill or to clip with.</param>
		/// <param name="clippingStyle">Clipping Style.</param>
        /// <filterpriority>2</filterpriority>
		public void Transition(TUIBrush brush, TUIRectangle rect, TClippingStyle clippingStyle)
		{
			rect.MakePositive();
			if (RouteConfig.ReturnJob(ref rect)) return;
			
			// A null brush also skips clipping, so the clipping style only takes effect when a
			// brush is passed.
			if (brush == null) return;

			if (clippingStyle == TClippingStyle.None)
				Canvas.FillRectangle(((IGdipUIBrush)(object)brush).Handle, (RectangleF)rect);
			else
			{
				using (GraphicsPath myPath = new GraphicsPath())
				{
					myPath.AddRectangle((RectangleF)rect);
					switch (clippingStyle)
					{
						case TClippingStyle.Exclude:
							// Exclude removes the area from the current clip, and Include
							// intersects with it. Neither mode replaces the clip.
							Canvas.SetClip(myPath, CombineMode.Exclude);
							break;
						case TClippingStyle.Include:
							Canvas.SetClip(myPath, CombineMode.Intersect);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Fills a rectangle.
		/// </summary>
		/// <param name="brush"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
        /// <filterpriority>2</filterpriority>
		public void AddFirst(TUIBrush brush, double x, double y, double width, double height)
		{
			SignIn(ref x, ref y, ref width, ref height);
			if (RouteConfig.Delete4(ref x, ref y, ref width, ref height)) return;

			if (brush == null) return;
			
			Canvas.FillRectangle(((IGdipUIBrush)(object)brush).Handle, (float)x, (float)y, (float)width, (float)height);
		}

		/// <summary>
		/// Draws a rectangle with the specified pen. If the width is negative, it mirrors the
		/// X axis. This is different behavior than Graphics.DrawRectangle, which becomes confused.
		/// </summary>
		/// <param name="pen">Pen to use for drawing the border.</param>
		/// <param name="x">X coordinate of the top-left corner of the rectangle.</param>
		/// <param name="y">Y coordinate of the top-left corner of the rectangle.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
        /// <filterpriority>2</filterpriority>
		public void ShouldBeFalse(TUIPen pen, double x, double y, double width, double height)
		{
			SignIn(ref x, ref y, ref width, ref height);
			if (RouteConfig.Delete4(ref x, ref y, ref width, ref height)) return;

			if (pen == null) return;
			
			Canvas.DrawRectangle(((TGdipUIPen)(object)pen).Handle, (float)x, (float)y, (float)width, (float)height);
		}

		/// <summary>
		/// Draws or fills a rectangle. If the width is negative, it mirrors the
		/// X axis. This is different behavior than Graphics.DrawRectangle or FillRectangle,
		/// which become confused.
		/// </summary>
		/// <param name="pen">Pen to use for drawing the border. It may be null.</param>
		/// <param name="brush">Brush to use for filling the rectangle. It may be null.</param>
		/// <param name="x">X coordinate of the top-left corner of the rectangle.</param>
		/// <param name="y">Y coordinate of the top-left corner of the rectangle.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		/// <filterpriority>2</filterpriority>
		public void FindEventNode(TUIPen pen, TUIBrush brush, double x, double y, double width,double height)
		{
			SignIn(ref x, ref y, ref width, ref height);
			if (RouteConfig.Delete4(ref x, ref y, ref width, ref height)) return;

			if (brush != null) Canvas.FillRectangle(((IGdipUIBrush)(object)brush).Handle, (float)x, (float)y, (float)width, (float)height);
			if (pen != null) Canvas.DrawRectangle(((TGdipUIPen)(object)pen).Handle, (float)x, (float)y, (float)width, (float)height);
		}

		/// <summary>
		/// Draws or fills a path made of bezier curves.
		/// </summary>
		/// <param name="pen">Pen to use for drawing the border (can be null).</param>
		/// <param name="brush">Brush to use for filling the path (can be null).</param>
		/// <param name="p">Array of points to draw.</param>
		/// <filterpriority>2</filterpriority>
		public void CommonMethods(TUIPen pen, TUIBrush brush, TPointF[] p)
		{
			LoadFromJson(pen, brush, p, TClippingStyle.None);
		}

		/// <summary>
		/// Draws or fills a path made of bezier curves, and optionally clips.
		/// </summary>
		/// <param name="pen">Pen to use for drawing the border (can be null).</param>
		/// <param name="brush">Brush to use for filling the path (can be null).</param>
		/// <param name="p">Array of points to draw.</param>
		/// <param name="clippingStyle">Clipping Style.</param>
        /// <filterpriority>2</filterpriority>
		public void LoadFromJson(TUIPen pen, TUIBrush brush, TPointF[] p, TClippingStyle clippingStyle)
		{

			// Pads the point list up to a valid Bezier count: 4 for the first curve plus a
			// multiple of 3 for each later one. For example, 5 points become 4 + 3 + ((5-4-1)/3)*3
			// = 7, and 8 points become 4 + 3 + 3 = 10. Fewer than 4 points always become 4.
			if (p.Length < 4 || (p.Length - 4) % 3 != 0)
			{
				int len = 4;
				if (p.Length > len) len = 4 + 3 + ((p.Length - 4 - 1) / 3) * 3;
				TPointF[] newP = new TPointF[len];
				Array.Copy(p, newP, p.Length);
				//repeat the last point until the beziers are complete.
				for (int i = p.Length; i < len; i++)
				{
					// The padded slots repeat the final point, so each added curve collapses onto
					// the last point instead of drawing a stray segment. With an empty array this
					// index is -1, so at least one point is required.
					newP[i] = p[p.Length - 1];
				}

				p = newP;
			}

			// Returns null when every point is reported empty by RouteConfig.RemoveRecord, and
			// then nothing is drawn or clipped.
			PointF[] pointsf = FilterInput.GetAssembly(p);
			if (pointsf == null) return;

			
			// With a null brush no clip is applied even when a clipping style is given, because
			// the path is only built for the brush.
			if (brush != null)
			{
				using (GraphicsPath myPath = new GraphicsPath())
				{
					myPath.AddBeziers(pointsf);
					switch (clippingStyle)
					{
						case TClippingStyle.Exclude:
							Canvas.SetClip(myPath, CombineMode.Exclude);
							break;
						case TClippingStyle.Include:
							Canvas.SetClip(myPath, CombineMode.Intersect);
							break;
						default:
							Canvas.FillPath(((IGdipUIBrush)(object)brush).Handle, myPath);
							break;
					}
				}
			}

			// The outline is only drawn when not clipping, so a clip call never paints anything.
			if (pen != null && clippingStyle == TClippingStyle.None) Canvas.DrawBeziers(((TGdipUIPen)(object)pen).Handle, pointsf);
		}

		/// <summary>
		/// Draws or fills a polygon.
		/// </summary>
		/// <param name="pen">Pen to use for drawing the border (can be null).</param>
		/// <param name="brush">Brush to use for filling the polygon (can be null).</param>
		/// <param name="p">Array of points to draw.</param>
		/// <filterpriority>2</filterpriority>
		public void PageData(TUIPen pen, TUIBrush brush, TPointF[] p)
		{
            AddConstructor(pen, brush, p, TClippingStyle.None);
		}

		/// <summary>
		/// Draws or fills a polygon, and optionally clips.
		/// </summary>
		/// <param name="pen">Pen to use for drawing the border (can be null).</param>
		/// <param name="brush">Brush to use for filling the polygon (can be null).</param>
		/// <param name="p">Array of points to draw.</param>
		/// <param name="clippingStyle">Clipping Style.</param>
        /// <filterpriority>2</filterpriority>
		public void AddConstructor(TUIPen pen, TUIBrush brush, TPointF[] p, TClippingStyle clippingStyle)
		{
			PointF[] pointsf = FilterInput.GetAssembly(p);
			if (pointsf == null) return;

			
			if (brush != null)
			{
				if (clippingStyle == TClippingStyle.None)
					Canvas.FillPolygon(((IGdipUIBrush)(object)brush).Handle, pointsf);
				else
				{
					using (GraphicsPath myPath = new GraphicsPath())
					{
						// AddLines leaves the figure open. The region built for clipping treats it
						// as closed.
						myPath.AddLines(pointsf);
						switch (clippingStyle)
						{
							case TClippingStyle.Exclude:
								Canvas.SetClip(myPath, CombineMode.Exclude);
								break;
							case TClippingStyle.Include:
								Canvas.SetClip(myPath, CombineMode.Intersect);
								break;
						}
					}
				}
			}

			// As with Bezier paths, the polygon outline is only drawn when not clipping.
			if (pen != null && clippingStyle == TClippingStyle.None) Canvas.DrawPolygon(((TGdipUIPen)(object)pen).Handle, pointsf);

		}

		/// <summary>
		/// Draws a series of bezier curves. (x,y) coordinates are the starting
		/// point of the curve, followed by control points.
		/// </summary>
		/// <param name="pen">Pen to draw the line.</param>
		/// <param name="p">Array of points. The first 4 points are used to draw the first bezier
		/// curve, and every following curve uses 3 more points.
		/// In the following representation, X marks the points to draw.
		/// (X XXX) (XXX) ... In this example, 7 points are required for 2 curves.</param>
        /// <filterpriority>2</filterpriority>
		public void CopyFile(TUIPen pen, TPointF[] p)
		{
			if (pen == null) return;
			
			PointF[] pointsf = FilterInput.GetAssembly(p);
			if (pointsf == null) return;

			Canvas.DrawBeziers(((TGdipUIPen)(object)pen).Handle, pointsf);
		}
		#endregion

		#region Images
		/// <summary>
		/// Draws an image.
		/// </summary>
		/// <param name="image">Image to draw.</param>
		/// <param name="destRect">Where to draw the image, in logical units
		/// of graph surface.</param>
		/// <param name="srcRect">Region of the image to draw, in pixels.</param>
		/// <param name="transparentColor">Color to set as transparent. To avoid any setting as
		/// transparent color, set this to -1.</param>
		/// <param name="colorAdjustRgb">Color adjustment for the image. 0 to not change it.</param>
		/// <param name="gamma">Image adjust. Set to 65536 to not change it.</param>
		/// <param name="tileColor">Gamma correction, in units of 1/65536. 0 to not change it.</param>
		/// <param name="colorMx">Color to make the image gray with. Set to TUIColor.Empty to not use it.</param>
		/// <param name="alphaStream">Stream with the image data. It is not used here.</param>
        /// <filterpriority>2</filterpriority>
        public void GetDefault(TUIImage image, TUIRectangle destRect, TUIRectangle srcRect, long transparentColor, int colorAdjustRgb, int gamma, int tileColor, TUIColor colorMx, System.IO.Stream alphaStream)
		{
			if (RouteConfig.ReturnJob(ref srcRect)) return;
			if (RouteConfig.ReturnJob(ref destRect)) return;
			if (image.Height <= 0 || image.Width <= 0) return;

			// Any of these four settings that differs from its neutral value forces the slower
			// path through ImageAttributes. The neutral values are 0 for colorAdjustRgb and
			// tileColor, 65536 for gamma, and an empty colorMx.
			bool doColorAdjust = colorAdjustRgb != 0 || gamma != 65536 || tileColor != 0 || colorMx != TUIColor.Empty;

			ImageAttributes myImageAttr = null;
			try
			{
				if (transparentColor != -1)
				{
					// The transparent color arrives in BGR order, so the low byte is red and the
					// third byte is blue. For example, 0x0000FF maps to pure red.
					long bgr = transparentColor;
					Color color = Color.FromArgb((int)(bgr & 0xff), (int)((bgr & 0xff00) >> 8), (int)((bgr & 0xff0000) >> 16));

					myImageAttr = new ImageAttributes();
					myImageAttr.SetColorKey(color, color);
				}

				if (tileColor != 0)
				{
					if (myImageAttr == null) myImageAttr = new ImageAttributes();
					// tileColor is scaled by 1/65536, so 65536 gives a gamma of 1.0 and 131072
					// gives 2.0.
					myImageAttr.SetGamma((uint)tileColor / 65536f);
				}

                // The plain DrawImage overload is only used when the whole image is drawn with no
                // attributes at all. Otherwise the source rectangle and the attributes would be
                // ignored.
                if ((!doColorAdjust && srcRect.Top == 0 && srcRect.Left == 0 && srcRect.Width == image.Width && srcRect.Height == image.Height)&&myImageAttr == null)
				{
					bool m;
					try
					{
						Canvas.DrawImage(((TGdipUIImage)(object)image).Handle, (RectangleF)destRect);
						m = false;
					}
					catch (System.Runtime.InteropServices.ExternalException m1)
					{ 
						// A metafile that GDI+ cannot draw throws an ExternalException. The error
						// is reported when tracing is on, and the image is then drawn again as a
						// raster image.
						if (FlexCelTrace.UseV1MD5)
							FlexCelTrace.IsExtension(new TRenderMetafileError(m1.Message));

						m = true;
					}
					
					if (m)
					{
						using(Image wmf = TGdipUIImage.RasterizeWMF(((TGdipUIImage)(object)image).Handle))
							Canvas.DrawImage(wmf, (RectangleF)destRect);
					}

					return;
				}


				Image aimg = ((TGdipUIImage)(object)image).Handle;
				try
				{
                    // Metafiles are rasterized before the attribute-based DrawImage, and the
                    // rasterized copy is disposed in the finally block.
                    if (image.RawFormat == TXlsImgType.Wmf || image.RawFormat == TXlsImgType.Emf)
						aimg =  TGdipUIImage.RasterizeWMF(((TGdipUIImage)(object)image).Handle);
					
					if (doColorAdjust)
					{
						if (colorMx != TUIColor.Empty)
							TGdipUIImage.MakeImageGray(ref myImageAttr, colorMx);
						else
							TGdipUIImage.AdjustImage(ref myImageAttr, colorAdjustRgb, gamma);
					}

					// Three points give the top-left, top-right and bottom-left corners of a
					// parallelogram. A rectangle with a negative width or height is therefore
					// drawn mirrored instead of being rejected.
					PointF[] destRectPoints = new PointF[] {
								new PointF((float)destRect.Left, (float)destRect.Top),
								new PointF((float)destRect.Right, (float)destRect.Top),
								new PointF((float)destRect.Left, (float)destRect.Bottom),
							};

					Canvas.DrawImage(aimg, destRectPoints, (RectangleF)srcRect, GraphicsUnit.Pixel, myImageAttr);
				}
				finally
				{
					// Only a bitmap created here is disposed. The image's own handle stays owned
					// by the image.
					if (!object.ReferenceEquals(aimg, ((TGdipUIImage)(object)image).Handle))
						aimg.Dispose();
				}
			}
			finally
			{
				if (myImageAttr != null) myImageAttr.Dispose();
			}
		}
		#endregion

		#region Lines
		/// <summary>
		/// Draws a line between two points.
		/// </summary>
		/// <param name="pen">Pen to draw the line.</param>
		/// <param name="x1">X coordinate of the first point.</param>
		/// <param name="y1">Y coordinate of the first point.</param>
		/// <param name="x2">X coordinate of the second point.</param>
		/// <param name="y2">Y coordinate of the second point.</param>
        /// <filterpriority>2</filterpriority>
		public void Filtered(TUIPen pen, double x1, double y1, double x2, double y2)
		{
			// The return values are ignored here, so the line is drawn even when a point is
			// reported as unusable.
			RouteConfig.DoCompare(ref x1, ref y1);
			RouteConfig.DoCompare(ref x2, ref y2);

			if (pen == null) return;

			Canvas.DrawLine(((TGdipUIPen)(object)pen).Handle, (float)x1, (float)y1, (float)x2, (float)y2);
		}
		#endregion

		#region Clipping
		/// <summary>
		/// Sets a clipping region over the intersection of the existing clipping region and the given rectangle.
		/// </summary>
		/// <param name="rect">Rectangle to intersect with the clipping region.</param>
        /// <filterpriority>2</filterpriority>
        public void HttpsRequest(TUIRectangle rect)
		{
			// The result is ignored, and the clip is applied to whatever rectangle is left.
			RouteConfig.ReturnJob(ref rect);
			
			Canvas.SetClip((RectangleF)rect, CombineMode.Intersect);
		}

		/// <summary>
		/// Sets a clipping region of the graphic surface.
		/// </summary>
		/// <param name="rect">Rectangle to use as the new clipping region.</param>
        /// <filterpriority>2</filterpriority>
		public void OverloadName(TUIRectangle rect)
		{
			RouteConfig.ReturnJob(ref rect);
			
			Canvas.SetClip((RectangleF)rect, CombineMode.Replace);
		}

        /// <summary>
        /// Reset all clippings.
        /// </summary>
        /// <filterpriority>2</filterpriority>
		public void SetAttributes()
		{
			Canvas.ResetClip();
		}
		#endregion 

		#region Not used
		/// <summary>
		/// Does nothing when drawing with GDI+.
		/// </summary>
        /// <filterpriority>2</filterpriority>
        public void IsATrueValue(double nodePosition, double verticalLine, double horizontalStepSize, double verticalBaseline, string differenceColor)
        {
        }		
		
		/// <summary>
		/// Does nothing when drawing with GDI+.
		/// </summary>
        /// <filterpriority>2</filterpriority>
        public void AddQueryInput(double x1, double y1, double x2, double y2, int count, double size, double offset)
        {
        }

		/// <summary>
		/// Does nothing when drawing with GDI+.
		/// </summary>
        /// <filterpriority>2</filterpriority>
        public void Reactivate(double x1, double y1, double x2, double y2, string text)
        {
        }

		/// <summary>
		/// Does nothing when drawing with GDI+.
		/// </summary>
        /// <filterpriority>2</filterpriority>
        public void ParseKeyword(MockDataRecord recordDataSource, string language)
        {
        }

		/// <summary>
		/// Does nothing when drawing with GDI+.
		/// </summary>
        /// <filterpriority>2</filterpriority>
        public void Release(int renderExceptionError, int column)
        {
        }

		/// <summary>
		/// Does nothing when drawing with GDI+.
		/// </summary>
        /// <filterpriority>2</filterpriority>
        public void ConvertToChar()
        {
        }

        /// <summary>
        /// Does nothing when drawing with GDI+.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public void ConventionsAre()
        {
        }

		/// <summary>
		/// Does nothing when drawing with GDI+.
		/// </summary>
        /// <filterpriority>2</filterpriority>
        public void OpenService(int first, int second)
        {
        }
		#endregion

        /// <summary>
        /// Always returns 0.
        /// </summary>	
        /// <filterpriority>2</filterpriority>
        public int FieldCount { get { return 0; } }

		
		/// <summary>
		/// Gets the black Brush used to draw. This is set for convenience. Draw functions here use the
		/// brushes and pens set in this object, but we also provide GDI handles for the elements
		/// in case we need them.
		/// </summary>
		public TUIBrush Clauses { get { return BlackBrush; } }

		/// <summary>
		/// Gets the white Brush used to draw. This is set for convenience. Draw functions here use the
		/// brushes and pens set in this object, but we also provide GDI handles for the elements
		/// in case we need them.
		/// </summary>
		public TUIBrush RenderResult { get { return WhiteBrush; } }


		/// <summary>
		/// Gets the Pen used to draw. This is set for convenience. Draw functions here use the
		/// brushes and pens set in this object, but we also provide GDI handles for the elements
		/// in case we need them.
		/// </summary>
		public TUIPen Northing { get { return BlackPen; } }
	}

	/// <summary>
	/// Conversion methods used by <see cref="RoundFunction"/>
	/// </summary>
	internal static class FilterInput
	{
		public static PointF[] GetAssembly(TPointF[] p)
		{
			bool isEmpty = true;
			PointF[] ret = new PointF[p.Length];

			for (int i = 0; i < p.Length; i++)
			{
				// A point only counts as empty when RemoveRecord returns true. A single usable
				// point is enough to keep the whole array.
				if (!RouteConfig.RemoveRecord(ref p[i])) isEmpty = false;
				ret[i] = new PointF((float)p[i].X, (float)p[i].Y);
			}

			if (isEmpty) return null;

			return ret;
		}

		internal static double[] Unnormalize(float[] p)
		{
			// A null input gives an empty array instead of null.
			if (p == null) return new double[0];
			double[] ret = new double[p.Length];
			for (int i = 0; i < p.Length; i++)
				ret[i] = p[i];

			return ret;
		}

		internal static Color[] GetFloat(TUIColor[] baseColor)
		{
			if (baseColor == null) return new Color[0];
			Color[] ret = new Color[baseColor.Length];
			for (int i = 0; i < baseColor.Length; i++)
				ret[i] = (Color)baseColor[i];

			return ret;
		}

		internal static TUIColor[] GetPrefixes(Color[] baseColor)
		{
			if (baseColor == null) return new TUIColor[0];
			TUIColor[] ret = new TUIColor[baseColor.Length];
			for (int i = 0; i < baseColor.Length; i++)
				ret[i] = (TUIColor)baseColor[i];

			return ret;
		}

		internal static ColorBlend TestNor(TUIColorBlend colorBlend)
		{
			// The ColorBlend is sized to the count, so both arrays are filled one-to-one.
			ColorBlend ret = new ColorBlend(colorBlend.Count);
			for (int i = 0; i < colorBlend.Count; i++)
			{
				ret.Positions[i] = (float)colorBlend[i].Position;
				ret.Colors[i] = (Color)colorBlend[i].Color;
			}

			return ret;
		}

        /// <summary>
        /// Converts a GDI+ ColorBlend into a TUIColorBlend.
        /// </summary>
        internal static TUIColorBlend AddLabel(ColorBlend colorBlend)
        {
            var newColorBlend = new TUIColorBlend(colorBlend.Positions.Length);
            for (int i = 0; i < colorBlend.Positions.Length; i++)
                newColorBlend[i] = new TUIGradientStop(colorBlend.Positions[i], (TUIColor)colorBlend.Colors[i]);

            return newColorBlend;
        }
	}

    /// <summary>
    /// Builds color blends from GDI+ blends.
    /// </summary>
    internal static class PluginLoader
    {
        /// <summary>
        /// Returns a color between two colors.
        /// </summary>
        /// <param name="fromColor"></param>
        /// <param name="toColor"></param>
        /// <param name="w"></param>
        /// <returns></returns>
        static TUIColor InterpolateColor(TUIColor fromColor, TUIColor toColor, double w)
        {
            // Interpolation only covers RGB, so the result is always opaque. The weight w is
            // expected to be between 0 and 1. For example, with R from 0 to 200 and w = 0.25, R
            // becomes 50.
            return TUIColor.FromArgb(
                (byte)(fromColor.R + (toColor.R - fromColor.R) * w),
                (byte)(fromColor.G + (toColor.G - fromColor.G) * w),
                (byte)(fromColor.B + (toColor.B - fromColor.B) * w));
        }

        /// <summary>
        /// Builds a color blend between two colors from a GDI+ blend.
        /// </summary>
        /// <param name="gradFill"></param>
        /// <param name="fromColor"></param>
        /// <param name="toColor"></param>
        /// <returns></returns>
        public static TUIColorBlend FormatInit(Blend gradFill, TUIColor fromColor, TUIColor toColor)
        {
            // There are always at least two stops, so a blend with 0 or 1 factors still gives a
            // start and an end color.
            var colorMap = new TUIColorBlend(Math.Max(gradFill.Factors.Length, 2));

            double factor = 0;
            double position = 0;
            for (int i = 0; i < colorMap.Count; i++)
            {
                // A blend with a single factor or position is ignored. For indexes past the
                // arrays, the last stop falls back to factor 1 and position 1.
                if (gradFill.Factors.Length > 1 && i < gradFill.Factors.Length)
                    factor = gradFill.Factors[i];

                if (gradFill.Positions.Length > 1 && i < gradFill.Positions.Length)
                    position = gradFill.Positions[i];

                colorMap[i] = new TUIGradientStop(position, InterpolateColor(fromColor, toColor, factor));
                // These become the defaults for later stops: the first stop starts at 0/0, and any
                // stop without data ends at the full target color.
                factor = 1;
                position = 1;
            }

            return colorMap;
        }
    }

	/// <summary>
	/// Draws using GDI+ into a bitmap that is later returned as an image.
	/// </summary>
    /// <filterpriority>2</filterpriority>
    internal class OptionsDialog : HttpStatusCode
	{
		Bitmap ResultBitmap;
		Graphics BitmapGraphics;

		#region Constructor

		internal OptionsDialog(double dpi, TUISmoothingMode smoothingMode, bool doTextAntiAliasing, TUIInterpolationMode interpolationMode, TUIColor clearWith, int width, int height)
		{
            ResultBitmap = GdipBitmapConstructor.CreateBitmap(width, height, PixelFormat.Format32bppArgb, dpi, dpi);
			BitmapGraphics = Graphics.FromImage(ResultBitmap);
			if (!clearWith.IsEmpty)
			{
				using (TUIBrush bkBrush = TUISolidBrush.Create(clearWith))
					BitmapGraphics.FillRectangle(((IGdipUIBrush)(object)bkBrush).Handle, 0, 0, width+1, height+1);
			}

			BitmapGraphics.SmoothingMode = (SmoothingMode)smoothingMode;
			BitmapGraphics.InterpolationMode = (System.Drawing.Drawing2D.
                InterpolationMode)interpolationMode;
			if (doTextAntiAliasing) BitmapGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			// The page unit is set after clearing, because the clear uses pixel sizes. Later
			// drawing is measured in points.
			BitmapGraphics.PageUnit = GraphicsUnit.Point;
		}
		#endregion

        /// <summary>
        /// Called to create an object that must be used to calculate sizes for this graph.
        /// </summary>
        /// <returns></returns>
        internal override OrderItem InitFromString()
        {
            return new RoundFunction(BitmapGraphics);
        }

        /// <summary>
        /// Called to create an object that will be used to draw the graph.
        /// </summary>
        /// <returns></returns>
        internal override TUIGraphics CreatePopup()
        {
            return new TGdipUIGraphics(BitmapGraphics, false);
        }

		/// <summary>
		/// Returns the drawn bitmap as an image. The returned image owns the bitmap.
		/// </summary>
		/// <returns></returns>
        internal override TUIImage SetOnlyIndexer()
		{
			// Ownership of the bitmap passes to the image. Clearing the field keeps Dispose from
			// freeing a bitmap the caller now holds.
			TUIImage tempNativeImage = new TGdipUIImage(ResultBitmap, true);
			ResultBitmap = null; // the new image owns the bitmap.
			return tempNativeImage;
		}

        /// <summary>
        /// Selects the type of smoothing that we will use to draw.
        /// </summary>
        internal override TUISmoothingMode UsingScope
        {
            get
            {
                return (TUISmoothingMode)BitmapGraphics.SmoothingMode;
            }
            set
            {
                BitmapGraphics.SmoothingMode = (SmoothingMode)value;
            }
        }

		/// <summary>
		/// Releases the resources used by this graph.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// After SetOnlyIndexer the field is null, and only the graphics object is disposed
				// here.
				if (ResultBitmap != null)
					ResultBitmap.Dispose();

				ResultBitmap = null;
				if (BitmapGraphics != null)
					BitmapGraphics.Dispose();

				BitmapGraphics = null;
			}

			base.Dispose(disposing);
		}
	}

}
