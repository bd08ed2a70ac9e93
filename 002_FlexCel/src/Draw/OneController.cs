/*
 * Draws spreadsheet output onto a SkiaSharp canvas: text with underline and strikeout, lines,
 * rectangles, polygons, Bezier paths and images, plus rotation, scaling and clipping. Each drawing
 * call builds a short-lived SKPaint, either from getNewPaint or from the font, fills it through
 * brush.SetPaint or SetPen, draws, and disposes it. Clipping is undone through the canvas save
 * stack rather than by un-clipping. CreateSFormat pushes two save levels, and ResetClip and
 * SetClipReplace restore and re-save the inner level to drop earlier clips. CreateSFormat and
 * DestroySFormat must be called in pairs; nested pairs are counted, and only the outermost pair
 * touches the canvas.
 */
using System;
using System.IO;
using System.Linq;
using FlexCel.Core;
using SkiaSharp;


namespace FlexCel.Draw
{
	internal class OneController : TBaseGraphics
	{

        /// <summary>
        /// Dispose sets this to null, and DestroySFormat checks for null before restoring.
        /// </summary>
        private SKCanvas FCanvas;	
		/// <summary>
		/// Nesting depth of CreateSFormat calls. Only the 0→1 and 1→0 transitions save or restore
		/// the canvas.
		/// </summary>
		private int FLayoutGraphCount;
		private readonly bool FMakeSmooth;
		/// <summary>
		/// When false, the caller keeps ownership of the canvas and Dispose only drops the
		/// reference.
		/// </summary>
		private readonly bool FControlCanvasOwned;
		private bool FHasClipRect = false;
		/// <summary>
		/// Holds a rectangle only when it was set by SetClipReplace. Intersect and path clips store
		/// Empty here, so ClipBounds reports Empty for them.
		/// </summary>
		private TUIRectangle FClipRect = TUIRectangle.Empty;


		internal OneController(SKCanvas surface, bool antiAlias, bool ControlCanvasOwned)
        {
			FCanvas = surface;
			FControlCanvasOwned = ControlCanvasOwned;
			FHasClipRect = false;
			FMakeSmooth = antiAlias;
			FClipRect = TUIRectangle.Empty;
		}

		private SKPaint getNewPaint()
		{
			return  Constraint.LevelTest(FMakeSmooth);
		}

		/// <summary>
		/// Calling this twice has no further effect because the canvas reference is cleared the
		/// first time.
		/// </summary>
		public void Dispose()
		{
			if (FCanvas != null)
			{
				if (FControlCanvasOwned)
					FCanvas.Dispose();
				
				FCanvas = null;
			}
		}

		/// <summary>
		/// The outer save returns the canvas to its state before layout. The inner save is the
		/// level that ResetClip and SetClipReplace pop and push again. For example, a second nested
		/// call moves the count from 1 to 2 and returns without saving.
		/// </summary>
		public override void CreateSFormat()
		{
			FLayoutGraphCount++;
			if (FLayoutGraphCount > 1) return;

			SaveState();
			SaveState();
			base.CreateSFormat();
		}

		/// <summary>
		/// The two restores match the two saves from CreateSFormat. Those restores also pop every
		/// clip, so the tracked clip status is cleared with them.
		/// </summary>
		public override void DestroySFormat()
		{
			FLayoutGraphCount--;
			if (FLayoutGraphCount != 0) return;

			if (FCanvas != null) 
			{
				RestoreState();
				RestoreState();
				SetClipStatus(false, TUIRectangle.Empty);
			}
			base.DestroySFormat();
		}

		public override TUIRectangle ClipBounds { get { return FClipRect; } }

		/// <summary>
		/// Translating to (x, y), rotating and translating back turns the drawing around that point
		/// instead of the origin. The angle is negated so that a positive value turns
		/// counterclockwise on the y-down canvas.
		/// </summary>
		public override void Rotate(double x, double y, double angle)
		{
			if (PointOutside.CheckOnly(x, y)) return;
			FCanvas.Translate((float)x, (float)y);
			FCanvas.RotateDegrees((float)-angle);
			FCanvas.Translate((float)-x, (float)-y);
		}

		/// <summary>
		/// Applies only the affine part of the current total matrix. For example, with scale 2 and
		/// translation 10, the point (3, 4) maps to (16, 18).
		/// </summary>
		public override TPointF Transform(TPointF p)
		{
			PointOutside.Check(ref p);
			SKMatrix m = FCanvas.TotalMatrix;
			return new TPointF(m.ScaleX * p.X + m.SkewX * p.Y + m.TransX, m.SkewY * p.X + m.ScaleY * p.Y + m.TransY);
		}

        /// <summary>
        /// Returned as a, b, c, d, e, f, where x' = a*x + c*y + e and y' = b*x + d*y + f.
        /// </summary>
        public override double[] GetMatrix()
        {
			SKMatrix m = FCanvas.TotalMatrix;
            return new double[] { m.ScaleX, m.SkewY, m.SkewX, m.ScaleY, m.TransX, m.TransY };
        }

        public override void Scale(double x, double y)
		{
			FCanvas.Scale((float)x, (float)y);
		}


		/// <summary>
		/// Scales around (x, y) instead of the origin, using the same translate-apply-translate
		/// pattern as Rotate.
		/// </summary>
		public override void Scale(double x, double y, double sx, double sy)
		{
			FCanvas.Translate((float)x, (float)y);
			FCanvas.Scale((float)sx, (float)sy);
			FCanvas.Translate((float)-x, (float)-y);
		}

		public override void SaveState()
		{
			FCanvas.Save();
		}

		public override void RestoreState()
		{
			FCanvas.Restore();
		}

		/// <summary>
		/// Copies pen color, width, dash, cap, join and miter settings into the paint. Cap or join
		/// values outside the listed cases leave the paint's existing setting, and a negative miter
		/// limit keeps the paint's default.
		/// </summary>
		static void SetPen(SKPaint paint, TUIPen pen)
		{
			paint.Color = (SKColor)pen.Color;
			paint.StrokeWidth = (float)pen.Width;
			if (pen.DashStyle != TUIDashStyle.Solid)
			{
				using SKPathEffect effect = SKPathEffect.CreateDash(DashCalculator.GetDashStyleFloat(pen.DashStyle, pen.Width, pen.LineCap, true), 0);
				paint.PathEffect = effect;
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

			if (pen.MiterLimit >= 0)
				paint.StrokeMiter = (float)pen.MiterLimit;
		}

		public override void DrawString(TTextAndUnicodeInfo s, TUIFont font, TUITextDecoration specialFont, TUIBrush brush, ref double x, double y, bool modifyX, double widthForAlign, TUIInfo Format)
		{
			DrawString(s, font, specialFont, null, brush, ref x, y, modifyX, widthForAlign, Format);
		}

		/// <summary>
		/// Here y is below the baseline by the font descent, so the text is drawn at y minus the
		/// descent. For right-to-left text the start moves right so the text ends at widthForAlign;
		/// for example, widthForAlign 100 and width 40 shift xmin by 60.
		/// </summary>
		public override void DrawString(TTextAndUnicodeInfo s, TUIFont font, TUITextDecoration specialFont, TUIPen pen, TUIBrush brush, ref double x, double y, bool modifyX, double widthForAlign, TUIInfo format)
		{
			double xmin = x;
			double ymax = y - font.FontDescent();
			TUISize ssize = MeasureString(s, font, new TPointF(x, ymax), format);
			double width = ssize.Width;

			// When modifyX is set, x advances by the measured width: forward for left-to-right
			// text, backward for right-to-left text.
			if (modifyX) x += +IncX(width, s.DefinedReadingOrder());

			if (s.DefinedReadingOrder()==TFlxReadingOrder.RightToLeft)
				xmin += widthForAlign - width;

			if (PointOutside.CheckOnly(xmin, ymax)) return;

			// Newlines are replaced so DrawText receives the string as one run.
			string chars = s.Text.Value.Replace('\n', '\0');
			TSkiaUIFont skFont = (TSkiaUIFont)(object)font;
			using SKPaint p = skFont.ToVendor(FMakeSmooth);
			if (brush != null)
			{
				brush.SetPaint(p);
				p.IsStroke = false;
				FCanvas.DrawText(chars, (float)xmin, (float)ymax, p);

				// With a pen present, decorations are drawn once, after the stroke pass, with the
				// pen's paint instead of here.
				if (pen == null)
					DrawFontFeatures(specialFont, xmin, ymax, width, p, skFont);

				// Removing the brush shader keeps it from tinting the stroke pass that reuses this
				// paint.
				p.Shader = null;
			}

			if (pen != null)
			{
				SetPen(p, pen);
				p.IsStroke = true;
				FCanvas.DrawText(chars, (float)xmin, (float)ymax, p);
				DrawFontFeatures(specialFont, xmin, ymax, width, p, skFont);
			}
		}

		/// <summary>
		/// The offset is measured upward from the baseline, and lines are drawn at ymax minus the
		/// offset. For example, with descent 4, thickness 1 and no reported position, the offset is
		/// -2 + 0.25 = -1.75. A single underline then lands 2.25 below the baseline.
		/// </summary>
		private void DrawFontFeatures(TUITextDecoration specialFont, double xmin, double ymax, double width, SKPaint p, TSkiaUIFont font)
		{
			if (specialFont.IsEmpty) return;

			p.GetFontMetrics(out SKFontMetrics fmetrics);
			float linesWidth = getThickness(font, fmetrics.UnderlineThickness);
			p.StrokeWidth = linesWidth;

			double offset = -fmetrics.Descent / 2 + linesWidth / 4;
			// Skia reports underline positions below the baseline as positive values, so a
			// positive value is negated into this upward-offset convention.
			if (fmetrics.UnderlinePosition.HasValue)
			{
				if (fmetrics.UnderlinePosition.Value > 0)
					offset = -fmetrics.UnderlinePosition.Value;
			}
		           
			switch (specialFont.Underline)
			{
				case TUIUnderline.Single:
					DrawHorizontalLine(xmin, ymax, width, p, offset - linesWidth / 2, 0);
					break;
				case TUIUnderline.Double:
					DrawHorizontalLine(xmin, ymax, width, p, offset - linesWidth / 4, linesWidth);
					break;
			}

			if (specialFont.Strikeout == TUIStrikeout.Single)
			{
				// Raises the line by half the difference between ascent and descent. With ascent
				// -10, descent 4 and thickness 1, the result is -1.75 - 0.5 + 3 = 0.75, just above
				// the baseline.
				double strikeoutOffset = offset - linesWidth / 2 + (Math.Abs(fmetrics.Ascent) - Math.Abs(fmetrics.Descent)) / 2;
				DrawHorizontalLine(xmin, ymax, width, p, strikeoutOffset, 0);
			}
		}

		/// <summary>
		/// A lineGap of 0 draws one line. Otherwise two lines are drawn, one lineGap above and one
		/// lineGap below the offset position.
		/// </summary>
		private void DrawHorizontalLine(double xmin, double ymax, double width, SKPaint p, double offset, double lineGap)
		{
			FCanvas.DrawLine((float)xmin, (float)(ymax - offset - lineGap), (float)(xmin + width), (float)(ymax - offset - lineGap), p);
			if (lineGap != 0)
				FCanvas.DrawLine((float)xmin, (float)(ymax - offset + lineGap), (float)(xmin + width), (float)(ymax - offset + lineGap), p);
		}

		/// <summary>
		/// Used when the font reports no positive thickness. For example, a 14-point font gives
		/// 14/14 + 0.1 = 1.1.
		/// </summary>
		private static float getThickness(TSkiaUIFont font, float? thickness)
		{
			if (thickness.HasValue && thickness.Value > 0) return thickness.Value;
			return (float)(font.SizeInPoints / 14.0 + 0.1);
		}

		/// <summary>
		/// Height is the ascent plus the descent plus the leading; the ascent is negative in Skia,
		/// hence the negation. Text that is empty after the newline replacement measures as 0 by 0.
		/// </summary>
		public override TUISize MeasureString(TTextAndUnicodeInfo s, TUIFont font, TPointF origin, TUIInfo Format)
		{
			PointOutside.Check(ref origin);
			string chars = s.Text.Value.Replace('\n', '\0');
			if (string.IsNullOrEmpty(chars)) return new TUISize(0, 0);
			using SKPaint p = ((TSkiaUIFont)(object)font).ToVendor(FMakeSmooth);
			float width = p.MeasureText(s.Text.Value);
			SKFontMetrics metrics = p.FontMetrics;
			return new TUISize(width, -metrics.Ascent + metrics.Descent + metrics.Leading);
		}

		/// <summary>
		/// Empty text is measured as a sample string so the caller still gets a line height, with
		/// the width then set to zero.
		/// </summary>
		public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo s, TUIFont font, TUIInfo Format)
		{
			if (s == null || s.Length == 0)
			{
				TUISize res = MeasureString(TTextAndUnicodeInfo.Mg, font, Format);
				res.Width = 0;
				return res;
			}
			return MeasureString(s, font, Format);
		}

		public override TUISize MeasureString(TTextAndUnicodeInfo s, TUIFont font, TUIInfo Format)
		{
			return MeasureString(s, font, new TPointF(0, 0), Format);
		}

		public override double IncX(double width, TFlxReadingOrder TextReadingOrder)
		{
			if (TextReadingOrder == TFlxReadingOrder.RightToLeft)
				return -width;
			return width;
		}

		public override bool CanRenderRichText { get { return false; } }

		public override double FontDescent(TUIFont font)
		{
			return font.FontDescent();
		}

		public override double FontLinespacing(TUIFont font)
		{
			return font.FontLinespacing();
		}

		/// <summary>
		/// Polygon point mode joins consecutive points with segments and does not close the shape.
		/// At least two points are required.
		/// </summary>
		public override void DrawLinesWithoutArrows(TUIPen pen, TPointF[] points)
		{
			if (pen == null || points == null || points.Length <= 1) return;
			using SKPaint p = getNewPaint();
			SetPen(p, pen);
			p.IsStroke = true;
			FCanvas.DrawPoints(SKPointMode.Polygon, RevealImage.SendGet(points), p);
		}

		/// <summary>
		/// Turns a negative size into a positive one by moving the start. For example, x = 10 and
		/// width = -4 become x = 6 and width = 4.
		/// </summary>
		internal static void CalculateCoords(ref double xmin, ref double ymax, ref double width, ref double height)
		{
			if (width < 0)
			{
				width = -width;
				xmin -= width;
			}
			if (height < 0)
			{
				height = -height;
				ymax -= height;
			}
		}
		public override void FillRectangle(TUIBrush brush, TUIRectangle r)
		{
			r.MakePositive();
			if (PointOutside.Check(ref r)) return;
			if (brush != null)
			{
				using SKPaint paint = getNewPaint();
				brush.SetPaint(paint);
				paint.IsStroke = false;
				FCanvas.DrawRect((SKRect)r, paint);
			}
		}

		/// <summary>
		/// The Include and Exclude modes only change the clip and fill nothing. When the brush is
		/// null, the method returns before any clip is applied.
		/// </summary>
		public override void FillRectangle(TUIBrush brush, TUIRectangle r, TClippingStyle clip)
		{
			if (clip == TClippingStyle.None)
			{
				FillRectangle(brush, r);
				return;
			}
			
			r.MakePositive();
			if (PointOutside.Check(ref r)) return;
			if (brush == null) return;

			switch (clip)
			{
				case TClippingStyle.Include:
					FCanvas.ClipRect((SKRect)r, SKClipOperation.Intersect, false);
					SetClipStatus(true, TUIRectangle.Empty);
					break;
				case TClippingStyle.Exclude:
					FCanvas.ClipRect((SKRect)r, SKClipOperation.Difference, false);
					SetClipStatus(true, TUIRectangle.Empty);
					break;
			}
		}

		public override void FillRectangle(TUIBrush brush, double x, double y, double width, double height)
		{
			CalculateCoords( ref x, ref y, ref width, ref height);
			if (PointOutside.Check(ref x, ref y, ref width, ref height)) return;
			if (brush == null) return;
			FillRectangle(brush, new TUIRectangle(x, y, width, height));
		}

		public override void DrawRectangle(TUIPen pen, double x, double y, double width, double height)
		{
			CalculateCoords(ref x, ref y, ref width, ref height);
			if (PointOutside.Check(ref x, ref y, ref width, ref height)) return;
			if (pen == null) return;

			using (SKPaint p = getNewPaint())
			{
				SetPen(p, pen);
				p.IsStroke = true;
				FCanvas.DrawRect(SKRect.Create((float)x, (float)y, (float)width, (float)height), p);
			}
		}

		/// <summary>
		/// The fill is drawn first so the outline stays on top of it.
		/// </summary>
		public override void DrawAndFillRectangle(TUIPen pen, TUIBrush brush, double x, double y, double width, double height)
		{
			CalculateCoords(ref x, ref y, ref width, ref height);
			if (PointOutside.Check(ref x, ref y, ref width, ref height)) return;
			if (brush != null)
				FillRectangle(brush, x, y, width, height);
			if (pen != null)
				DrawRectangle(pen, x, y, width, height);
		}

		/// <summary>
		/// Each entry of pts becomes its own subpath. BezierUtil.CalcPoints may rewrite the array
		/// and can return null, in which case that entry is skipped. closed must have the same
		/// length as pts.
		/// </summary>
		public override void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] pts, bool[] closed, TClippingStyle clip)
		{
			if (brush == null && pen == null) return;
			if (pts == null || pts.Length == 0) return;
			
			using var p = new SKPath();
			for (int i = 0; i < pts.Length; i++)
			{
				TPointF[] b = BezierUtil.CalcPoints(ref pts[i]);
				if (b != null)
				{
					p.MoveTo((float)b[0].X, (float)b[0].Y);
					// After the start point, points are read in triples (control, control, end),
					// and a trailing incomplete group is ignored. For example, 7 points give 2
					// curves.
					for (int j = 1; j + 2 < b.Length; j += 3)
					{
						p.CubicTo((float)b[j].X, (float)b[j].Y, (float)b[j + 1].X, (float)b[j + 1].Y, (float)b[j + 2].X, (float)b[j + 2].Y);
					}
					if (closed[i]) p.Close();
				}
			}

			// Clip modes add the path to the clip and return without drawing it.
			switch (clip)
			{
				case TClippingStyle.Include:
					FCanvas.ClipPath(p, SKClipOperation.Intersect, false);
					SetClipStatus(true, TUIRectangle.Empty);
					return;
				case TClippingStyle.Exclude:
					FCanvas.ClipPath(p, SKClipOperation.Difference, false);
					SetClipStatus(true, TUIRectangle.Empty);
					return;
			}

			if (brush != null)
			{
				using SKPaint b = getNewPaint();
				brush.SetPaint(b);
				b.IsStroke = false;
				FCanvas.DrawPath(p, b);
			}
			if (pen != null)
			{
                using SKPaint pn = getNewPaint();
                SetPen(pn, pen);
                pn.IsStroke = true;
                FCanvas.DrawPath(p, pn);
            }
        }

		public override void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] pts, TClippingStyle clip)
		{
			if (pts == null || pts.Length == 0) return;
			if (brush == null && pen == null) return;
			
			using var p = new SKPath();
			p.MoveTo((float)pts[0].X, (float)pts[0].Y);
			for (int i = 1; i < pts.Length; i++)
				p.LineTo((float)pts[i].X, (float)pts[i].Y);
			// The path is closed even when the last point does not repeat the first.
			p.Close();

			switch (clip)
			{
				case TClippingStyle.Include:
					FCanvas.ClipPath(p, SKClipOperation.Intersect, false);
					SetClipStatus(true, TUIRectangle.Empty);
					return;
				case TClippingStyle.Exclude:
					FCanvas.ClipPath(p, SKClipOperation.Difference, false);
					SetClipStatus(true, TUIRectangle.Empty);
					return;
			}

			if (brush != null)
			{
				using SKPaint b = getNewPaint();
				brush.SetPaint(b);
				b.IsStroke = false;
				FCanvas.DrawPath(p, b);
			}

			if (pen != null)
			{
				using SKPaint pn = getNewPaint();
				SetPen(pn, pen);
				pn.IsStroke = true;

				FCanvas.DrawPath(p, pn);
			}
		}

		public override void DrawImage(TUIImage img, TUIRectangle OrigRect, TUIRectangle destRect, long indexed, int brightness, int contrast, int transparentIndex, TUIColor transparent, Stream maskStream, Stream softMaskStream)
		{
			if (PointOutside.Check(ref destRect)) return;
			if (PointOutside.Check(ref OrigRect)) return;

			// An image with no pixels draws nothing.
			if (img.Height <= 0 || img.Width <= 0) return;

			// Convert.ToInt32 rounds the size, so a destination 0.4 units wide rounds to 0 and is
			// skipped.
			if (Convert.ToInt32(destRect.Width) <= 0 || Convert.ToInt32(destRect.Height) <= 0) return;

			// Attributes are needed when brightness is not 0, contrast differs from 65536,
			// transparency is set, or the image is a non-JPEG with an index other than -1.
			bool NeedsAtts = brightness != 0 || contrast != 65536 || transparentIndex != 0 || transparent != TUIColor.Empty;
			NeedsAtts = NeedsAtts || img.RawFormat != TXlsImgType.Jpeg && indexed != -1;

			// The bitmap is drawn directly only when no attributes apply and the destination sits
			// at the origin with the image's own size. Otherwise a processed copy is drawn and
			// disposed afterwards.
			if (!NeedsAtts && destRect.Top == 0 && destRect.Left == 0 && destRect.Width == img.Width &&
				destRect.Height == img.Height)
			{
				using (SKPaint paint = getNewPaint())
				{
					FCanvas.DrawBitmap(((TSkiaUIImage)(object)img).Handle, (SKRect)OrigRect, paint);
				}
			}
			else
			{
				using (var img2 = img.GetImageWithAtts(destRect, indexed, brightness, contrast, transparentIndex, transparent, NeedsAtts))
				{
					using (getNewPaint())
					{
						FCanvas.DrawBitmap(((TSkiaUIImage)(object)img2).Handle, (SKRect)OrigRect, null);
					}
				}
			}
		}

		public override void DrawLineWithoutArrows(TUIPen pen, double x1, double y1, double x2, double y2)
		{
			PointOutside.Check(ref x1, ref y1);
			PointOutside.Check(ref x2, ref y2);

			if (pen == null) return;
			using SKPaint p = getNewPaint();
			SetPen(p, pen);
			p.IsStroke = true;
			FCanvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, p);


		}

		private void SetClipStatus(bool hasClipRect, TUIRectangle rect)
		{
			FHasClipRect = hasClipRect;
			FClipRect = rect;
		}

		/// <summary>
		/// Intersect clips accumulate. The stored rectangle stays Empty, so a later SetClipReplace
		/// never skips as a duplicate.
		/// </summary>
		public override void SetClipIntersect(TUIRectangle r)
		{
			PointOutside.Check(ref r);
			FCanvas.ClipRect((SKRect)r, SKClipOperation.Intersect, false);
			SetClipStatus(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Skips the work when the same rectangle is already the replace clip. Otherwise it
		/// restores and re-saves the inner level pushed by CreateSFormat, which also discards
		/// transforms applied since that save.
		/// </summary>
		public override void SetClipReplace(TUIRectangle r)
		{
			PointOutside.Check(ref r);
			if (FClipRect != TUIRectangle.Empty && FClipRect == r) return;

			if (FHasClipRect)
			{
				RestoreState();
				SaveState();
			}

			FCanvas.ClipRect((SKRect)r, SKClipOperation.Intersect, false);

			SetClipStatus(true, r);
		}

		/// <summary>
		/// Does nothing when no clip has been set since the last reset. Otherwise it pops and
		/// re-pushes the inner save level, which drops all clips along with any later transforms.
		/// </summary>
		public override void ResetClip()
		{
			if (!FHasClipRect) return;
			RestoreState();
			SaveState();
			SetClipStatus(false, TUIRectangle.Empty);
		}
	}
}
