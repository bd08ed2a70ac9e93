/*
 * Implements the library's drawing interface on a SkiaSharp canvas, turning its pens, brushes,
 * fonts, rectangles and point arrays into Skia paints, paths and canvas calls. Small helpers
 * convert colors, points and DPI scaling, and a gradient-stop struct converts between Skia color
 * and position arrays and the library's color blends, optionally mirrored. The graphics class
 * holds the canvas, a nesting counter for CreateSFormat and DestroySFormat, and a record of
 * whether a clip is active. Clips are removed by restoring the most recent canvas save and saving
 * again. Each draw call builds its own short-lived paint and fills with the brush before stroking
 * with the pen.
 */
using FlexCel.Core;
using SkiaSharp;
using System;

namespace FlexCel.Draw
{
	static class MouseDown
	{
		public static SKColor GetHeight(TUIColor color) => new SKColor(color.R, color.G, color.B, color.A);
		public static void FromInt32(SKCanvas canvas, TUIRectangle rect, SKBitmap bitmap) => canvas.DrawBitmap(bitmap, (SKRect)rect, null);
		/// <summary>
		/// Saves the canvas, then scales from points (72 per inch) to device pixels; for example,
		/// 144 dpi gives a factor of 2. The caller must restore to undo the scale.
		/// </summary>
		public static void TestAndGtLt(SKCanvas canvas, double dpi)
		{
			canvas.Save();
			canvas.Scale((float)(dpi / 72), (float)(dpi / 72));
		}
		/// <summary>
		/// Copies the points into Skia's float point type, narrowing each double coordinate.
		/// </summary>
		public static SKPoint[] AddCondition(TPointF[] points)
		{
			SKPoint[] result = new SKPoint[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				result[i] = new SKPoint((float)points[i].X, (float)points[i].Y);
			}
			return result;
		}
	}

	/// <summary>
	/// Gradient stops held as parallel arrays: PropertyTest holds the colors and CurrentNode the
	/// matching positions, and both arrays have the same length.
	/// </summary>
	struct NodeLocation
	{
		public SKColor[] PropertyTest;
		public float[] CurrentNode;
		/// <summary>
		/// Sets up a two-stop gradient running from startColor at position 0 to endColor at
		/// position 1.
		/// </summary>
		public void TestRedInfo(TUIColor startColor, TUIColor endColor)
		{
			CurrentNode = new float[2];
			CurrentNode[0] = 0;
			CurrentNode[1] = 1;

			PropertyTest = new SKColor[2];
			PropertyTest[0] = (SKColor)startColor;
			PropertyTest[1] = (SKColor)endColor;
		}
		/// <summary>
		/// Builds a color blend from the arrays. With reverse, the stops are taken back to front
		/// and each position p becomes 1 - p, so positions [0, 0.3, 1] come out as [0, 0.7, 1] with
		/// the colors in opposite order, still ascending.
		/// </summary>
		public TUIColorBlend Freeze(bool reverse)
		{
			TUIColorBlend blend = new TUIColorBlend(CurrentNode.Length);
			for (int i = 0; i < blend.Count; i++)
			{
				int k = reverse ? blend.Count - 1 - i : i;

				blend[i] = new TUIGradientStop(GetPosition(CurrentNode[k], reverse), (TUIColor)PropertyTest[k]);
			}
			return blend;
		}

		/// <summary>
		/// Inverse of Freeze: fills both arrays from a blend using the same back-to-front order and
		/// 1 - p mirroring when reverse is set. Freeze with the same reverse flag then gives back
		/// the original stops.
		/// </summary>
		public void ParsePredicate(TUIColorBlend blend, bool reverse)
		{
			CurrentNode = new float[blend.Count];
			PropertyTest = new SKColor[blend.Count];

			for (int i = 0; i < blend.Count; i++)
			{
				int k = reverse ? blend.Count - 1 - i : i;
				PropertyTest[i] = (SKColor)blend[k].Color;
				CurrentNode[i] = GetPosition(blend[k].Position, reverse);
			}
		}

		static float GetPosition(double position, bool reverse)
		{
			if (reverse) return (float)(1 - position);
			return (float)position;
		}
	}

	/// <summary>
	/// A graphics object that uses an SKCanvas for drawing. 
	/// </summary>
	class OrderDtoString: TBaseGraphics
	{
		/// <summary>
		/// Target canvas; GetAuthAsync sets it to null.
		/// </summary>
		private SKCanvas Canvas;
		/// <summary>
		/// Nesting depth of CreateSFormat calls; only the outermost pair saves and restores canvas
		/// state.
		/// </summary>
		private int SFormatLevel;
		private readonly bool AntiAlias;
		/// <summary>
		/// When true, GetAuthAsync disposes the canvas; otherwise the caller keeps ownership of it.
		/// </summary>
		private readonly bool OwnsCanvas;
		/// <summary>
		/// True while a clip applied through this class is active, so ResetClip and SetClipReplace
		/// know a restore is needed to remove it.
		/// </summary>
		private bool HasClip;
		/// <summary>
		/// The rectangle last set by SetClipReplace, or Empty when there is no clip or the clip is
		/// not a single known rectangle (intersections, exclusions, paths).
		/// </summary>
		private TUIRectangle CurrentClip;


		#region Contructor
		internal OrderDtoString(SKCanvas canvas, bool antiAlias, bool ownsCanvas)
		{
			this.Canvas = canvas;
			this.OwnsCanvas = ownsCanvas;
			this.HasClip = false;
			this.AntiAlias = antiAlias;
			CurrentClip = TUIRectangle.Empty;
		}


		/// <summary>
		/// Each draw call creates and disposes its own paint, carrying only the antialias setting.
		/// </summary>
		private SKPaint CreatePaint()
		{
			return TextMessage.ScriptExecutor(AntiAlias);
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Disposes the canvas only if this object owns it, and drops the reference either way.
		/// DestroySFormat checks for null, so it can still run afterwards.
		/// </summary>
		public void GetAuthAsync()
		{
			if (Canvas != null && OwnsCanvas)
			{
				Canvas.Dispose();
			}

			Canvas = null;
		}

		/// <summary>
		/// Pushes two saves on the first entry only. ResetClip and SetClipReplace restore and
		/// re-save the top one to drop clips, which keeps the stack depth unchanged, so
		/// DestroySFormat's two restores return the canvas to its state before this call.
		/// </summary>
		public override void CreateSFormat()
		{
			SFormatLevel++;

			if (SFormatLevel > 1) return;

			SaveState();
			SaveState();

			base.CreateSFormat();
		}

		/// <summary>
		/// Only when the counter returns to zero are the two saves popped and the clip record
		/// cleared. With a null canvas, only the counter and the base call run.
		/// </summary>
		public override void DestroySFormat()
		{
			SFormatLevel--;
			if (SFormatLevel != 0) return;

			if (Canvas != null)
			{
				RestoreState();
				RestoreState();
				SetClipState(false, TUIRectangle.Empty);
			}

			base.DestroySFormat();
		}

		#endregion

		#region IGraphics Members

		/// <summary>
		/// Empty unless the current clip was set by SetClipReplace.
		/// </summary>
		public override TUIRectangle ClipBounds => CurrentClip;

		/// <summary>
		/// Rotates about (x, y) by moving the pivot to the origin, rotating, and moving it back.
		/// The angle is negated, so positive angles turn the opposite way to Skia's RotateDegrees.
		/// </summary>
		public override void Rotate(double x, double y, double angle)
		{
			if (PointOutside.CheckOnly(x, y)) return;

			Canvas.Translate((float)x, (float)y);
			Canvas.RotateDegrees((float)(-angle));
			Canvas.Translate((float)(-x), (float)(-y));
		}

		/// <summary>
		/// Maps a point through the canvas's total affine matrix by hand, leaving out perspective
		/// terms. With ScaleX = ScaleY = 2, TransX = 10 and TransY = 5, the point (3, 4) becomes
		/// (16, 13).
		/// </summary>
		public override TPointF Transform([byval] TPointF p)
		{
			PointOutside.Check(ref p);
			SKMatrix matrix = Canvas.TotalMatrix;

			double newX = matrix.ScaleX * p.X + matrix.SkewX * p.Y + matrix.TransX;
			double newY = matrix.SkewY * p.X + matrix.ScaleY * p.Y + matrix.TransY;

			return new TPointF(newX, newY);
		}

		/// <summary>
		/// Returns the affine part as [ScaleX, SkewY, SkewX, ScaleY, TransX, TransY]: SkewY (the y
		/// shear from x) comes before SkewX.
		/// </summary>
		public override double[] GetMatrix()
		{
			SKMatrix matrix = Canvas.TotalMatrix;
			return new double[] { matrix.ScaleX, matrix.SkewY, matrix.SkewX, matrix.ScaleY, matrix.TransX, matrix.TransY };
		}

		public override void Scale(double sx, double sy)
		{
			Canvas.Scale((float)sx, (float)sy);
		}

		/// <summary>
		/// Scales about the point (x, y) rather than the origin, using the same translate, apply,
		/// translate-back pattern as Rotate.
		/// </summary>
		public override void Scale(double x, double y, double sx, double sy)
		{
			Canvas.Translate((float)x, (float)y);
			Canvas.Scale((float)sx, (float)sy);
			Canvas.Translate((float)(-x), (float)(-y));
		}

		public override void SaveState()
		{

			Canvas.Save();
		}

		public override void RestoreState()
		{

			Canvas.Restore();
		}

		/// <summary>
		/// Copies a pen's color, width, dash pattern, cap, join and miter limit onto a paint. Dash
		/// lengths come from DashCalculator using the pen width and cap, with a phase of 0. Caps or
		/// joins outside the matched cases, and a negative miter limit, leave the paint's current
		/// setting.
		/// </summary>
		static void SetPen(SKPaint paint, TUIPen pen)
		{
			paint.Color = (SKColor)pen.Color;
			paint.StrokeWidth = (float)pen.Width;

			if (pen.DashStyle != TUIDashStyle.Solid)
			{
				using (SKPathEffect dash = SKPathEffect.CreateDash(DashCalculator.GetDashStyleFloat(pen.DashStyle, pen.Width, pen.LineCap, true), 0))
				{
					paint.PathEffect = dash;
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

			if (pen.MiterLimit >= 0) paint.StrokeMiter = (float)pen.MiterLimit;
		}
		/// <summary>
		/// Fill-only overload; passes a null pen so no outline is drawn.
		/// </summary>
		public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool advanceX, double width, TUIInfo info)
		{
			DrawString(text, font, decoration, null, brush, ref x, y, advanceX, width, info);
		}

		/// <summary>
		/// y is treated as the line bottom, and the font descent is subtracted to get the baseline
		/// Skia draws at. When advanceX is set, x moves by the measured width, leftward for
		/// right-to-left text. Right-to-left text is right-aligned within width: x 10, width 100
		/// and text width 30 draw from 80.
		/// </summary>
		public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool advanceX, double width, TUIInfo info)
		{
			double drawX = x;
			double drawY = y - font.FontDescent();

			double textWidth = MeasureString(text, font, new TPointF(x, drawY), info).Width;

			if (advanceX) x += IncX(textWidth, text.DefinedReadingOrder());
			if (text.DefinedReadingOrder() == TFlxReadingOrder.RightToLeft) drawX = drawX + width - textWidth;

			// x has already been advanced, so a rejected position still moves it.
			if (PointOutside.CheckOnly(drawX, drawY)) return;

			// Line feeds are removed before drawing, though the width above was measured with
			// them.
			string s = text.Text.Value.Replace("\n", "");

			TSkiaUIFont skiaFont = (TSkiaUIFont)font;

			using (SKPaint paint = CreatePaint())
			{
				using (SKFont skFont = skiaFont.UnexpectedEnd())
				{
					if (brush != null)
					{
						brush.SetPaint(paint);
						paint.IsStroke = false;
						Canvas.DrawText(s, (float)drawX, (float)drawY, SKTextAlign.Left, skFont, paint);

						// Decorations are drawn with the fill only when no outline follows;
						// otherwise they are drawn once, with the stroke paint.
						if (pen == null) DrawDecorations(decoration, drawX, drawY, textWidth, skFont, paint, skiaFont);

						// Clears the brush's shader so the pen stroke below uses only the pen
						// color.
						paint.Shader = null;
					}

					if (pen != null)
					{
						SetPen(paint, pen);
						paint.IsStroke = true;
						Canvas.DrawText(s, (float)drawX, (float)drawY, SKTextAlign.Left, skFont, paint);

						DrawDecorations(decoration, drawX, drawY, textWidth, skFont, paint, skiaFont);
					}
				}
			}
			return;
		}

		/// <summary>
		/// Thickness comes from the font's underline thickness. The default offset places the line
		/// below the baseline by half the descent minus a quarter of the thickness; a positive font
		/// underline position replaces it.
		/// </summary>
		private void DrawDecorations(TUITextDecoration decoration, double x, double y, double width, SKFont skFont, SKPaint paint, TSkiaUIFont skiaFont)
		{
			if (decoration.IsEmpty) return;

			SKFontMetrics metrics;
			skFont.GetFontMetrics(out metrics);

			float thickness = GetLineThickness(skiaFont, metrics.UnderlineThickness);

			paint.StrokeWidth = thickness;

			double offset = -metrics.Descent / 2d + thickness / 4f;

			if (metrics.UnderlinePosition != null)
			{
				if (metrics.UnderlinePosition.Value > 0) offset = -metrics.UnderlinePosition.Value;
			}

			// Offsets are subtracted from y, so negative values fall below the baseline. A double
			// underline draws two lines, one thickness above and one below its centre.
			switch (decoration.Underline)
			{
				case TUIUnderline.Single:
					DrawDecorationLine(x, y, width, paint, offset - thickness / 2, 0);
					break;

				case TUIUnderline.Double:
					DrawDecorationLine(x, y, width, paint, offset - thickness / 4, thickness);
					break;
			}

			if (decoration.Strikeout == TUIStrikeout.Single)
			{
				double strikeOffset = offset - thickness / 2 +  (-Math.Abs(metrics.Descent) + Math.Abs(metrics.Ascent)) / 2f;
				DrawDecorationLine(x, y, width, paint, strikeOffset, 0);
			}
		}

		private void DrawDecorationLine(double x, double y, double width, SKPaint paint, double offset, double gap)
		{
			Canvas.DrawLine((float)x, (float)(y - offset - gap), (float)(x + width), (float)(y - offset - gap), paint);
			if (gap != 0) Canvas.DrawLine((float)x, (float)(y - offset + gap), (float)(x + width), (float)(y - offset + gap), paint);
		}

		/// <summary>
		/// For example, a 14-point font without usable metrics gets 14 / 14 + 0.1 = 1.1.
		/// </summary>
		static float GetLineThickness(TSkiaUIFont font, float? thickness)
		{
			if (thickness != null && thickness.Value > 0) return thickness.Value;
			return (float)(font.SizeInPoints / 14d + 0.1);
		}

		/// <summary>
		/// Width is Skia's measured advance of the whole string. Height is ascent plus descent plus
		/// leading from the font metrics, whatever the text. Empty text measures as zero by zero.
		/// </summary>
		public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TPointF origin, TUIInfo info)
		{
			PointOutside.Check(ref origin);

			if (string.IsNullOrEmpty(text.Text.Value.Replace('\n', ' '))) return new TUISize(0, 0);
			using (CreatePaint())
			{
				using (SKFont skFont = ((TSkiaUIFont)font).UnexpectedEnd())
				{
					double textWidth = skFont.MeasureText(text.Text.Value);
					SKFontMetrics metrics = skFont.Metrics;
					return new TUISize(textWidth, -metrics.Ascent + metrics.Descent + metrics.Leading);
				}
			}
		}

		/// <summary>
		/// Null or empty text still reports a line height, taken from measuring
		/// TTextAndUnicodeInfo.Mg, with its width forced to zero.
		/// </summary>
		public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo text, TUIFont font, TUIInfo info)
		{
			if (text == null || text.Length == 0)
			{
				var result = MeasureString(TTextAndUnicodeInfo.Mg, font, info);
				result.Width = 0;
				return result;
			}
			return MeasureString(text, font, info);
		}

		public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TUIInfo info)
		{
			return MeasureString(text, font, new TPointF(0, 0), info);
		}

		/// <summary>
		/// Signed advance: text running right-to-left moves the pen position left.
		/// </summary>
		public override double IncX(double x, TFlxReadingOrder readingOrder)
		{
			if (readingOrder == TFlxReadingOrder.RightToLeft) return -x;
			return x;
		}

		public override bool CanRenderRichText => false;

		public override double FontDescent(TUIFont font)
		{
			return font.FontDescent();
		}

		public override double FontLinespacing(TUIFont font)
		{
			return font.FontLinespacing();
		}

		/// <summary>
		/// Strokes an open polyline through the points; Polygon mode joins consecutive points
		/// without closing the shape. Fewer than two points draw nothing.
		/// </summary>
		public override void DrawLinesWithoutArrows(TUIPen pen, TPointF[] points)
		{
			if (pen == null || points == null || points.Length <= 1) return;

			using (SKPaint paint = CreatePaint())
			{
				SetPen(paint, pen);
				paint.IsStroke = true;
				Canvas.DrawPoints(SKPointMode.Polygon, MouseDown.AddCondition(points), paint);
			}
		}

		/// <summary>
		/// Normalizes negative extents by moving the origin: x 10 with width -4 becomes x 6 with
		/// width 4.
		/// </summary>
		internal static void ReadCustomMod(ref double x, ref double y, ref double width, ref double height)
		{
			if (width < 0)
			{
				width = -width;
				x -= width;
			}

			if (height < 0)
			{
				height = -height;
				y -= height;
			}
		}

		public override void FillRectangle(TUIBrush brush, [byval] TUIRectangle rect)
		{
			rect.MakePositive();
			if (PointOutside.Check(ref rect)) return;

			if (brush != null)
			{
				using (SKPaint paint = CreatePaint())
				{
					brush.SetPaint(paint);
					paint.IsStroke = false;
					Canvas.DrawRect((SKRect)rect, paint);
				}
			}
		}

		/// <summary>
		/// With Include or Exclude, this only intersects or subtracts rect from the clip and draws
		/// nothing. The clip record gets no rectangle because the result may not be one. A null
		/// brush returns before any clipping.
		/// </summary>
		public override void FillRectangle(TUIBrush brush, [byval] TUIRectangle rect, TClippingStyle clippingStyle)
		{
			if (clippingStyle == TClippingStyle.None)
			{
				FillRectangle(brush, rect);
				return;
			}

			rect.MakePositive();
			if (PointOutside.Check(ref rect)) return;
			if (brush == null) return;

			switch (clippingStyle)
			{
				case TClippingStyle.Include:
					Canvas.ClipRect((SKRect)rect, SKClipOperation.Intersect);
					SetClipState(true, TUIRectangle.Empty);

					break;

				case TClippingStyle.Exclude:
					Canvas.ClipRect((SKRect)rect, SKClipOperation.Difference);
					SetClipState(true, TUIRectangle.Empty);

					break;
			}
		}

		/// <summary>
		/// Normalizes negative extents before the coordinate check, then fills through the
		/// rectangle overload.
		/// </summary>
		public override void FillRectangle(TUIBrush brush, [byval] double x, [byval] double y, [byval] double width, [byval] double height)
		{
			ReadCustomMod(ref x, ref y, ref width, ref height);

			if (PointOutside.Check(ref x, ref y, ref width, ref height)) return;
			if (brush == null) return;

			FillRectangle(brush, new TUIRectangle(x, y, width, height));
		}

		public override void DrawRectangle(TUIPen pen, [byval] double x, [byval] double y, [byval] double width, [byval] double height)
		{
			ReadCustomMod(ref x, ref y, ref width, ref height);

			if (PointOutside.Check(ref x, ref y, ref width, ref height)) return;
			if (pen == null) return;

			using (SKPaint paint = CreatePaint())
			{
				SetPen(paint, pen);
				paint.IsStroke = true;
				Canvas.DrawRect(SKRect.Create((float)x, (float)y, (float)width, (float)height), paint);
			}
		}

		/// <summary>
		/// The fill is drawn before the outline so the stroke stays on top.
		/// </summary>
		public override void DrawAndFillRectangle(TUIPen pen, TUIBrush brush, [byval] double x, [byval] double y, [byval] double width, [byval] double height)
		{
			ReadCustomMod(ref x, ref y, ref width, ref height);

			if (PointOutside.Check(ref x, ref y, ref width, ref height)) return;

			if (brush != null) FillRectangle(brush, x, y, width, height);
			if (pen != null) DrawRectangle(pen, x, y, width, height);
		}

		/// <summary>
		/// BezierUtil.CalcPoints expands each path into a start point followed by groups of three
		/// (two control points and an end point). Points that do not complete a group are ignored,
		/// and closed needs an entry for each path. All paths form one Skia path, which is either
		/// used as a clip with nothing drawn, or filled and then stroked.
		/// </summary>
		public override void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] paths, bool[] closed, TClippingStyle clippingStyle)
		{
			if (brush == null && pen == null) return;
			if (paths == null || paths.Length == 0) return;

			using (SKPath path = new SKPath())
			{
				for (int i = 0; i < paths.Length; i++)
				{
					TPointF[] points = BezierUtil.CalcPoints(ref paths[i]);

					if (points != null)
					{
						path.MoveTo((float)points[0].X, (float)points[0].Y);
						for (int k = 1; k + 2 < points.Length; k += 3)
						{
							path.CubicTo((float)points[k].X, (float)points[k].Y, (float)points[k + 1].X, (float)points[k + 1].Y, (float)points[k + 2].X, (float)points[k + 2].Y);
						}
						if (closed[i]) path.Close();
					}
				}

				switch (clippingStyle)
				{
					case TClippingStyle.Include:
						Canvas.ClipPath(path, SKClipOperation.Intersect);
						SetClipState(true, TUIRectangle.Empty);

						return;

					case TClippingStyle.Exclude:
						Canvas.ClipPath(path, SKClipOperation.Difference);
						SetClipState(true, TUIRectangle.Empty);

						return;
				}

				if (brush != null)
				{
					using (SKPaint paint = CreatePaint())
					{
						brush.SetPaint(paint);
						paint.IsStroke = false;
						Canvas.DrawPath(path, paint);
					}
				}

				if (pen != null)
				{
					using (SKPaint paint = CreatePaint())
					{
						SetPen(paint, pen);
						paint.IsStroke = true;
						Canvas.DrawPath(path, paint);
					}
				}
			}
		}

		/// <summary>
		/// Builds a closed path of straight edges through the points, then either clips with it and
		/// returns, or fills and strokes it.
		/// </summary>
		public override void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
		{
			if (points == null || points.Length == 0) return;
			if (brush == null && pen == null) return;

			using (SKPath path = new SKPath())
			{
				path.MoveTo((float)points[0].X, (float)points[0].Y);
				for (int i = 1; i < points.Length; i++)
				{
					path.LineTo((float)points[i].X, (float)points[i].Y);
				}
				path.Close();


				switch (clippingStyle)
				{
					case TClippingStyle.Include:
						Canvas.ClipPath(path, SKClipOperation.Intersect);
						SetClipState(true, TUIRectangle.Empty);

						return;

					case TClippingStyle.Exclude:
						Canvas.ClipPath(path, SKClipOperation.Difference);
						SetClipState(true, TUIRectangle.Empty);

						return;
				}

				if (brush != null)
				{
					using (SKPaint paint = CreatePaint())
					{
						brush.SetPaint(paint);
						paint.IsStroke = false;
						Canvas.DrawPath(path, paint);
					}
				}

				if (pen != null)
				{
					using (SKPaint paint = CreatePaint())
					{
						SetPen(paint, pen);
						paint.IsStroke = true;
						Canvas.DrawPath(path, paint);
					}
				}
			}
		}

		/// <summary>
		/// Returns early for rejected rectangles, an empty image, or a source width or height that
		/// rounds to zero or less. Processing is needed for any brightness, contrast other than
		/// 65536, gamma, shadow, or a transparent color on a non-JPEG image. Otherwise, if the
		/// source covers the whole image, the bitmap is drawn directly.
		/// </summary>
		public override void DrawImage(TUIImage image, [byval] TUIRectangle destRect, [byval] TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor shadowColor, System.IO.Stream imageData, System.IO.Stream imageStream)
		{
			if (PointOutside.Check(ref srcRect)) return;
			if (PointOutside.Check(ref destRect)) return;
			if (image.Height <= 0 || image.Width <= 0) return;
			if (Convert.ToInt32(srcRect.Width) <= 0 || Convert.ToInt32(srcRect.Height) <= 0) return;

			bool needsAttributes = brightness != 0 || contrast != 65536 || gamma != 0 || shadowColor != TUIColor.Empty;
			needsAttributes |= image.RawFormat != TXlsImgType.Jpeg && transparentColor != -1;

			if (!needsAttributes)
			{
				if (srcRect.Top == 0 && srcRect.Left == 0 && srcRect.Width == image.Width && srcRect.Height == image.Height)
				{
					using (SKPaint paint = CreatePaint())
					{
						Canvas.DrawBitmap((image as TSkiaUIImage).Handle, (SKRect)destRect, paint);
					}

					return;
				}
			}

			// In every other case, a cropped and adjusted copy is drawn and then disposed.
			using (TUIImage processedImage = image.GetImageWithAtts(srcRect, transparentColor, brightness, contrast, gamma, shadowColor, needsAttributes))
			{
				using (CreatePaint())
				{
					Canvas.DrawBitmap((processedImage as TSkiaUIImage).Handle, (SKRect)destRect, null);
				}
			}
		}

		public override void DrawLineWithoutArrows(TUIPen pen, [byval] double x1, [byval] double y1, [byval] double x2, [byval] double y2)
		{
			PointOutside.Check(ref x1, ref y1);
			PointOutside.Check(ref x2, ref y2);

			if (pen == null) return;

			using (SKPaint paint = CreatePaint())
			{
				SetPen(paint, pen);
				paint.IsStroke = true;
				Canvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, paint);
			}
		}

		private void SetClipState(bool hasClip, TUIRectangle clip)
		{
			this.HasClip = hasClip;
			this.CurrentClip = clip;
		}
		/// <summary>
		/// Narrows the existing clip; the record keeps no rectangle because the result is an
		/// intersection.
		/// </summary>
		public override void SetClipIntersect([byval] TUIRectangle rect)
		{
			PointOutside.Check(ref rect);

			Canvas.ClipRect((SKRect)rect, SKClipOperation.Intersect);
			SetClipState(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Returns at once if this rectangle is already the recorded clip. Otherwise it restores
		/// and re-saves the top canvas state to drop any previous clip first; Skia's restore also
		/// undoes transforms applied since that save.
		/// </summary>
		public override void SetClipReplace([byval] TUIRectangle rect)
		{
			PointOutside.Check(ref rect);
			if (CurrentClip != TUIRectangle.Empty && CurrentClip == rect) return;

			if (HasClip)
			{
				RestoreState();
				SaveState();
			}

			Canvas.ClipRect((SKRect)rect, SKClipOperation.Intersect);
			SetClipState(true, rect);
		}

		/// <summary>
		/// Drops an active clip the same way, which also undoes transforms applied since the last
		/// save.
		/// </summary>
		public override void ResetClip()
		{
			if (HasClip)
			{
				RestoreState();
				SaveState();

				SetClipState(false, TUIRectangle.Empty);
			}
		}

		#endregion
	}
}
