/*
 * Draws spreadsheet output onto a SkiaSharp canvas: text with fills, outlines and underline or
 * strikeout lines, rectangles, polylines, closed polygons, Bézier paths, single lines and images.
 * Most methods first pass their coordinates through CaretLayer helpers and stop when those return
 * true. Most draws then build an SKPaint, either from CreatePaint or from the font, and dispose it
 * right after. Transforms change the canvas matrix directly. DeleteFile and DisposeScript bracket
 * a container with two canvas save levels. Clips apply to the inner level, and TestCtor and
 * RunTask remove a clip by restoring and re-saving that level, tracked in fHasClip and
 * fContainerClip.
 */
using System;
using System.IO;
using FlexCel.Core;
using SkiaSharp;

#pragma warning disable 1591 // disable warning on XML doc.
// ReSharper disable CheckNamespace
// ReSharper disable RedundantUsingDirective
namespace FlexCel.Draw
{
	/// <devdoc>
	/// This is an internal class. Do not use.
	/// </devdoc>
	internal class FormatterBase: DockerOutline
	{
		/// <summary>
		/// Target of every draw, clip and transform. RenderFont sets it to null, so drawing must
		/// happen before that call.
		/// </summary>
		private SKCanvas fCurrentCanvas;

		/// <summary>
		/// Nesting depth of DeleteFile and DisposeScript pairs. Only the step from 0 to 1 saves
		/// canvas state, and only the step from 1 back to 0 restores it.
		/// </summary>
		private int fContainerLevel = 0;

		/// <summary>
		/// Passed on to paint creation; OwinResponse.GetMagnitude turns on antialiasing only when
		/// this is true.
		/// </summary>
		private readonly bool fForPrinting;

        /// <summary>
        /// Decides whether RenderFont disposes the canvas or leaves it to the caller.
        /// </summary>
        private readonly bool fOwnsCanvas;

		/// <summary>
		/// True while a clip sits on the inner save level, which tells TestCtor and RunTask that a
		/// Restore/Save pair is needed to remove it.
		/// </summary>
		private bool fHasClip = false; 

		/// <summary>
		/// Rectangle last applied by TestCtor, so a repeat call with the same rectangle can be
		/// skipped. Other clips set it to Empty, which turns that shortcut off.
		/// </summary>
		private TUIRectangle fContainerClip = TUIRectangle.Empty;

		internal FormatterBase(SKCanvas canvas, bool forPrinting, bool ownsCanvas)
		{
			this.fCurrentCanvas = canvas;
			this.fOwnsCanvas = ownsCanvas;
			this.fHasClip = false;
			this.fForPrinting = forPrinting;
			this.fContainerClip = TUIRectangle.Empty;
		}

		private SKPaint CreatePaint()
		{
			// The caller owns the returned paint; every caller here wraps it in using.
			return OwinResponse.GetMagnitude(fForPrinting);
		}

		/// <summary>
		/// Releases the canvas. It is disposed only when this formatter owns it, and a second call
		/// does nothing because the field is already null.
		/// </summary>
		public void RenderFont()
		{
			if (fCurrentCanvas != null)
			{
				if (fOwnsCanvas) fCurrentCanvas.Dispose();
				fCurrentCanvas = null;
			}
		}

		/// <summary>
		/// Inner calls only count. The outermost call saves twice: the outer level keeps the state
		/// from before the container, and the inner level is what TestCtor and RunTask restore and
		/// re-save to drop a clip.
		/// </summary>
		public override void DeleteFile()
		{
			fContainerLevel++;
			if (fContainerLevel > 1) return;
			GetParents();
			GetParents();
			base.DeleteFile();
		}

		/// <summary>
		/// Mirrors DeleteFile. Nested exits only decrement the counter. The outermost exit restores
		/// both saved levels, which discards every clip and transform set inside, then clears the
		/// clip record. The null check skips restoring after RenderFont.
		/// </summary>
		public override void DisposeScript()
		{
            fContainerLevel--;
            if (fContainerLevel != 0) return;
			if(fCurrentCanvas != null)
			{
				BuildEvent();
				BuildEvent();
				SetClipState(false, TUIRectangle.Empty);
			}

			base.DisposeScript();
		}

		/// <summary>
		/// Current TestCtor clip, or Empty when the last clip came from elsewhere or was removed.
		/// </summary>
		public override TUIRectangle ValuePlusTwo { get { return fContainerClip; } }

		/// <summary>
		/// Rotates about the point (a, d): it translates there, rotates by the negated angle and
		/// translates back.
		/// </summary>
		public override void OnStateChanged(double a, double d, double angle)
		{
			if (CaretLayer.CancelStart(a, d)) return;
			fCurrentCanvas.Translate((float)a, (float)d);
			fCurrentCanvas.RotateDegrees((float)(-angle));
			fCurrentCanvas.Translate((float)(-a), (float)(-d));
		}

		/// <summary>
		/// Applies the canvas's total affine matrix to the point; perspective terms are ignored.
		/// Example: with ScaleX 2, ScaleY 1, TransX 10 and no skew or TransY, (3, 4) maps to (16,
		/// 4).
		/// </summary>
		public override TPointF ResolveAsType([EventSpec] TPointF pFrom)
		{
			CaretLayer.OptionalQuery(ref pFrom);
			SKMatrix m = fCurrentCanvas.TotalMatrix;

			return new TPointF(m.ScaleX * pFrom.X + m.SkewX * pFrom.Y + m.TransX, m.SkewY * pFrom.X + m.ScaleY * pFrom.Y + m.TransY);
		}

		/// <summary>
		/// Six values in affine a, b, c, d, e, f order, where x' = a·x + c·y + e and y' = b·x + d·y
		/// + f.
		/// </summary>
		public override double[] GetStatus()
		{
			SKMatrix m = fCurrentCanvas.TotalMatrix;
			return new double[]{m.ScaleX, m.SkewY, m.SkewX, m.ScaleY, m.TransX, m.TransY};
		}

		/// <summary>
		/// Scales about the origin, unlike Capitalize, which scales about a given point.
		/// </summary>
		public override void HasClaims(double a, double d)
		{
			fCurrentCanvas.Scale((float)a, (float)d);
		}

		/// <summary>
		/// Scales about (leftMatrix, topMatrix). Example: scaling by 2 about x = 10 maps x = 15 to
		/// 10 + 2·5 = 20.
		/// </summary>
		public override void Capitalize(double leftMatrix, double topMatrix, double scaleWidth, double scaleHeight)
		{
            fCurrentCanvas.Translate((float)leftMatrix, (float)topMatrix);
			fCurrentCanvas.Scale((float)scaleWidth, (float)scaleHeight);
            fCurrentCanvas.Translate((float)(-leftMatrix), (float)(-topMatrix));
		}

		public override void GetParents()
		{
			fCurrentCanvas.Save();
		}

		/// <summary>
		/// Must pair with an earlier GetParents.
		/// </summary>
		public override void BuildEvent()
		{
			fCurrentCanvas.Restore();
		}

		/// <summary>
		/// Copies the pen's colour, width, dash pattern, cap, join and miter limit onto an existing
		/// paint. Caps or joins with no matching case keep the paint's current value, and a
		/// negative MiterLimit leaves the miter unchanged.
		/// </summary>
		private static void SetupPen(SKPaint result, TUIPen pen)
		{
			result.Color = (SKColor)pen.Color;
			result.StrokeWidth = (float)pen.Width;

			if (pen.DashStyle != TUIDashStyle.Solid) 
			{
				using (SKPathEffect fe = SKPathEffect.CreateDash(TypeDefTable.FromString(pen.DashStyle, pen.Width, pen.LineCap, true), 0f))
				{
					result.PathEffect = fe;
				}
			}

			switch(pen.LineCap)
			{
				case TLineCap.Round: result.StrokeCap = SKStrokeCap.Round; break;
				case TLineCap.Square: result.StrokeCap = SKStrokeCap.Square; break;
				case TLineCap.Flat: result.StrokeCap = SKStrokeCap.Butt; break;
			}

			switch(pen.LineJoin)
			{
				case TLineJoin.Round: result.StrokeJoin = SKStrokeJoin.Round; break;
				case TLineJoin.Bevel: result.StrokeJoin = SKStrokeJoin.Bevel; break;
				case TLineJoin.Miter: result.StrokeJoin = SKStrokeJoin.Miter; break;
			}
		
			if (pen.MiterLimit >= 0) result.StrokeMiter = (float)pen.MiterLimit;
		}
		
		/// <summary>
		/// Same as GetBinder without an outline pen, so the text is only filled.
		/// </summary>
		public override void HeaderExpose(UnassignSeat g, TUIFont font, TUITextDecoration decor, TUIBrush backColor, ref double x, double y, bool adornForWrappedText, double right, MethodSpec textStyle)
		{
			GetBinder(g, font, decor, null, backColor, ref x, y, adornForWrappedText, right, textStyle);
		}

		
		/// <summary>
		/// Draws one text run. It measures the run, optionally advances x past it, right-aligns it
		/// for right-to-left order, then fills it with backColor and/or strokes it with pen.
		/// Decorations are drawn exactly once: with the fill paint when there is no pen, otherwise
		/// with the stroke paint.
		/// </summary>
		public override void GetBinder(UnassignSeat g, TUIFont font, TUITextDecoration decor, TUIPen pen, TUIBrush backColor, ref double x, double y, bool adornForWrappedText, double right, MethodSpec textStyle)
		{
		    double x1 = x;
			// y arrives below the text, so the baseline sits one font descent above it.
			double y1 = y - font.FontDescent();

			double width = GetSlice(g, font, new TPointF(x, y1), textStyle).Width;

            if (adornForWrappedText)
			{
				// Advances the caller's x by the signed width, which is negative for right-to-left
				// text.
				x += AddTerminal(width, g.TransSt());
			}

            if (g.TransSt() == TFlxReadingOrder.RightToLeft)
			{
				// Puts the run's right edge at x + right. Example: x 10, right 100, width 30 gives
				// x1 = 80.
				x1 += right - width;
			}
			if (CaretLayer.CancelStart(x1, y1)) return;

			// Newlines become '\0' before drawing.
			string cs = g.PTable.Value.Replace('\n', '\x0');

			TSkiaUIFont realFont = (TSkiaUIFont)font;
			using (SKPaint paint = realFont.CreateKey(fForPrinting))
			{	
				if (backColor != null)
				{
					backColor.ToDefinition(paint);
					paint.IsStroke = false;
					fCurrentCanvas.DrawText(cs, (float)x1, (float)y1, paint);
					if (pen == null) DrawTextDecorations(decor, x1, y1, width, paint, realFont);
					// The fill shader is cleared so that a following pen draws in its own colour.
					paint.Shader = null;
				}

				if (pen != null)
				{
					SetupPen(paint, pen);
					paint.IsStroke = true;
					fCurrentCanvas.DrawText(cs, (float)x1, (float)y1, paint);
					DrawTextDecorations(decor, x1, y1, width, paint, realFont);
				}
			}
		}

		private void DrawTextDecorations(TUITextDecoration decor, double x, double y, double width, SKPaint paint, TSkiaUIFont realFont)
		{
			// Empty decorations mean no underline and no strikeout, so nothing is drawn.
			if (decor.IsEmpty) return;

			SKFontMetrics metrics;
			paint.GetFontMetrics(out metrics);
			float lineWidth = GetDecorationLineWidth(realFont, metrics.UnderlineThickness);

			paint.StrokeWidth = lineWidth;
			double underlineOffset = -metrics.Descent/2 + lineWidth/4;

			if (metrics.UnderlinePosition != null)
			{
				// A font-supplied underline position is used only when it is positive; it is
				// negated into this offset convention.
				if (metrics.UnderlinePosition.Value > 0)
				{
					underlineOffset = -metrics.UnderlinePosition.Value;
				}
			}


			switch (decor.Underline)
			{
				case  TUIUnderline.Single:
					DrawLine(x, y, width, paint, underlineOffset - lineWidth/2, 0);
					break;

				case TUIUnderline.Double:
					// The two lines are drawn one line width above and below this offset,
					// 2·lineWidth apart.
					DrawLine(x, y, width, paint, underlineOffset - lineWidth/4, lineWidth);
					break;
			}

			if (decor.Strikeout == TUIStrikeout.Single)
			{
				// Raises the line by half of ascent minus descent. Example: ascent -10 and descent
				// 3 add 3.5 over the underline's position.
				double strikeOffset = underlineOffset - lineWidth/2 + (-Math.Abs(metrics.Descent) + Math.Abs(metrics.Ascent))/2;
				DrawLine(x, y, width, paint, strikeOffset, 0);
			}
		}


		/// <summary>
		/// Draws a horizontal line width long at y - offset - doubleSep. When doubleSep is nonzero,
		/// a second line goes at y - offset + doubleSep.
		/// </summary>
		private void DrawLine(double x, double y, double width, SKPaint paint, double offset, double doubleSep)
		{
			fCurrentCanvas.DrawLine((float)x, (float)(y - offset - doubleSep),
				(float)(x + width), (float)(y - offset - doubleSep), paint);

			if (doubleSep != 0)
			{
				fCurrentCanvas.DrawLine((float)x, (float)(y - offset + doubleSep),
					(float)(x + width), (float)(y - offset + doubleSep), paint);
			}
		}

		private float GetDecorationLineWidth(TSkiaUIFont realFont, float? underlineThickness)
		{
            // Without a positive font thickness, the width falls back to SizeInPoints/14 + 0.1, so
            // a 14 pt font gives 1.1.
            if (underlineThickness != null && underlineThickness.Value > 0) return underlineThickness.Value;
			return (float)(realFont.SizeInPoints/14 + 0.1);
		}

		
		/// <summary>
		/// Width is the measured run. Height is -Ascent + Descent + Leading, since Skia's ascent is
		/// negative. Empty text gives 0 × 0.
		/// </summary>
		public override TUISize GetSlice(UnassignSeat g, TUIFont font, TPointF p, MethodSpec textStyle)
		{
			CaretLayer.OptionalQuery(ref p);
			if (string.IsNullOrEmpty(g.PTable.Value.Replace('\n', '\x0'))) return new TUISize(0,0);
			TSkiaUIFont realFont = (TSkiaUIFont)font;
			using (SKPaint paint = realFont.CreateKey(fForPrinting))
			{
				double width = paint.MeasureText(g.PTable.Value);
				SKFontMetrics metrics = paint.FontMetrics;

				return new TUISize(width, -metrics.Ascent + metrics.Descent + metrics.Leading);
			}
		}

		
		public override TUISize CheckColor(UnassignSeat g, TUIFont font, MethodSpec textStyle)
		{
			// With no text to render, it measures the fixed UnassignSeat.CbFrame and zeroes the
			// width, keeping only the line height.
			if (g == null || g.IsRendering == 0)
			{
				TUISize sc = GetNode(UnassignSeat.CbFrame, font, textStyle);
				sc.Width = 0;
				return sc;
			}

			return GetNode(g, font, textStyle);
		}
		
		public override TUISize GetNode(UnassignSeat g, TUIFont font, MethodSpec textStyle)
		{
			return GetSlice(g, font, new TPointF(0,0), textStyle);
		}
		
		/// <summary>
		/// Signed advance: negative for right-to-left reading order so that x moves leftward.
		/// </summary>
		public override double AddTerminal(double width, TFlxReadingOrder ro)
		{
			if (ro == TFlxReadingOrder.RightToLeft) return -width;
			return width; 
		}

		public override bool Localization { get {return false;} }

		public override double HandleChanged(TUIFont font)
		{
			return font.FontDescent();
		}

		public override double RunEmbedded(TUIFont font)
		{
			return font.FontLinespacing();
		}

		public override void IsBaseOf(TUIPen pen, TPointF[] result)
		{
			// At least two points are needed for a segment.
			if (pen == null || result == null || result.Length <= 1) return;

			using (SKPaint paint = CreatePaint())
			{
				SetupPen(paint, pen);
				paint.IsStroke = true;
				// Polygon mode joins consecutive points without closing the shape.
				fCurrentCanvas.DrawPoints(SKPointMode.Polygon, LocalVarSig.TestDecode(result), paint);
			}
		}

		/// <summary>
		/// Turns a rectangle with a negative width or height into a positive one by moving its
		/// origin. Example: a = 10 and c = -4 become a = 6 and c = 4.
		/// </summary>
		internal static void GetCastType(ref double a, ref double b, ref double c, ref double width)
		{
			if (c < 0)
			{
				c = -c;
				a -=  c;
			}

			if (width < 0)
			{
				width = -width;
				b -= width;
			}
		}

		public override void MakeJoinText(TUIBrush backColor, [EventSpec] TUIRectangle r)
		{
			r.MakePositive();
            if (CaretLayer.Described(ref r)) return;

			if (backColor != null)
			{
				using (SKPaint paint = CreatePaint())
				{
					backColor.ToDefinition(paint);
					paint.IsStroke = false;
					fCurrentCanvas.DrawRect((SKRect)r, paint);
				}
			}
		}

		/// <summary>
		/// With no clipping style it only fills. Include intersects the current clip with r, and
		/// Exclude subtracts r from it. The clip record is set to Empty so that TestCtor cannot
		/// skip its next clip.
		/// </summary>
		public override void MakeSafe(TUIBrush backColor, [EventSpec] TUIRectangle r, TClippingStyle clippingStyle)
		{
			if (clippingStyle == TClippingStyle.None)
			{
				MakeJoinText(backColor,  r);
				return;
			}

			r.MakePositive();
			if (CaretLayer.Described(ref r)) return;

			if (backColor == null) return;

			switch (clippingStyle)
			{
				case TClippingStyle.Include:
					fCurrentCanvas.ClipRect((SKRect)r, SKClipOperation.Intersect);
					SetClipState(true, TUIRectangle.Empty);
					return;
				case TClippingStyle.Exclude:
					fCurrentCanvas.ClipRect((SKRect)r, SKClipOperation.Difference);
					SetClipState(true, TUIRectangle.Empty);
					return;
			}
		}

		public override void GetSearchUrl(TUIBrush backColor, [EventSpec] double x, [EventSpec] double y, [EventSpec] double x1, [EventSpec] double y1)
		{
			// After this call x1 and y1 hold a non-negative width and height, not corner
			// coordinates.
			GetCastType(ref x, ref y, ref x1, ref y1);
			if (CaretLayer.ReceiveMessage(ref x, ref y, ref x1, ref y1))
				return;
			
			if (backColor == null) return;
			MakeJoinText(backColor, new TUIRectangle(x, y, x1, y1));
		}

		public override void OnDrop(TUIPen pen, [EventSpec] double x, [EventSpec] double y, [EventSpec] double x1, [EventSpec] double y1)
		{
			GetCastType(ref x, ref y, ref x1, ref y1);
			if (CaretLayer.ReceiveMessage(ref x, ref y, ref x1, ref y1))
				return;

			if (pen == null) return;

			using (SKPaint paint = CreatePaint())
			{
				SetupPen(paint, pen);
				paint.IsStroke = true;
				// SKRect.Create takes x, y, width and height, which matches the values produced by
				// GetCastType.
				fCurrentCanvas.DrawRect(SKRect.Create((float)x, (float)y, (float)x1, (float)y1), paint);
			}
		}

		public override void ObjectEquals(TUIPen                      stroke,
										TUIBrush                    fill,
										[EventSpec] double x,
										[EventSpec] double y,
										[EventSpec] double x1,
										[EventSpec] double y1)
		{
			GetCastType(ref x, ref y, ref x1, ref y1);
			if (CaretLayer.ReceiveMessage(ref x, ref y, ref x1, ref y1))
				return;

			// The fill is drawn before the stroke so that the outline stays on top.
			if (fill != null)
			{
				GetSearchUrl(fill, x, y, x1, y1);
			}
			if (stroke != null)
			{
				OnDrop(stroke, x, y, x1, y1);
			}
		}

		/// <summary>
		/// Builds one SKPath from several point arrays, each a start point followed by groups of
		/// three cubic Bézier points. It then clips with the path or fills and strokes it.
		/// </summary>
		public override void TestElement(TUIPen pen, TUIBrush backColor, TPointF[][] p, bool[] leaveOpen, TClippingStyle clippingStyle)
		{
			if (backColor == null && pen == null) return;
			if (p == null || p.Length == 0) return;

			using (SKPath path = new SKPath())
			{
				for (int i = 0; i < p.Length; i++)
				{
					TPointF[] bezier = SharpenData.PageCancelled(ref p[i]);

					if (bezier != null)
					{
						path.MoveTo((float)bezier[0].X, (float)bezier[0].Y);

						// Any trailing points that don't make a full group of three are ignored.
						// Example: 7 points give a start and two curves, and 8 points give the
						// same.
						for (int j = 1; j + 2 < bezier.Length; j += 3)
						{
							path.CubicTo((float)bezier[j].X, (float)bezier[j].Y,
								(float)bezier[j + 1].X, (float)bezier[j + 1].Y,
								(float)bezier[j + 2].X, (float)bezier[j + 2].Y);
						}

						if (leaveOpen[i]) path.Close();
					}
				}

				// A clipping style only clips; the method returns without painting.
				switch (clippingStyle)
				{
					case TClippingStyle.Include:
						fCurrentCanvas.ClipPath(path, SKClipOperation.Intersect);
						SetClipState(true, TUIRectangle.Empty);
						return;
					case TClippingStyle.Exclude:
						fCurrentCanvas.ClipPath(path, SKClipOperation.Difference);
						SetClipState(true, TUIRectangle.Empty);
						return;
				}
 
				if (backColor != null)
				{
					using (SKPaint paint = CreatePaint())
					{
						backColor.ToDefinition(paint);
						paint.IsStroke = false;
						fCurrentCanvas.DrawPath(path, paint);
					}
				}

				if (pen != null)
				{
					using (SKPaint paint = CreatePaint())
					{
						SetupPen(paint, pen);
						paint.IsStroke = true;
						fCurrentCanvas.DrawPath(path, paint);
					}
				}
			}
		}

		/// <summary>
		/// Same as TestElement, but with one array of straight segments that is always closed into
		/// a polygon.
		/// </summary>
		public override void GetCommit(TUIPen pen, TUIBrush backColor, TPointF[] p, TClippingStyle clippingStyle)
		{
			if (p == null || p.Length == 0) return;
			if (backColor == null && pen == null) return;

			using (SKPath path = new SKPath())
			{
				// Null and empty arrays are rejected above.
				path.MoveTo((float)p[0].X, (float)p[0].Y);

				for (int i = 1; i < p.Length; i++)
				{
					path.LineTo((float)p[i].X, (float)p[i].Y);
				}
				path.Close();

				switch (clippingStyle)
				{
					case TClippingStyle.Include:
						fCurrentCanvas.ClipPath(path, SKClipOperation.Intersect);
						SetClipState(true, TUIRectangle.Empty);
						return;
					case TClippingStyle.Exclude:
						fCurrentCanvas.ClipPath(path, SKClipOperation.Difference);
						SetClipState(true, TUIRectangle.Empty);
						return;
				}
			 
				if (backColor != null)
				{
					using (SKPaint paint = CreatePaint())
					{
						backColor.ToDefinition(paint);
						paint.IsStroke = false;
						fCurrentCanvas.DrawPath(path, paint);
					}
				}

				if (pen != null)
				{
					using (SKPaint paint = CreatePaint())
					{
						SetupPen(paint, pen);
						paint.IsStroke = true;
						fCurrentCanvas.DrawPath(path, paint);
					}
				}
			}
		}

		/// <summary>
		/// Draws the src part of an image into dest. It draws the bitmap directly when no
		/// adjustment is needed and src covers the whole image; otherwise it draws a processed
		/// copy.
		/// </summary>
		public override void SetWithBuffer(TUIImage source,
										 [EventSpec] TUIRectangle dest,
										 [EventSpec] TUIRectangle src,
										 long transparentColor,
										 int brightness,
										 int contrast,
										 int gamma,
										 TUIColor colorTransform,
										 Stream byteStream)
		{
			if (CaretLayer.Described(ref src)) return;
			if (CaretLayer.Described(ref dest)) return;
			if (source.Height <= 0 || source.Width <= 0) return;

			// Convert.ToInt32 rounds to nearest, so a source width of 0.4 is skipped and 1.5
			// counts as 2.
			if (Convert.ToInt32(src.Width) <= 0 || Convert.ToInt32(src.Height) <= 0) return;

			bool useCT = brightness != 0 || contrast != 65536 || gamma != 0 || colorTransform != TUIColor.Empty;
			// A transparent colour key applies only to non-JPEG images; -1 means none.
			useCT |= (source.RawFormat != TXlsImgType.Jpeg && transparentColor != -1);

			if (!useCT && src.Top == 0 && src.Left == 0 && src.Width == source.Width && src.Height == source.Height)
			{
				using (SKPaint paint = CreatePaint())
				{
					fCurrentCanvas.DrawBitmap((source as TSkiaUIImage).Handle, (SKRect)dest, paint);
				}
			}
			else
			{
				// The adjusted image is disposed as soon as it has been drawn.
				using (TUIImage bHigh = source.SetDefinition(src, transparentColor, brightness, contrast, gamma, colorTransform, useCT))
				{
					using (SKPaint paint = CreatePaint())
					{
						fCurrentCanvas.DrawBitmap((bHigh as TSkiaUIImage).Handle, (SKRect)dest);
					}
				}
			}
		}

		public override void IsMaxima(TUIPen pen, [EventSpec] double x1, [EventSpec]  double y1, [EventSpec]  double x2, [EventSpec]  double y2)
		{
			// Both endpoints are adjusted in place before the null-pen check.
			CaretLayer.GetRegister(ref x1, ref y1);
			CaretLayer.GetRegister(ref x2, ref y2);
			
			if (pen == null) return;
			using (SKPaint paint = CreatePaint())
			{
				SetupPen(paint, pen);
				paint.IsStroke = true;
				fCurrentCanvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, paint);
			}
		}

		private void SetClipState(bool value, TUIRectangle rclip)
		{
			fHasClip = value;
			fContainerClip = rclip;
		}

		/// <summary>
		/// Intersects with the existing clip without a save level, so the clip accumulates until
		/// the inner level is restored.
		/// </summary>
		public override void ForeachLine([EventSpec] TUIRectangle clipRect)
		{
			CaretLayer.Described(ref clipRect);
			fCurrentCanvas.ClipRect((SKRect)clipRect, SKClipOperation.Intersect);
			SetClipState(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Replaces the previous TestCtor clip instead of narrowing it further. The same non-empty
		/// rectangle is skipped, and an existing clip is removed by restoring and re-saving the
		/// inner level first. That relies on the two saves made in DeleteFile.
		/// </summary>
		public override void TestCtor([EventSpec] TUIRectangle clipRect)
		{
			CaretLayer.Described(ref clipRect);
			if (fContainerClip != TUIRectangle.Empty &&  fContainerClip == clipRect)
				return;

			if (fHasClip)
			{
				BuildEvent();
				GetParents();
			}
            
			fCurrentCanvas.ClipRect((SKRect)clipRect, SKClipOperation.Intersect);
			SetClipState(true, clipRect);
		}


		/// <summary>
		/// Removes any clip on the inner level while keeping the container's outer saved state.
		/// </summary>
		public override void RunTask()
		{
			if (!fHasClip) return;

			BuildEvent();
			GetParents();

			SetClipState(false, TUIRectangle.Empty);
		}
	}
}
// ReSharper restore RedundantUsingDirective
// ReSharper restore CheckNamespace
