/*
 * Implements the TBaseGraphics drawing surface on a SkiaSharp SKCanvas, turning pens, brushes,
 * fonts, paths, images and clip requests into canvas calls. Each drawing method builds a fresh
 * SKPaint through CreatePaint, sets it up from a brush (SetPaint) or a pen (ApplyPen), and draws.
 * CreateSFormat and DestroySFormat bracket all work with a nesting counter; the outermost pair
 * pushes and later pops two canvas save levels. The clip methods remove earlier clips by popping
 * the inner level and pushing it again. needsRestoreClip and oldR record whether a clip is active
 * and which rectangle SetClipReplace last set. GetParameter releases the canvas, disposing it only
 * when the constructor was told to.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using System.IO;

using FlexCelImage = FlexCel.Core.TUIImage;
using FlexCelBrush = FlexCel.Core.TUIBrush;
using FlexCelSize = FlexCel.Core.TUISize;
using FlexCelRectangle = FlexCel.Core.TUIRectangle;
using FlexCelFont = FlexCel.Core.TUIFont;

using SkiaSharp;

namespace FlexCel.Draw
{
	/// <summary>
	/// Draws on a SkiaSharp canvas.
	/// </summary>
	internal class NamedNode: TBaseGraphics
	{
		#region Variables
		/// <summary>
		/// Target canvas for every call; GetParameter sets it to null, and DestroySFormat checks
		/// for that before restoring state.
		/// </summary>
		private SKCanvas G;

		/// <summary>
		/// Nesting depth of CreateSFormat/DestroySFormat; only the step from 0 to 1 and back from 1
		/// to 0 touches the canvas.
		/// </summary>
		private int saveCount = 0;
		/// <summary>
		/// Rectangle last applied by SetClipReplace; any other clip or a reset sets it to Empty,
		/// and ClipBounds returns it.
		/// </summary>
		private FlexCelRectangle oldR = FlexCel.Core.TUIRectangle.Empty;
		/// <summary>
		/// True while a clip sits on the inner save level, so ResetClip and SetClipReplace must
		/// restore and save again to drop it.
		/// </summary>
		private bool needsRestoreClip = false;

        /// <summary>
        /// Passed to ImageWriter.SetOptions for every paint this class creates.
        /// </summary>
        private readonly bool SkToRender;
        /// <summary>
        /// Decides ownership: when true GetParameter disposes the canvas, otherwise it only drops
        /// the reference.
        /// </summary>
        private readonly bool DisposeCanvas;

        #endregion

        #region Constructors
        /// <summary>
        /// No canvas state is saved here; that happens in CreateSFormat.
        /// </summary>
        internal NamedNode(SKCanvas pG, bool sdtRender, bool disposeCanvas )
        {
            G = pG;
            DisposeCanvas = disposeCanvas;
            needsRestoreClip = false;
            SkToRender = sdtRender;
            oldR = FlexCelRectangle.Empty;
        }
		#endregion

		#region Private Methods
		/// <summary>
		/// Returns a new SKPaint on each call, so each caller disposes its own paint with a using
		/// block.
		/// </summary>
		private SKPaint CreatePaint()
		{
			return ImageWriter.SetOptions(SkToRender);
		}

		/// <summary>
		/// Releases the canvas. Call before disposing the graphics object
		/// </summary>
		public void GetParameter() //Might get called twice
		{
			// Setting G to null after the first release makes a second call do nothing.
			if (G != null)
			{
				if (DisposeCanvas) { G.Dispose(); }
				G = null;
			}
		}
		#endregion

	    #region Overrides
        public override void CreateSFormat()
        {
            // checked makes an overflow throw instead of wrapping. Nested calls only count: the
            // second call raises the count to 2 and returns without saving.
            saveCount = checked(saveCount + 1);
            if (saveCount > 1) { return; }
            // Two levels are pushed: the outer one keeps the starting state until DestroySFormat,
            // and the inner one is what the clip methods pop and push again to clear clips.
            SaveState();
            SaveState();

            base.CreateSFormat(); //This has to be the last thing on this method. (Some image formats don't accept any graphic operation before CreateSFormat has been called.)
        }

        public override void DestroySFormat()
        {
            // Only the call that brings the count back to zero restores; after two CreateSFormat
            // calls, the first DestroySFormat leaves the count at 1 and does nothing.
            saveCount = checked(saveCount - 1);
            if (saveCount != 0) { return; }
            // If the canvas was already released, the restores are skipped but the base class
            // still finishes.
            if (G != null)
            {
                RestoreState();
                RestoreState();
                // The two restores removed any clip, so the clip flags are cleared to match.
                SetClipState(false, FlexCelRectangle.Empty);
            }
            base.DestroySFormat();
        }

        public override FlexCel.Core.TUIRectangle ClipBounds
        {
            // Holds only the rectangle from SetClipReplace; it is Empty after SetClipIntersect,
            // after clipping fills, and when no clip is set.
            get { return oldR; }
        }

        public override void Rotate(double x, double y, double angle)
		{

			// When PointOutside.CheckOnly returns true, the rotation is skipped entirely.
			if (PointOutside.CheckOnly(x, y))
			{
				return; 
			}
			// Translating to (x, y), rotating and translating back turns the canvas about that
			// point. The angle is negated, so a positive value turns counterclockwise on the
			// y-down canvas.
			G.Translate((float)x, (float)y); 
			G.RotateDegrees(-(float)angle);
			G.Translate((float) (-x), (float) (-y));
		}

		public override FlexCel.Core.TPointF Transform([FlexCel.Core.byval] FlexCel.Core.TPointF p)
		{
			PointOutside.Check(ref p);
			// Applies the canvas's total affine matrix to the point. With scale 2 and translation
			// (10, 5), the point (3, 4) maps to (16, 13).
			SKMatrix m = G.TotalMatrix;
			return new FlexCel.Core.TPointF(m.ScaleX * p.X + m.SkewX * p.Y + m.TransX, m.SkewY * p.X + m.ScaleY * p.Y + m.TransY);
		}

		public override double[] GetMatrix()
		{
			SKMatrix m = G.TotalMatrix;
			// Elements are returned in the affine a, b, c, d, e, f order: x scale, y skew, x skew,
			// y scale, then the translations.
			return new double[] { m.ScaleX, m.SkewY, m.SkewX, m.ScaleY, m.TransX, m.TransY };
		}

        public override void Scale(double sx, double sy)
		{
			G.Scale((float) sx, (float) sy);
		}

        public override void Scale(double x, double y, double sx, double sy)
		{
			// Translating around the scale keeps (x, y) fixed. With x = 10 and sx = 2, x stays at
			// 10 and x = 15 moves to 20.
			G.Translate((float)x, (float)y);
			G.Scale((float)sx, (float)sy); 
			G.Translate((float)(-x), (float)(-y));
		}

        public override void SaveState()
		{
			// Pushes a canvas save level; it must be paired with RestoreState, as
			// CreateSFormat/DestroySFormat and the clip methods do.
			G.Save();
		}

		public override void RestoreState()
		{
			G.Restore();
		}

        /// <summary>
        /// Copies color, width, dash, cap, join and miter from the pen into the paint; it does not
        /// set IsStroke, which each caller sets.
        /// </summary>
        private static void ApplyPen(SKPaint paint, FlexCel.Core.TUIPen pen)
		{
			paint.Color = (SKColor)pen.Color;
			paint.StrokeWidth = (float)pen.Width;
			if (pen.DashStyle != FlexCel.Core.TUIDashStyle.Solid)
			{
				// Dash lengths come from the style, scaled by pen width and adjusted for the cap;
				// phase 0 starts the pattern at the line's start.
				float[] sizes = FlexCel.Core.DashCalculator.GetDashStyleFloat(pen.DashStyle, pen.Width, pen.LineCap, true);
                using (var effect = SKPathEffect.CreateDash(sizes, 0))
                    paint.PathEffect = effect;
			}
			// Cap and join values not listed in these switches keep the paint's default.
			switch(pen.LineCap)
			{
				case FlexCel.Core.TLineCap.Round:
					paint.StrokeCap = SKStrokeCap.Round;
					break;
				case FlexCel.Core.TLineCap.Square:
					paint.StrokeCap = SKStrokeCap.Square;
					break;
				case FlexCel.Core.TLineCap.Flat:
					paint.StrokeCap = SKStrokeCap.Butt;
					break;
			}
			switch(pen.LineJoin)
			{
				case FlexCel.Core.TLineJoin.Round:
					paint.StrokeJoin = SKStrokeJoin.Round;
					break;
				case FlexCel.Core.TLineJoin.Bevel:
					paint.StrokeJoin = SKStrokeJoin.Bevel;
					break;
				case FlexCel.Core.TLineJoin.Miter:
					paint.StrokeJoin = SKStrokeJoin.Miter;
					break;
			}
			// A negative miter limit leaves Skia's default in place.
			if (pen.MiterLimit >= 0)
				paint.StrokeMiter = (float) pen.MiterLimit;
		}

		/// <summary>
		/// Writes a text.
		/// </summary>
		/// <param name="s">Text to write.</param>
		/// <param name="font">Font to use.</param>
		/// <param name="fontDecoration">Decoration to use.</param>
		/// <param name="brush">Brush to write the text. Null will use current font color.</param>
		/// <param name="l">Left of text output.</param>
		/// <param name="t">Top of text output.</param>
		/// <param name="makeSpace">true to add a space after the text.</param>
		/// <param name="w">Width of out cell to calculate rich text align.</param>
		/// <param name="uinfo">Information to get an accurate measure of the text.</param>
        public override void DrawString(FlexCel.Core.TTextAndUnicodeInfo s, FlexCel.Core.TUIFont font, FlexCel.Core.TUITextDecoration fontDecoration, FlexCel.Core.TUIBrush brush, ref double l, double t, bool makeSpace, double w, FlexCel.Core.TUIInfo uinfo)
		{
			// Passing a null pen means the text is only filled.
			DrawString(s, font, fontDecoration, null, brush, ref l, t, makeSpace, w, uinfo);

		}

		/// <summary>
		/// Writes a text.
		/// </summary>
		/// <param name="s">Text to write.</param>
		/// <param name="font">Font to use.</param>
		/// <param name="fontDecoration">Decoration to use.</param>
		/// <param name="pen">Can draw the text outline. Set to null for filled text.</param>
		/// <param name="brush">Brush to write the text. Set to null if you dont want to write filled text.</param>
		/// <param name="l">Left of text output.</param>
		/// <param name="t">Top of text output.</param>
		/// <param name="makeSpace">true to add a space after the text.</param>
		/// <param name="w">Width of out cell to calculate rich text align.</param>
		/// <param name="uinfo">Information to get an accurate measure of the text.</param>
        public override void DrawString(FlexCel.Core.TTextAndUnicodeInfo s, FlexCel.Core.TUIFont font, FlexCel.Core.TUITextDecoration fontDecoration, 
            FlexCel.Core.TUIPen pen, FlexCel.Core.TUIBrush brush, ref double l, double t, bool makeSpace, double w, FlexCel.Core.TUIInfo uinfo)
		{
			double x = l;
			// Skia draws text from a baseline, so the top coordinate is shifted by the font's
			// descent before measuring and drawing.
			double y = t - font.FontDescent();

			FlexCel.Core.TUISize sz = MeasureString(s, font, new FlexCel.Core.TPointF(l, y), uinfo);
            double letWidth = sz.Width;

			// With makeSpace, l moves by the text width through IncX, before the visibility check,
			// so it advances even when nothing is drawn. With width 30 and l = 100, l becomes 130,
			// or 70 for right-to-left text.
			if (makeSpace) l = l + IncX(letWidth, s.DefinedReadingOrder());
			// Right-to-left text is right-aligned within w: with l = 0, w = 100 and width 30,
			// drawing starts at x = 70.
			if (s.DefinedReadingOrder() == FlexCel.Core.TFlxReadingOrder.RightToLeft) x = x + w - letWidth;
			
				
			if (PointOutside.CheckOnly(x, y)) return;			
			// Newlines are removed because the text is drawn as a single line.
			string sAux = s.Text.Value.Replace("\n", "");



			// The font must be a TSkiaUIFont; any other type makes this cast throw.
			TSkiaUIFont sf = (TSkiaUIFont)(object)font;

			using (var p = CreatePaint())
            {
                using (var usedFont = sf.FindBigWord1())
                {
				    // The fill pass runs first and the stroke pass second. When a pen is given,
				    // decorations are drawn only in the stroke pass, so they are not drawn twice.
				    if (brush != null)
				    {
                        brush.SetPaint(p);
					    p.IsStroke = false;
                        G.DrawText(sAux, (float)x, (float)y, SKTextAlign.Left, usedFont, p);
					    if (pen == null) DrawDecoration(fontDecoration, x, y, letWidth, usedFont, p, sf);
                        // Clears any shader the brush set, so the pen pass that reuses this paint
                        // uses only the pen's color.
                        p.Shader = null;
				    }
				    if (pen != null)
				    {
					    ApplyPen(p, pen);
					    p.IsStroke = true;
                        G.DrawText(sAux, (float)x, (float)y, SKTextAlign.Left, usedFont, p);
					    DrawDecoration(fontDecoration, x, y, letWidth, usedFont, p, sf);
				    }
                }
            }

		}

        private void DrawDecoration(FlexCel.Core.TUITextDecoration fontDecoration, double x, double y, double letWidth, SKFont sFont, SKPaint paint, TSkiaUIFont font)
        {
            if (fontDecoration.IsEmpty) return;

            sFont.GetFontMetrics(out var sz);
            // Uses the font's underline thickness when it is positive, otherwise a size-based
            // fallback.
            float lineWidth = GetLineWidth(font, sz.UnderlineThickness);
            paint.StrokeWidth = lineWidth;

            // Offsets count upward from the baseline, so negative values lie below it. With
            // descent 4 and line width 1, the default is -2 + 0.25 = -1.75.
            double underlineOffset = -sz.Descent / 2 + lineWidth / 4;
            if (sz.UnderlinePosition.HasValue)
            {
                // Only a positive metric is used; it is negated to fit the same convention, and
                // zero or negative values keep the default.
                if (sz.UnderlinePosition.Value > 0)
                {
                    underlineOffset = -sz.UnderlinePosition.Value;
                }
            }


            switch (fontDecoration.Underline)
            {
                case FlexCel.Core.TUIUnderline.Single:
                    // A single underline centers on the offset; with the example above it is drawn
                    // 2.25 below the baseline.
                    DrawDecorationLine(x, letWidth, y, paint, underlineOffset - lineWidth / 2, 0);
                    break;

                case FlexCel.Core.TUIUnderline.Double:
                    // A double underline draws two lines, one line width above and one below the
                    // adjusted offset.
                    DrawDecorationLine(x, letWidth, y, paint, underlineOffset - lineWidth / 4, lineWidth);
                    break;
            }

            if (fontDecoration.Strikeout == FlexCel.Core.TUIStrikeout.Single)
            {
                // The strikeout rises from the underline offset by half the difference of the
                // ascent and descent sizes. With ascent -10, descent 4, width 1 and offset -1.75,
                // the value is -1.75 - 0.5 + 3 = 0.75.
                double strikeoutOffset = underlineOffset + -lineWidth / 2 + (-Math.Abs(sz.Descent) + Math.Abs(sz.Ascent)) / 2;
                DrawDecorationLine(x, letWidth, y, paint, strikeoutOffset, 0);
            }

        }

        private void DrawDecorationLine(double x, double letWidth, double y, SKPaint paint, double underlinePos, double lineWidth)
        {
            // Horizontal line across the measured text width at y - underlinePos - lineWidth; with
            // lineWidth 0 only this single line is drawn.
            G.DrawLine((float)x, (float)(y - underlinePos - lineWidth), (float)(x + letWidth), (float)(y - underlinePos - lineWidth), paint);
            if (lineWidth != 0)
            {
                G.DrawLine((float)x, (float)(y - underlinePos + lineWidth), (float)(x + letWidth), (float)(y - underlinePos + lineWidth), paint);
            }
        }

        private static float GetLineWidth(TSkiaUIFont font, float? thickness)
        {
            if (thickness != null && thickness.Value > 0) return thickness.Value;
            // Fallback thickness: a 14-point font gives 14/14 + 0.1 = 1.1.
            return (float)(font.SizeInPoints / 14 + 0.1); //calibrated so that it looks the same as GDI+

        }

        /// <summary>
        /// Measures a string.
        /// </summary>
        /// <param name="s">String to measure</param>
        /// <param name="font">Font used to measure the string</param>
        /// <param name="uinfo">Information to get an accurate measure of the text</param>
        /// <param name="p">position in case a text agnostic implementation wants to measure the text considering its position (for instance in right to left languages)</param>
        public override FlexCel.Core.TUISize MeasureString(FlexCel.Core.TTextAndUnicodeInfo s, FlexCel.Core.TUIFont font, FlexCel.Core.TPointF p, FlexCel.Core.TUIInfo uinfo)
        {
			PointOutside.Check(ref p);
            // Empty text measures 0 by 0, without even the font height;
            // MeasureStringEmptyHasHeight is the variant that keeps a height.
            if (string.IsNullOrEmpty(s.Text.Value.Replace('\n', ' '))) return new FlexCelSize(0, 0);
            using var p1 = CreatePaint();
            TSkiaUIFont sf = (TSkiaUIFont)(object)font;
            using var skFont = sf.FindBigWord1();
			
			double sumX = skFont.MeasureText(s.Text.Value);
            skFont.GetFontMetrics(out var sz);
			
			// Skia's ascent is negative, so the height is ascent size plus descent plus leading:
			// ascent -10, descent 3 and leading 1 give 14. The position only goes through
			// PointOutside.Check.
			return new FlexCelSize(sumX, -sz.Ascent + sz.Descent + sz.Leading);

        }

        public override FlexCel.Core.TUISize MeasureStringEmptyHasHeight(FlexCel.Core.TTextAndUnicodeInfo s, FlexCel.Core.TUIFont font, FlexCel.Core.TUIInfo uinfo)
        {
            // Null or empty text takes its height from TTextAndUnicodeInfo.Mg with width zero, so
            // blank lines still take vertical space.
            if (s == null || s.Length == 0)
            {
                FlexCelSize sz = MeasureString(TTextAndUnicodeInfo.Mg, font, uinfo);
                sz.Width = 0; 
                return sz;
            }
            return MeasureString(s, font, uinfo);
        }

        public override FlexCel.Core.TUISize MeasureString(FlexCel.Core.TTextAndUnicodeInfo s, FlexCel.Core.TUIFont font, FlexCel.Core.TUIInfo uinfo)
        {
            return MeasureString(s, font, new FlexCel.Core.TPointF(0, 0), uinfo);
        }

		public override double IncX(double l, FlexCel.Core.TFlxReadingOrder ro)
		{
			// Right-to-left text advances toward smaller x, so the increment is negated.
			if (ro == FlexCel.Core.TFlxReadingOrder.RightToLeft) return -l;
			return l;
		}

        public override bool CanRenderRichText => false;

        #endregion

        #region Drawing Routines

        /// <summary>
        /// Returns the descent for a font.
        /// </summary>
        /// <param name="font">Font to get the descent from.</param>
        /// <returns>Descent for a font.</returns>
        public override double FontDescent(FlexCel.Core.TUIFont font)
        {
            return font.FontDescent();
        }

        /// <summary>
        /// Returns the line spacing for a font.
        /// </summary>
        /// <param name="font">Font to get the Linespacing from.</param>
        /// <returns>Linespacing for a font.</returns>
        public override double FontLinespacing(FlexCel.Core.TUIFont font)
        {
            return font.FontLinespacing();
        }

        public override void DrawLinesWithoutArrows(FlexCel.Core.TUIPen pen, FlexCel.Core.TPointF[] pa)
        {
            // Nothing is drawn without a pen or with fewer than two points.
            if (pen == null || pa == null || pa.Length <= 1) return;
            using var paint = CreatePaint();
            ApplyPen(paint, pen);
            paint.IsStroke = true;
            // Polygon mode joins consecutive points into an open polyline; the last point is not
            // joined back to the first.
            G.DrawPoints(SKPointMode.Polygon, LeafPreComp.TestTakeWhile(pa), paint);
        }

		#endregion

		#region Drawing Image

		/// <summary>
        /// Fixes given rectangles to ensure none of it's members are negative. 
        /// </summary>
        internal static void ReplyError(ref double oldLeft, ref double oldTop, ref double oldWidth, ref double oldHeight)
        {
            // A negative width is flipped and the left edge moved: left 10 with width -4 becomes
            // left 6 with width 4. Height is handled the same way.
            if (oldWidth < 0)
            {
                oldWidth = -oldWidth;
                oldLeft -= oldWidth;
            }
            if (oldHeight < 0)
            {
                oldHeight = -oldHeight;
                oldTop -= oldHeight;
            }
        }

		public override void FillRectangle(FlexCel.Core.TUIBrush brush, [FlexCel.Core.byval] FlexCel.Core.TUIRectangle rect)
		{
			{
				// The rectangle is normalized before PointOutside.Check and drawing.
				rect.MakePositive();
				if (PointOutside.Check (ref rect)) return;

				if (brush == null) return;


				using (var p = CreatePaint())
				{
					brush.SetPaint(p);
					p.IsStroke = false;
                    G.DrawRect((SKRect)rect, p);
				}
			}
		}

		public override void FillRectangle(FlexCel.Core.TUIBrush brush, [FlexCel.Core.byval] FlexCel.Core.TUIRectangle rect, FlexCel.Core.TClippingStyle style)
        {
            // With no clipping style this is a plain fill. Include and Exclude only clip to the
            // rectangle and paint nothing, though a null brush still returns before clipping.
            if (style == FlexCel.Core.TClippingStyle.None) { FillRectangle(brush, rect); return; }

            rect.MakePositive();
            if (PointOutside.Check(ref rect)) return;

            if (brush == null) return;

            if (style == FlexCel.Core.TClippingStyle.Include)
            {
                // The clip stays on the inner save level until SetClipReplace, ResetClip or
                // DestroySFormat removes it.
                G.ClipRect((SKRect)rect, SKClipOperation.Intersect, false);
                SetClipState(true, FlexCelRectangle.Empty); }
            else if (style == FlexCel.Core.TClippingStyle.Exclude)
            {
                G.ClipRect((SKRect)rect, SKClipOperation.Difference, false);
                SetClipState(true, FlexCelRectangle.Empty);
            }
        }

		public override void FillRectangle(FlexCel.Core.TUIBrush brush, [FlexCel.Core.byval] double left, [FlexCel.Core.byval] double top, [FlexCel.Core.byval] double width, [FlexCel.Core.byval] double height)
		{

			// Normalizes and checks the coordinates, then delegates; the rectangle overload runs
			// MakePositive and PointOutside.Check again.
			ReplyError(ref left, ref top,  ref width, ref height);

			if (PointOutside.Check(ref left, ref top,  ref width, ref height)) return;

			if (brush == null) return;

			FillRectangle(brush, new FlexCel.Core.TUIRectangle(left, top, width, height));
		}

		public override void DrawRectangle(FlexCel.Core.TUIPen pen, [FlexCel.Core.byval] double left, [FlexCel.Core.byval] double top, [FlexCel.Core.byval] double width, [FlexCel.Core.byval] double height)
		{

			ReplyError(ref left, ref top,  ref width, ref height);

			if (PointOutside.Check(ref left, ref top,  ref width, ref height)) return;

			if (pen == null) return;
			using (var p = CreatePaint())
			{

				ApplyPen(p, pen);
				p.IsStroke = true;
                G.DrawRect(SKRect.Create((float)left, (float)top, (float)width, (float)height), p);
			}
		}

		public override void DrawAndFillRectangle(FlexCel.Core.TUIPen pen, FlexCel.Core.TUIBrush brush, [FlexCel.Core.byval] double left, [FlexCel.Core.byval] double top, [FlexCel.Core.byval] double width, [FlexCel.Core.byval] double height)
		{
			ReplyError(ref left, ref top,  ref width, ref height);

			if (PointOutside.Check(ref left, ref top,  ref width, ref height)) return;


			// The fill is drawn before the outline, so the outline stays on top.
			if (brush != null)
			{
				FillRectangle(brush, left, top, width, height);
			}

			if (pen != null)
			{
				DrawRectangle(pen, left, top, width, height);
			}
		}

        /// <summary>
        /// Each subpath from BezierUtil.CalcPoints starts at its first point and adds one cubic per
        /// following group of three points. Seven points give two cubics, and trailing points short
        /// of a full group are ignored. Null results are skipped, and path[i] closes subpath i, so
        /// path needs at least as many entries as fs.
        /// </summary>
        private static SKPath CreateBezierPath(FlexCel.Core.TPointF[][] fs, bool[] path)
        {
            using var p = new SKPathBuilder();
            FlexCel.Core.TPointF[] temp;
            for (int i = 0; i < fs.Length; i++)
            {
                temp = BezierUtil.CalcPoints(ref fs[i]);
                if (temp == null) continue;
                p.MoveTo((float)temp[0].X, (float)temp[0].Y);
                for (int j = 1; j + 2 < temp.Length; j += 3)
                {
                    checked { p.CubicTo((float)temp[j].X, (float)temp[j].Y, (float)temp[j + 1].X, (float)temp[j + 1].Y, (float)temp[j + 2].X, (float)temp[j + 2].Y); }
                }
                if (path[i])
                    p.Close();
            }
            // Detach hands the built path to the caller, who disposes it; the builder itself is
            // disposed here.
            return p.Detach();
        }

        public override void DrawAndFillBeziersWithoutArrows(FlexCel.Core.TUIPen pen, FlexCel.Core.TUIBrush brush, FlexCel.Core.TPointF[][] points, bool[] closed, FlexCel.Core.TClippingStyle clippingStyle)
		{
			// Nothing happens without something to paint or without points.
			if (brush == null && pen == null) return;
			if (points == null || points.Length == 0) return;

			using var pa = CreateBezierPath(points, closed);

			//we only need to clip once, anywhere.
			if (clippingStyle == FlexCel.Core.TClippingStyle.Include)
			{
				// Clipping styles only clip with the path and return without painting.
				G.ClipPath(pa, SKClipOperation.Intersect);
				SetClipState(true, FlexCelRectangle.Empty);
				return;
			}
			else if (clippingStyle == FlexCel.Core.TClippingStyle.Exclude)
			{
				G.ClipPath(pa, SKClipOperation.Difference);
				SetClipState(true, FlexCelRectangle.Empty);
				return;
			}

			if (brush != null)
			{
				using (var p = CreatePaint())
				{
					brush.SetPaint(p);
					p.IsStroke = false;
				    G.DrawPath(pa, p);
				}

			}
			if (pen != null)
			{
				using (var p = CreatePaint())
				{
					ApplyPen(p, pen);
					p.IsStroke = true;
				    G.DrawPath(pa, p);
				}
			}
		}


        /// <summary>
        /// The polygon is always closed back to its first point, and pa must hold at least one
        /// point.
        /// </summary>
        private static SKPath CreatePolygonPath(FlexCel.Core.TPointF[] pa)
        {
            using var skpb = new SKPathBuilder();
            skpb.MoveTo((float)pa[0].X, (float)pa[0].Y);
            for (int i = 1; i < pa.Length; i++)
                skpb.LineTo((float)pa[i].X, (float)pa[i].Y);
            skpb.Close();
            return skpb.Detach();
        }

        public override void DrawAndFillPolygon(FlexCel.Core.TUIPen pen, FlexCel.Core.TUIBrush brush, FlexCel.Core.TPointF[] pa, FlexCel.Core.TClippingStyle clippingStyle)
        {
            // Empty input and calls with neither brush nor pen do nothing.
            if (pa == null || pa.Length == 0) return;
            if (brush == null && pen == null) return;

            using var pat = CreatePolygonPath(pa);
            //we only need to clip once, anywhere.
            if (clippingStyle == FlexCel.Core.TClippingStyle.Include)
            {
                G.ClipPath(pat, SKClipOperation.Intersect);
                SetClipState(true, FlexCelRectangle.Empty);
                return;
            }
            else if (clippingStyle == FlexCel.Core.TClippingStyle.Exclude)
            {
                G.ClipPath(pat, SKClipOperation.Difference);
                SetClipState(true, FlexCelRectangle.Empty);
                return;
            }

            if (brush != null)
            {
                using var p = CreatePaint();
                {
                    brush.SetPaint(p);
                    p.IsStroke = false;
                    G.DrawPath(pat, p);
                }
            }

            if (pen != null)
            {
                using var p = CreatePaint();
                {
                    ApplyPen(p, pen);
                    p.IsStroke = true;
                    G.DrawPath(pat, p);
                }
            }

        }

		public override void DrawImage(FlexCelImage image, [FlexCel.Core.byval] FlexCelRectangle rectangleTo, [FlexCel.Core.byval] FlexCelRectangle rectangleFrom,  long transparent, int brightness, int contrast, int gamma, FlexCel.Core.TUIColor recolor, System.IO.Stream alternateStreamForMetaFiles, System.IO.Stream alternateStreamForJpegs)
		{

			if (PointOutside.Check(ref rectangleFrom)) return;
			if (PointOutside.Check(ref rectangleTo)) return;
			// Nothing is drawn for an empty image or source area; the source size is rounded
			// first, so a width of 0.4 counts as 0.
			if (image.Height <= 0 || image.Width <= 0) return;
			if (Convert.ToInt32(rectangleFrom.Width) <= 0 || Convert.ToInt32(rectangleFrom.Height) <= 0) return;

			// Any brightness, gamma or recolor setting, or a contrast other than 65536, requires a
			// processed copy of the image.
			bool needsChange = brightness != 0 || contrast != 65536 || gamma != 0 || recolor != FlexCel.Core.TUIColor.Empty;

			// A transparent value other than -1 also requires processing, except for JPEG images.
			needsChange = needsChange || (image.RawFormat != FlexCel.Core.TXlsImgType.Jpeg
				&& transparent != -1);

			// Fast path: with no processing and a source covering the whole image, the bitmap is
			// drawn directly, scaled into rectangleTo.
			if (needsChange == false
                && rectangleFrom.Top == 0 && rectangleFrom.Left == 0 &&
				rectangleFrom.Width == image.Width && rectangleFrom.Height == image.Height)
			{ 
				using var p = CreatePaint();
				G.DrawBitmap(((object)image as TSkiaUIImage).Handle, (SKRect)rectangleTo, SKSamplingOptions.Default, p);
			}
			else
			{
				// Otherwise a copy cropped to rectangleFrom, with the adjustments applied, is
				// drawn and then disposed.
				using (var img = image.GetImageWithAtts(rectangleFrom, transparent, brightness, contrast, gamma, recolor, needsChange))
                {
					using var p = CreatePaint();
					G.DrawBitmap(((object)img as TSkiaUIImage).Handle, (SKRect)rectangleTo, SKSamplingOptions.Default, p);
				}
			}
		}

		#endregion

		#region Drawing Lines

        public override void DrawLineWithoutArrows(FlexCel.Core.TUIPen pen, [FlexCel.Core.byval] double x1, [FlexCel.Core.byval] double y1, [FlexCel.Core.byval] double x2, [FlexCel.Core.byval] double y2)
		{

			// The endpoints go through PointOutside.Check, but the line is drawn whatever it
			// returns.
			PointOutside.Check(ref x1, ref y1);
			PointOutside.Check(ref x2, ref y2);

			if (pen == null) return;

			using (var p = CreatePaint())
			{				
				ApplyPen(p, pen);
				p.IsStroke = true;
                G.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, p);
			}
		}
		#endregion


        /// <summary>
        /// Records whether a clip must be undone and which rectangle, if any, SetClipReplace
        /// applied.
        /// </summary>
        private void SetClipState(bool restoreClip, FlexCelRectangle clipRect)
        {
            this.needsRestoreClip = restoreClip;
            this.oldR = clipRect;
        }
        public override void SetClipIntersect([FlexCel.Core.byval] FlexCelRectangle rect)
        {
            PointOutside.Check(ref rect);
            // Narrows the current clip. oldR becomes Empty, so a later SetClipReplace cannot skip
            // as a repeat.
            G.ClipRect((SKRect)rect, SKClipOperation.Intersect, false);
            SetClipState(true, FlexCelRectangle.Empty);
        }

        public override void SetClipReplace([FlexCel.Core.byval] FlexCelRectangle rect)
        {
            PointOutside.Check(ref rect);
            // Repeating the last SetClipReplace rectangle does nothing.
            if (oldR != FlexCelRectangle.Empty)
                if (oldR == rect) return;

            // Restoring and saving again pops the inner level, dropping the earlier clip along
            // with any rotation or scale applied since, and pushes a fresh copy of the outer
            // state.
            if (needsRestoreClip)
            {
                RestoreState();
                SaveState();
            }
            
            G.ClipRect((SKRect)rect, SKClipOperation.Intersect, false);
            SetClipState(true, rect);
        }

        public override void ResetClip()
        {
            // Without an active clip there is nothing to undo; otherwise the inner save level is
            // popped and pushed again.
            if (!needsRestoreClip) return;
            RestoreState();
            SaveState();
            SetClipState(false, FlexCelRectangle.Empty);
        }
	}
}
