using System;
using System.IO;
using System.Linq;
using FlexCel.Core;
using SkiaSharp;

namespace FlexCel.Draw
{
	/// <summary>
	/// Draws on a SkiaSharp canvas.
	/// </summary>
	internal class CountsEntity: RootDialog
	{
		/// <summary>
		/// Null once AllHeaders has run; every drawing member dereferences it without a check, so
		/// nothing may be drawn after release.
		/// </summary>
		private SKCanvas FCanvas;
		/// <summary>
		/// Nesting depth of FindNext/GetViewSource pairs; only the outermost pair touches the
		/// canvas stack.
		/// </summary>
		private int FSaveCount;
		private readonly bool FAntialias;
		private readonly bool FOwnsCanvas;
		/// <summary>
		/// True while a clip pushed by this class is active; TimerTick and OnMouseMove then restore
		/// and re-save to drop it.
		/// </summary>
		private bool FRectSet;
		/// <summary>
		/// Last rectangle set by TimerTick, or Empty after any other clip operation so the next
		/// TimerTick can never be skipped as unchanged.
		/// </summary>
		private TUIRectangle FRect;

		internal CountsEntity(SKCanvas canvas, bool antialias, bool ownsCanvas)
		{
			FCanvas = canvas;
			FOwnsCanvas = ownsCanvas;
			FRectSet = false;
			FAntialias = antialias;
			FRect = TUIRectangle.Empty;
		}

		private SKPaint GetGraphicPaint()
		{
			return IndexedNode.FillBuffer(FAntialias);
		}

		/// <summary>
		/// Releases the canvas, disposing it when this object owns it.
		/// </summary>
		public void AllHeaders()
		{
			if (FCanvas != null)
			{				
				// Only a canvas this object owns is disposed; a borrowed canvas is just dropped.
				if (FOwnsCanvas) ((SKNativeObject)FCanvas).Dispose();
				FCanvas = null;				
			}
		}

		/// <summary> 
		/// Saves the current canvas state and pushes it for later retrieval. 
		/// </summary>
		public override void FindNext()
		{
			FSaveCount++;
			// Nested calls only count, so pushes and pops stay balanced with GetViewSource.
			if (FSaveCount > 1) return;

			// Two saves are pushed: the clip handling in TimerTick and OnMouseMove restores and
			// re-saves the top one, which leaves the lower one holding the state from before the
			// first FindNext.
			TrimGenId();
			TrimGenId();
			base.FindNext ();
		}

		/// <summary> 
		/// Pops the canvas state, restoring properties to the last saved state. 
		/// </summary>
		public override void GetViewSource()
		{
			FSaveCount--;
			// Only the call that brings the count back to zero pops; earlier calls just decrement.
			if (FSaveCount != 0) return;
			if (FCanvas != null)
			{
				// Two restores match the two saves in FindNext.
				TestGet();
				TestGet();
				this.SetClipState(false, TUIRectangle.Empty);
			}
			base.GetViewSource ();
		}

		/// <summary>
		/// Gets the current Clip rectangle.
		/// </summary>
		public override TUIRectangle FriendlyDate
		{
			get
			{
				return FRect;
			}
		}

		/// <summary>
		/// Rotates the canvas around a point.
		/// </summary>
		/// <param name="x">x-coordinate of center of rotation.</param>
		/// <param name="y">y-coordinate of center of rotation.</param>
		/// <param name="angle">Angle, in degrees.</param>
		public override void WaitForTimer(double x, double y, double angle)
		{
			if (GridFileInfo.StringFromYaml(x, y)) return;

			// Translate, rotate, translate back keeps (x, y) fixed: a point at the centre maps to
			// itself.
			FCanvas.Translate((float)x, (float)y);
			// The angle is negated, so a positive angle turns the opposite way to SkiaSharp's
			// RotateDegrees.
			FCanvas.RotateDegrees((float)(-angle));
			FCanvas.Translate((float)(-x), (float)(-y));
		}

		/// <summary>
		/// Applies the canvas transformation to a point.
		/// </summary>
		/// <param name="aPoint">A point in world space.</param>
		/// <returns>A point in screen space.</returns>
		public override TPointF WriteLine([EndpointToken] TPointF aPoint)
		{
			GridFileInfo.InsertClient(ref aPoint);

			SKMatrix m = FCanvas.TotalMatrix;
			// Same affine map the canvas applies: with ScaleX 2, TransX 10 and no skew, x 5
			// becomes 20.
			return new TPointF(m.ScaleX * aPoint.X + m.SkewX * aPoint.Y + m.TransX, m.SkewY * aPoint.X + m.ScaleY * aPoint.Y + m.TransY);
		}

		/// <summary>
		/// Returns the transformation matrix from World Coordinates to Screen Coordinates.
		/// </summary>
		/// <returns>WorldCoordinates * Matrix.Transform = ScreenCoordinates.</returns>
		public override double[] ScriptName()
		{
			SKMatrix m = FCanvas.TotalMatrix;
			// Order is ScaleX, SkewY, SkewX, ScaleY, TransX, TransY, matching the layout [m11,
			// m12, m21, m22, dx, dy].
			return new double[] {m.ScaleX, m.SkewY, m.SkewX, m.ScaleY, m.TransX, m.TransY};
		}

		/// <summary>
		/// Scales the current coordinate space.
		/// </summary>
		/// <param name="x">Horizontal scale factor.</param>
		/// <param name="y">Vertical scale factor.</param>
		public override void IsInline(double x, double y)
		{
			FCanvas.Scale((float)x, (float)y);
		}

		/// <summary>
		/// Scales the canvas around the point (dx, dy).
		/// </summary>
		public override void FileUpdated(double dx, double dy, double xx, double yy)
		{
			// Translating to (dx, dy) and back makes that point the fixed centre of the scale.
			FCanvas.Translate((float)dx, (float)dy);
			FCanvas.Scale((float)xx, (float)yy);
			FCanvas.Translate((float)(-dx), (float)(-dy));
		}

		/// <summary>
		/// Saves the current state of the canvas. Use this method to create checkpoints from where you can later go back.
		/// </summary>
		public override void TrimGenId()
		{
			FCanvas.Save();
		}

		/// <summary>
		/// Restores the canvas state to the last saved checkpoint.
		/// </summary>
		public override void TestGet()
		{
			FCanvas.Restore();
		}

		private void ApplyPen(SKPaint paint, TUIPen pen)
		{
			paint.Color = (SKColor)pen.Color;
			paint.StrokeWidth = (float)pen.Width;
			if (pen.DashStyle != TUIDashStyle.Solid)
			{
				// The effect is disposed at the end of this block while the paint still refers to
				// it, so the paint must be used right after ApplyPen inside the caller's scope.
				using (SKPathEffect effect = SKPathEffect.CreateDash(RestRequest.TagMatcher(pen.DashStyle, pen.Width, pen.LineCap, true), 0f))
				{
					paint.PathEffect = effect;
				}
			}

			switch (pen.LineCap)
			{
				case TLineCap.Round:
					paint.StrokeCap = SKStrokeCap.Round;
					break;
				case TLineCap.Square:
					paint.StrokeCap = SKStrokeCap.Square;
					break;
				case TLineCap.Flat:
					paint.StrokeCap = SKStrokeCap.Butt;
					break;
			}

			switch (pen.LineJoin)
			{
				case TLineJoin.Round:
					paint.StrokeJoin = SKStrokeJoin.Round;
					break;
				case TLineJoin.Bevel:
					paint.StrokeJoin = SKStrokeJoin.Bevel;
					break;
				case TLineJoin.Miter:
					paint.StrokeJoin = SKStrokeJoin.Miter;
					break;
			}

			// Negative miter limits leave the paint's default in place.
			if (pen.MiterLimit >= 0) paint.StrokeMiter = (float)pen.MiterLimit;
		}

		/// <summary>
		/// Draws a string filled with a brush and without outline.
		/// </summary>
		public override void ToType(ContinueOrigin aString, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool advance, double width, RestClient client)
		{
			Parens(aString, font, decoration, null, brush, ref x, y, advance, width, client);
		}

		/// <summary>
		/// Draws a string, filling it with the brush and outlining it with the pen when they are not null.
		/// </summary>
		public override void Parens(
			ContinueOrigin aString, TUIFont font, TUITextDecoration decoration, TUIPen pen,
			TUIBrush brush, ref double x, double y, bool advance,
			double width, RestClient client)
		{
			double AlignedX = x;
			// The y passed in is treated as the bottom of the text box; moving up by the descent
			// gives the baseline that DrawText expects.
			double AlignedY = y - font.FontDescent();
			double textWidthN = this.NormalizeLine(aString, font, new TPointF(x,AlignedY), client).Width;
			// The advance is measured before any early return, so x moves even when the text
			// itself is skipped.
			if (advance) x += this.AssignAliases(textWidthN, aString.NameContains());

			if (aString.NameContains() == TFlxReadingOrder.RightToLeft)
				AlignedX = AlignedX + width - textWidthN;
			if (GridFileInfo.StringFromYaml(AlignedX, AlignedY)) return;

			// Line feeds become NUL before drawing.
			string text = aString.FnDo12.Value.Replace('\n', '\0');
			TSkiaUIFont sFont = (TSkiaUIFont)font;

			using (SKPaint paint = sFont.GetIntDefault(FAntialias))
			{
				if (brush != null)
				{
					brush.InsertChild(paint);
					paint.IsStroke = false;
					FCanvas.DrawText(text, (float)AlignedX, (float)AlignedY, paint);
					// With a pen present, the decoration is drawn once in the pen pass instead, so
					// it is not drawn twice.
					if (pen == null)
						this.DrawLine(decoration, AlignedX, AlignedY, textWidthN, paint, sFont);

					// The brush shader is cleared so the stroke pass below does not reuse the fill
					// shader.
					paint.Shader = null;					
				}

				if (pen != null)
				{
					this.ApplyPen(paint, pen);
					paint.IsStroke = true;
					FCanvas.DrawText(text, (float)AlignedX, (float) AlignedY, paint);
					this.DrawLine(decoration, AlignedX, AlignedY, textWidthN, paint, sFont);					
				}				
			}
		}

		private void DrawLine(TUITextDecoration decoration, double AlignedX, double AlignedY, double textWidth, SKPaint p, TSkiaUIFont font)
		{
			if (decoration.IsEmpty) return;

			SKFontMetrics metrics;                 
			p.GetFontMetrics(out metrics, 0);
			// StrokeWidth is overwritten here, so any pen width set before is replaced by the
			// font's line thickness.
			float width = this.GetLineWidth(font, metrics.UnderlineThickness);
			p.StrokeWidth = width;
			// Fallback offset when the font gives no positive underline position: half the descent
			// below the baseline plus a quarter of the line width.
			double baseLine = -metrics.Descent / 2 + width/4;
			if (metrics.UnderlinePosition != null)
				if (metrics.UnderlinePosition.Value > 0) baseLine = -metrics.UnderlinePosition.Value;

			switch (decoration.Underline)
			{
				case TUIUnderline.Single:
					this.WriteTwoLines(AlignedX, AlignedY, textWidth, p, baseLine - width/2, 0);
					break;

				case TUIUnderline.Double:
					// Double underline draws two lines one width apart on each side of the offset,
					// so they do not overlap.
					this.WriteTwoLines(AlignedX, AlignedY, textWidth, p, baseLine - width/4, width);
					break;
			}
			
			if (decoration.Strikeout == TUIStrikeout.Single)
			{
				// Strikeout is raised from the underline offset by half of (ascent minus descent),
				// which puts it near the middle of the glyphs.
				double dy = baseLine - width/2 + (-Math.Abs(metrics.Descent) + Math.Abs(metrics.Ascent))/2;
				this.WriteTwoLines(AlignedX, AlignedY, textWidth, p, dy, 0);
			}
		}

		private void WriteTwoLines(double x1, double y, double width, SKPaint p, double dy, double gap)
		{
			// dy is measured upward from the baseline, so it is subtracted from y.
			FCanvas.DrawLine((float)x1, (float)(y - dy - gap), (float)(x1 + width), (float)(y - dy - gap), p);			
			if (gap != 0) FCanvas.DrawLine((float)x1, (float)(y - dy + gap), (float)(x1 + width), (float)(y - dy + gap), p);
		}

		private float GetLineWidth(TSkiaUIFont f, float? lineWidth)
		{
			if (lineWidth != null && lineWidth.Value > 0) return lineWidth.Value;
			// Fallback thickness grows with the size: a 14 pt font gives 1.1.
			return (float)(f.SizeInPoints / 14 + 0.1);
		} 

		/// <summary>
		/// Returns the size a string will take when drawn.
		/// </summary>
		/// <param name="aString">String to measure.</param>
		/// <param name="font">Font.</param>
		/// <param name="point">Point this text will be originally drawn at.</param>
		/// <param name="client">Additional drawing information.</param>
		/// <returns>Width and height this string will take.</returns>
		public override TUISize NormalizeLine(ContinueOrigin aString, TUIFont font, TPointF point, RestClient client)
		{
			GridFileInfo.InsertClient(ref point);

			// Text that is empty after the line-feed replacement measures as 0 by 0.
			if (string.IsNullOrEmpty(aString.FnDo12.Value.Replace('\n', '\0'))) return new TUISize(0, 0);
			using (SKPaint paint = ((TSkiaUIFont)font).GetIntDefault(FAntialias))
			{
				double textWidthN = paint.MeasureText(aString.FnDo12.Value);
				SKFontMetrics metrics = paint.FontMetrics;
				// Height is ascent plus descent plus leading; Ascent is negative in Skia, hence
				// the minus sign.
				return new TUISize(textWidthN, -metrics.Ascent + metrics.Descent + metrics.Leading);
			}
		}

		/// <summary>
		/// Returns the size the string will take on screen. Empty strings have zero width.
		/// </summary>
		/// <param name="aString">String to measure.</param>
		/// <param name="font">Font to use.</param>
		/// <param name="client">Additional drawing information.</param>
		public override TUISize TestIsString(ContinueOrigin aString, TUIFont font, RestClient client)
		{
			if (aString == null || aString.ScfEnergy == 0 ) 
			{
				// Null or empty strings still return the font's line height, with zero width, so
				// empty lines keep their vertical space.
				TUISize size = this.DoCreate(ContinueOrigin.Operands, font, client);
				size.Width = 0;
				return size;
			} 
				
			return this.DoCreate(aString, font, client);
		}

		/// <summary>
		/// Returns the size the string will have on screen.
		/// </summary>
		/// <param name="aString">String to measure.</param>
		/// <param name="font">Font to use.</param>
		/// <param name="client">Additional drawing information.</param>
		public override TUISize DoCreate(ContinueOrigin aString, TUIFont font, RestClient client)
		{
			return this.NormalizeLine(aString, font, new TPointF(0, 0), client);
		}

		/// <summary>
		/// Corrects the x position of a string, depending on its direction.
		/// </summary>
		public override double AssignAliases(double x, TFlxReadingOrder direction)
		{
			// In right-to-left order x moves left, so the advance is negated.
			if (direction == TFlxReadingOrder.RightToLeft) return -x;
			return x;
		}

		public override bool ColumnNumber
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the descent for the font in points.
		/// </summary>
		/// <param name="font">Font to measure.</param>
		/// <returns>Descent value.</returns>
		public override double ParseCRegTest(TUIFont font)
		{
			return font.FontDescent();
		}

		/// <summary>
		/// Returns the line spacing for the font in points.
		/// </summary>
		/// <param name="font">Font to measure.</param>
		/// <returns>Line spacing in points.</returns>
		public override double MapType(TUIFont font)
		{
			return font.FontLinespacing();
		}

		/// <summary>
		/// Draws a series of connected lines.
		/// </summary>
		/// <param name="pen">Pen used to draw.</param>
		/// <param name="points">Points to draw. At least 2 are needed.</param>
		public override void DeleteArea(TUIPen pen, TPointF[] points)
		{
			// Fewer than two points draws nothing.
			if (pen == null || points == null || points.Length <= 1) return;

			using (SKPaint paint = this.GetGraphicPaint())
			{
				this.ApplyPen(paint, pen);
				paint.IsStroke = true;
				FCanvas.DrawPoints (SKPointMode.Polygon, NulloBehavior.SeqToArray(points), paint);
			}
		}

		internal static void TDivEx(ref double x, ref double y, ref double width, ref double height)
		{
			// Negative sizes are flipped, and the origin moved so the same area is covered: x 10
			// and width -4 become x 6 and width 4.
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
		/// Fills a rectangular region.
		/// </summary>
		/// <param name="brush">The brush used for painting. It can be null to not fill the rectangle.</param>
		/// <param name="rect">The rectangle to be drawn.</param>
		public override void FetchChildren(TUIBrush brush, [EndpointToken] TUIRectangle rect)
		{
			rect.MakePositive();

			if (GridFileInfo.GetRandom(ref rect)) return;	

			if (brush != null)
			{
				using (SKPaint paint = this.GetGraphicPaint())
				{
					brush.InsertChild(paint);
					paint.IsStroke = false;
					FCanvas.DrawRect((SKRect)(rect), paint);
				}
			}
		}

		/// <summary>
		/// Fills a rectangular region, or uses it to clip the canvas.
		/// </summary>
		/// <param name="brush">The brush used for painting.</param>
		/// <param name="rect">The rectangle to be drawn.</param>
		/// <param name="clippingStyle">The clipping mode.</param>
		public override void ClearSkip(TUIBrush brush, [EndpointToken] TUIRectangle rect, TClippingStyle clippingStyle)
		{
			if (clippingStyle == TClippingStyle.None)
			{
				FetchChildren(brush, rect);
				return;
			}

			rect.MakePositive();

			if (GridFileInfo.GetRandom(ref rect)) return;	
			
			// With clipping requested, a null brush cancels the clip too; the brush is never
			// painted here.
			if (brush == null) return;
			
			if (clippingStyle == TClippingStyle.Include) 
			{
				FCanvas.ClipRect((SKRect)(rect), SKClipOperation.Intersect, false);
				// Clears the remembered rectangle, so the next TimerTick always reapplies its
				// clip.
				this.SetClipState(true, TUIRectangle.Empty);
				return;
			}

			if (clippingStyle == TClippingStyle.Exclude)
			{
				FCanvas.ClipRect((SKRect)(rect), SKClipOperation.Difference, false);
				this.SetClipState(true, TUIRectangle.Empty);
				return;
			}
		}

		/// <summary>
		/// Fills a rectangle originated at point x, y with the specified width and height.
		/// </summary>
		/// <param name="brush">The brush used for painting. It can be null to not fill the rectangle.</param>
		/// <param name="x">x coordinate of the point in the top left corner of the rectangle.</param>
		/// <param name="y">y coordinate of the point in the top left corner of the rectangle.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		public override void GenericUri(TUIBrush brush, [EndpointToken] double x, [EndpointToken] double y, [EndpointToken] double width, [EndpointToken] double height)
		{			
			TDivEx(ref x, ref y, ref width, ref height);

			if (GridFileInfo.UnboxIfNeeded(ref x, ref y, ref width, ref height)) return;	

			if (brush == null) return;
			this.FetchChildren(brush, new TUIRectangle(x, y, width, height));
		}

		/// <summary>
		/// Draws the outline of a rectangle, originated at point x, y with the specified width and height.
		/// </summary>
		/// <param name="pen">The pen used for painting. It can be null to not draw the rectangle.</param>
		/// <param name="x">x coordinate of the point in the top left corner of the rectangle.</param>
		/// <param name="y">y coordinate of the point in the top left corner of the rectangle.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		public override void TestOrWithAll(TUIPen pen, [EndpointToken] double x, [EndpointToken] double y, [EndpointToken] double width, [EndpointToken] double height)
		{
			TDivEx(ref x, ref y, ref width, ref height);
			if (GridFileInfo.UnboxIfNeeded(ref x, ref y, ref width, ref height)) return;	

			if (pen == null) return;
			using (SKPaint paint = GetGraphicPaint())
			{
				ApplyPen(paint, pen);				
				paint.IsStroke = true;
				FCanvas.DrawRect(SKRect.Create((float)x, (float)y, (float)width, (float)height), paint);
			}
		}

		/// <summary>
		/// Draws a rectangle, originated at point x, y with the specified width and height.
		/// </summary>
		/// <param name="pen">The pen used for painting the outside of the rectangle. It can be null to not draw the rectangle.</param>
		/// <param name="brush">The brush used for painting the inside of the rectangle. It can be null to not fill the rectangle.</param>
		/// <param name="x">x coordinate of the point in the top left corner of the rectangle.</param>
		/// <param name="y">y coordinate of the point in the top left corner of the rectangle.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		public override void IsNullOrBlank(TUIPen pen, TUIBrush brush, [EndpointToken] double x, [EndpointToken] double y, [EndpointToken] double width, [EndpointToken] double height)
		{
			TDivEx(ref x, ref y, ref width, ref height);
			if (GridFileInfo.UnboxIfNeeded(ref x, ref y, ref width, ref height)) return;	

			// The fill is drawn before the outline so the stroke stays visible on top.
			if (brush != null) this.GenericUri(brush, x, y, width, height);
			if (pen != null) this.TestOrWithAll(pen, x, y, width, height);
		}

		/// <summary>
		/// Draws a path made of bezier curves, or uses it to clip the canvas.
		/// </summary>
		/// <param name="pen">The pen used for painting. It can be null to not draw the path.</param>
		/// <param name="brush">The brush used for painting. It can be null to not fill the path.</param>
		/// <param name="points">Arrays of points. In each array, the first point is the start, and each following group of 3 points defines a cubic bezier curve 
		/// (two control points and the end point).</param>
		/// <param name="doClose">True for each figure that must be closed by joining the last point to the first one.</param>
		/// <param name="clippingStyle">The clipping mode.</param>
		public override void LoadGeometry(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] doClose, TClippingStyle clippingStyle)
		{
			if (brush == null && pen == null) return;

			if (points == null || points.Length == 0) return;

			using (SKPath gp = new SKPath())
			{
				for (int j = 0; j < points.Length; j++)
				{
					TPointF[] WritePts = UIntConstant.NotTest (ref points[j]);
					if (WritePts != null)
					{
						gp.MoveTo((float)WritePts[0].X, (float)WritePts[0].Y);
						// Each cubic segment takes three points; extra points at the end that do
						// not make a full group are ignored.
						for (int i = 1; i + 2 < WritePts.Length; i += 3)
						{
							gp.CubicTo((float)WritePts[i].X, (float)WritePts[i].Y, (float)WritePts[i + 1].X, (float)WritePts[i + 1].Y, (float)WritePts[i + 2].X, (float)WritePts[i + 2].Y);						
						}
						// doClose must have at least as many entries as points.
						if (doClose[j]) gp.Close();
					}
				}

				// When used as a clip, neither brush nor pen is painted.
				if (clippingStyle == TClippingStyle.Include) 
				{
					FCanvas.ClipPath(gp, SKClipOperation.Intersect, false);
					this.SetClipState(true, TUIRectangle.Empty);
					return;
				}
				else if (clippingStyle == TClippingStyle.Exclude) 
				{
					FCanvas.ClipPath(gp, SKClipOperation.Difference, false);
					this.SetClipState(true, TUIRectangle.Empty);
					return;
				}

				if (brush != null)
				{
					using (SKPaint p = this.GetGraphicPaint())
					{
						brush.InsertChild(p);
						p.IsStroke = false;
						FCanvas.DrawPath(gp, p);
					}
				}

				if (pen != null)
				{		
					using (SKPaint p = this.GetGraphicPaint())
					{
						this.ApplyPen(p, pen);
						p.IsStroke = true;
						FCanvas.DrawPath(gp, p);				
					}
				}
			}
		}

		/// <summary>
		/// Draws a polygon, or uses it to clip the canvas.
		/// </summary>
		/// <param name="pen">The pen used for painting. It can be null to not draw the outline.</param>
		/// <param name="brush">The brush used for painting. It can be null to not fill the polygon.</param>
		/// <param name="points">Points of the polygon.</param>
		/// <param name="clippingStyle">The clipping mode.</param>
		public override void BindLanguage(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
		{
			// An empty array draws nothing, since points[0] is read below.
			if (points == null || points.Length == 0) return;

			if (brush == null && pen == null) return;

			using (SKPath gp = new SKPath ())
			{
				gp.MoveTo((float)points[0].X, (float)points[0].Y);
				for (int i = 1; i < points.Length; i++)
				{
					gp.LineTo((float)points[i].X, (float)points[i].Y);
				}
				gp.Close();
			
				if (clippingStyle == TClippingStyle.Include) 
				{
					FCanvas.ClipPath(gp, SKClipOperation.Intersect, false);
					this.SetClipState(true, TUIRectangle.Empty);
					return;
				}
				else if (clippingStyle == TClippingStyle.Exclude) 
				{
					FCanvas.ClipPath(gp, SKClipOperation.Difference, false);
					this.SetClipState(true, TUIRectangle.Empty);
					return;
				}

				if (brush != null)
				{
					using (SKPaint p = this.GetGraphicPaint())
					{
						brush.InsertChild(p);
						p.IsStroke = false;
						FCanvas.DrawPath(gp, p);
					}
				}

				if (pen != null)
				{		
					using (SKPaint p = this.GetGraphicPaint())
					{
						this.ApplyPen(p, pen);
						p.IsStroke = true;
						FCanvas.DrawPath(gp, p);				
					}
				}
			}
		}

		/// <summary>
		/// Draws an image into the specified rectangle.
		/// </summary>
		/// <param name="image">Image to be drawn.</param>
		/// <param name="destRect">Destination where the image will be drawn.</param>
		/// <param name="sourceRect">Part of the image to draw.</param>
		/// <param name="transparentColor">Color to make transparent, or -1 for none.</param>
		/// <param name="brightness">Brightness adjustment.</param>
		/// <param name="contrast">Contrast adjustment.</param>
		/// <param name="saturation">Saturation adjustment.</param>
		/// <param name="shadowColor">Shadow color, or Empty for none.</param>
		/// <param name="imageData">Original image data.</param>
		public override void HasNullCheck(TUIImage image, [EndpointToken] TUIRectangle destRect, [EndpointToken] TUIRectangle sourceRect, long transparentColor, int brightness, int contrast, int saturation, TUIColor shadowColor, Stream imageData)
		{
			if (GridFileInfo.GetRandom(ref sourceRect)) return;
			if (GridFileInfo.GetRandom(ref destRect)) return;

			if (image.Height <= 0 || image.Width <= 0) return;
			// The source size is rounded to whole pixels, so a size under half a pixel draws
			// nothing.
			if (Convert.ToInt32(sourceRect.Width) <= 0 || Convert.ToInt32(sourceRect.Height) <= 0) return;

			// A contrast of 65536 means unchanged; any other adjustment forces a processed copy.
			bool makeBitmap = brightness != 0 || contrast != 65536 || saturation != 0 || shadowColor != TUIColor.Empty;
			// Transparency on non-JPEG images also needs a processed copy.
			makeBitmap = makeBitmap || image.RawFormat != TXlsImgType.Jpeg && !(transparentColor == -1L);
			// The image is drawn directly only when nothing needs adjusting and the source covers
			// the whole image.
			if (!makeBitmap && sourceRect.Top == 0 && sourceRect.Left == 0 && sourceRect.Width == image.Width && sourceRect.Height == image.Height)
			{
				using (SKPaint paint = this.GetGraphicPaint())
				{
					FCanvas.DrawBitmap(((TSkiaUIImage)image).Handle, (SKRect)destRect, paint);
				}				
			}
			else
			{
				using (TUIImage bmp = image.DoesNotMatch(sourceRect, transparentColor, brightness, contrast, saturation, shadowColor, makeBitmap))
				{
					using(this.GetGraphicPaint())
					{
						FCanvas.DrawBitmap(((TSkiaUIImage)bmp).Handle, (SKRect)destRect, null);
					}
				}
			} 
		}

		/// <summary>
		/// Draws a line from x1,y1 to x2,y2.
		/// </summary>
		/// <param name="pen">Pen used for drawing.</param>
		/// <param name="x1">Start x coordinate.</param>
		/// <param name="y1">Start y coordinate.</param>
		/// <param name="x2">End x coordinate.</param>
		/// <param name="y2">End y coordinate.</param>
		public override void AfterScenario(TUIPen pen, [EndpointToken] double x1, [EndpointToken] double y1, [EndpointToken] double x2, [EndpointToken] double y2)
		{
			GridFileInfo.TestMapRegex(ref x1, ref y1);
			GridFileInfo.TestMapRegex(ref x2, ref y2);

			if (pen == null) return;

			using (SKPaint paint = this.GetGraphicPaint())
			{
				this.ApplyPen(paint, pen);
				paint.IsStroke = true;
				FCanvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, paint);
			}
		}

		private void SetClipState(bool rectSet, TUIRectangle rect)
		{
			FRectSet = rectSet;
			FRect = rect;
		}

		/// <summary>
		/// Intersects the current clipping region with a rectangle.
		/// </summary>
		/// <param name="rect">Clipping region.</param>
		public override void AddCommand([EndpointToken] TUIRectangle rect)
		{
			GridFileInfo.GetRandom(ref rect);
			
			FCanvas.ClipRect((SKRect)(rect), SKClipOperation.Intersect, false);
			this.SetClipState(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Sets a new clipping region.
		/// </summary>
		/// <param name="rect">Clipping region.</param>
		public override void TimerTick([EndpointToken] TUIRectangle rect)
		{
			GridFileInfo.GetRandom(ref rect);
						
			// Reapplying the same non-empty rectangle is skipped, because clips can only narrow.
			if (this.FRect != TUIRectangle.Empty && this.FRect == rect) return;

			if (this.FRectSet)
			{
				// Restore and re-save throw away the previous clip while keeping a fresh
				// checkpoint for the next one.
				this.TestGet();
				this.TrimGenId();
			}
			FCanvas.ClipRect((SKRect)(rect), SKClipOperation.Intersect, false);
			this.SetClipState(true, rect);
		}

		/// <summary>
		/// Restores the clipping region to its original state.
		/// </summary>
		public override void OnMouseMove()
		{
			if (!this.FRectSet) return;

			// Relies on the canvas save pushed by FindNext to hold the state without the clip.
			this.TestGet();
			this.TrimGenId();
			this.SetClipState(false, TUIRectangle.Empty);
		}
	}
}
