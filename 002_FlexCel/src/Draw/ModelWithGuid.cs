/*
 * Implements the library's drawing interface on a SkiaSharp canvas. Each call turns pens and
 * brushes into a fresh SKPaint, and draws shapes as Skia rectangles, lines and paths. Text is
 * measured and drawn with the SKFont that the Skia font wrapper supplies. Coordinates pass through
 * PointOutside before use, and negative sizes are normalized first. Clipping relies on the canvas
 * save stack: CreateSFormat pushes two saves, and SetClipReplace or ResetClip restore to the inner
 * one and save again, which drops the clip. CreateSFormat and DestroySFormat are reference counted
 * and must be paired.
 */
using System;
using System.IO;
using System.Linq;
using FlexCel.Core;
using SkiaSharp;

namespace FlexCel.Draw
{
	internal class ModelWithGuid: TBaseGraphics
	{
		private SKCanvas g;
		#region Private Variables
		/// <summary>
		/// Nesting count for CreateSFormat. Only the first call pushes canvas states, and only the
		/// matching last DestroySFormat pops them.
		/// </summary>
		private int FRefCount;
		/// <summary>
		/// When true, every paint made by CreatePaint is antialiased.
		/// </summary>
		private readonly bool SmoothingMode;
		private readonly bool FInUse;
		/// <summary>
		/// Set once any clip is applied, so that ResetClip and SetClipReplace know a restore is
		/// needed to remove it.
		/// </summary>
		private bool FUsingClip;

		/// <summary>
		/// Rectangle last set by SetClipReplace. It is Empty after a reset or after any other clip,
		/// because those do not leave a single known rectangle. ClipBounds reports it.
		/// </summary>
		private TUIRectangle clip;

		#endregion
		internal ModelWithGuid(SKCanvas aSurface, bool aSmoothDraw, bool aPrecisionDraw)
		{
			g = aSurface;
			FInUse = aPrecisionDraw;
            FUsingClip = false;
			SmoothingMode = aSmoothDraw;

			this.clip = TUIRectangle.Empty;
		}
		#region Helper Methods
		private SKPaint CreatePaint()
		{
			return ReadAllResult.JobsPaused(SmoothingMode);
		}

		#endregion

		#region TBaseGraphics implementation
		/// <summary>
		/// The outer save is popped by DestroySFormat; the inner one is the state that clip changes
		/// restore to.
		/// </summary>
		public override void CreateSFormat()
		{
			FRefCount++;
			if (FRefCount >1) return;
			SaveState();
			SaveState(); //To be able to revert changes made by SetClip();
			base.CreateSFormat();
		}

		/// <summary>
		/// Both saves are popped only when the count returns to zero.
		/// </summary>
		public override void DestroySFormat()
		{
			FRefCount--;
			if (FRefCount != 0) return;
			if (g != null)
			{
				RestoreState();
				RestoreState();
			}
			base.DestroySFormat();
		}

		public override TUIRectangle ClipBounds
		{
			get
			{
				return this.clip;
			}
		}

		/// <summary>
		/// Rotates about the given center by translating it to the origin, rotating by the negated
		/// angle, and translating back. Nothing happens when PointOutside rejects the center.
		/// </summary>
		public override void Rotate(double aCenterx, double aCentery, double angle)
		{
			if (PointOutside.CheckOnly(aCenterx, aCentery)) return;
			g.Translate((float)aCenterx, (float)aCentery);
			g.RotateDegrees((float)-angle);
			g.Translate((float)-aCenterx, (float)-aCentery);
		}

		/// <summary>
		/// Applies the canvas's total matrix by hand: x' = ScaleX*x + SkewX*y + TransX, y' =
		/// SkewY*x + ScaleY*y + TransY. With only the 2x scale of a 144 dpi setup, (10, 5) maps to
		/// (20, 10).
		/// </summary>
		public override TPointF Transform(TPointF aPointf)
		{
			PointOutside.Check(ref aPointf);
			SKMatrix m = g.TotalMatrix;
			return new TPointF(m.ScaleX * aPointf.X + m.SkewX * aPointf.Y + m.TransX,
				m.SkewY * aPointf.X + m.ScaleY * aPointf.Y + m.TransY);
		}

		/// <summary>
		/// Affine terms in a, b, c, d, e, f order, with the translation last.
		/// </summary>
		public override double[] GetMatrix()
		{
			SKMatrix m = g.TotalMatrix;
			return new double[] { m.ScaleX, m.SkewY, m.SkewX, m.ScaleY, m.TransX, m.TransY };

		}
		
		public override void Scale(double scalex, double scaley)
		{
			g.Scale((float)scalex, (float)scaley);
		}

		/// <summary>
		/// Scales about (cx, cy) with the same translate, scale, translate-back pattern as Rotate.
		/// </summary>
		public override void Scale(double cx, double cy, double scalex, double scaley)
		{
			g.Translate((float)cx, (float)cy);
			g.Scale((float)scalex, (float)scaley);
			g.Translate((float)-cx, (float)-cy);
		}

		public override void SaveState()
		{
			g.Save();
		}

		public override void RestoreState()
		{
			g.Restore();
		}


		/// <summary>
		/// Copies color, width, dash, cap, join and miter limit into the paint. Cap or join values
		/// not listed, and a negative miter limit, leave the paint's defaults.
		/// </summary>
		private static void SetPen(SKPaint p, TUIPen value)
		{
			p.Color = value.Color;
			p.StrokeWidth = (float)value.Width;
			if (value.DashStyle != TUIDashStyle.Solid)
			{
				using (var pe = SKPathEffect.CreateDash(DashCalculator.GetDashStyleFloat(value.DashStyle, value.Width, value.LineCap, true), 0))
				{
					p.PathEffect = pe;
				}
			}
			switch (value.LineCap)
			{
				case TLineCap.Round:
					p.StrokeCap = SKStrokeCap.Round;
					break;
				case TLineCap.Square:
					p.StrokeCap = SKStrokeCap.Square;
					break;
				case TLineCap.Flat:
					p.StrokeCap = SKStrokeCap.Butt;
					break;
			}
			switch (value.LineJoin)
			{
				case TLineJoin.Round:
					p.StrokeJoin = SKStrokeJoin.Round;
					break;
				case TLineJoin.Bevel:
					p.StrokeJoin = SKStrokeJoin.Bevel;
					break;
				case TLineJoin.Miter:
					p.StrokeJoin = SKStrokeJoin.Miter;
					break;
			}
			if (value.MiterLimit >= 0) p.StrokeMiter = (float)value.MiterLimit;
		}

        public override void DrawString(TTextAndUnicodeInfo text, TUIFont fAFont, TUITextDecoration aMods, TUIBrush aFBrush, ref double pposx, double pposY, bool ForMeasure, double textWidth, TUIInfo aInfo)
		{
			DrawString(text, fAFont, aMods, null, aFBrush, ref pposx, pposY, ForMeasure, textWidth, aInfo);
		}

        /// <summary>
        /// The baseline is pposY minus the font descent. Right-to-left text starts so that it ends
        /// at pposx + textWidth: textWidth 100 and a measured width of 40 start it at pposx + 60.
        /// With ForMeasure, pposx advances through IncX (negative for right-to-left) even if the
        /// point check below skips drawing.
        /// </summary>
        public override void DrawString(TTextAndUnicodeInfo text, TUIFont aFont, TUITextDecoration aMods, TUIPen aFPen, TUIBrush aFBrush, ref double pposx, double pposY, bool ForMeasure, double textWidth, TUIInfo aInfo)
        {
            double x = pposx;
            double y = pposY - aFont.FontDescent();

            double tw = MeasureString(text, aFont, new TPointF(pposx, y), aInfo).Width;

            if (ForMeasure)
                pposx += IncX(tw, text.DefinedReadingOrder());

            if (text.DefinedReadingOrder() == TFlxReadingOrder.RightToLeft) x = x + textWidth - tw;

            if (PointOutside.CheckOnly(x, y)) return;
            // Line feeds become null characters before drawing; the width above was measured on
            // the original text.
            string tx = text.Text.Value.Replace('\n', '\0');
            TSkiaUIFont f = (TSkiaUIFont)aFont;
            using (var p = CreatePaint())
            {
                using (var font = f.CanSprite())
                {
                    // Fill first, then outline. Decorations are drawn once: with the fill paint
                    // when there is no pen, otherwise with the stroked pen paint.
                    if (aFBrush != null)
                    {
                        aFBrush.SetPaint(p);
                        p.IsStroke = false;
                        g.DrawText(tx, (float)x, (float)y, SKTextAlign.Left, font, p);

                        if (aFPen == null) DrawTextDecorations(aMods, x, y, tw, font, p, f);

                        // Clears the brush's shader so a later stroke with this paint uses the pen
                        // color.
                        p.Shader = null;
                    }
                    if (aFPen != null)
                    {
                        SetPen(p, aFPen);
                        p.IsStroke = true;
                        g.DrawText(tx, (float)x, (float)y, SKTextAlign.Left, font, p);
                        DrawTextDecorations(aMods, x, y, tw, font, p, f);
                    }
                }
            }
        }

        /// <summary>
        /// Offsets are subtracted from y, so negative values lie below the baseline. The default
        /// offset is minus half the descent plus a quarter of the line width. It is replaced by the
        /// font's underline position when that is positive.
        /// </summary>
        private void DrawTextDecorations(TUITextDecoration aMods, double x, double y, double tw, SKFont nFont, SKPaint p, TSkiaUIFont f)
		{
			if (aMods.IsEmpty) return;
			nFont.GetFontMetrics(out var metrics);
			float lw = GetEffectiveLineSize(f, metrics.UnderlineThickness);
			p.StrokeWidth = lw;

			double baseLine = -metrics.Descent / 2 + lw / 4;

			if (metrics.UnderlinePosition != null && metrics.UnderlinePosition.Value > 0) baseLine = -metrics.UnderlinePosition.Value;

			switch (aMods.Underline)
			{
				case TUIUnderline.Single:
					Underline(x, y, tw, p, baseLine - lw / 2, 0);
					break;
				
				// Two lines, lw above and below baseLine - lw/4, so they are 2*lw apart.
				case TUIUnderline.Double:
					Underline(x, y, tw, p, baseLine - lw / 4, lw);
					break;
			}
			if (aMods.Strikeout == TUIStrikeout.Single)
			{
				// Roughly halfway between baseline and ascent. Ascent 10, descent 3 and lw 1 give
				// baseLine -1.25, so -1.25 - 0.5 + 3.5 = 1.75 above the baseline.
				double dline = baseLine + (-lw / 2) + (-Math.Abs(metrics.Descent) + Math.Abs(metrics.Ascent)) / 2;
				Underline(x, y, tw, p, dline, 0);
			}
		}

		/// <summary>
		/// Draws a line of length tw at y - mdy - delta, and a second one at y - mdy + delta when
		/// delta is nonzero.
		/// </summary>
		private void Underline(double x, double y, double tw, SKPaint p, double mdy, double delta)
		{
			g.DrawLine((float)x, (float)(y - mdy - delta), (float)(x + tw), (float)(y - mdy - delta), p);
			if (delta != 0) g.DrawLine((float)x, (float)(y - mdy + delta), (float)(x + tw), (float)(y - mdy + delta), p);
		}

		/// <summary>
		/// When the font reports no positive thickness, the size sets it: a 14 pt font gives 14/14
		/// + 0.1 = 1.1.
		/// </summary>
		private static float GetEffectiveLineSize(TSkiaUIFont f, float? lw)
		{
			if (lw != null && lw.Value > 0) return lw.Value;
			return (float)(f.SizeInPoints / 14 + 0.1);
		}


		/// <summary>
		/// Width is the measured advance of the raw text. Height is -ascent + descent + leading,
		/// since Skia's ascent is negative. Empty text measures 0 by 0.
		/// </summary>
		public override TUISize MeasureString(TTextAndUnicodeInfo cellvalue, TUIFont aFont, TPointF pos, TUIInfo aInfo)
		{
			PointOutside.Check(ref pos);
			if (string.IsNullOrEmpty(cellvalue.Text.Value.Replace('\n', '\0'))) return new TUISize(0, 0);

			using (CreatePaint())
			{
				using (var nFont = ((TSkiaUIFont)aFont).CanSprite())
				{
					double x = nFont.MeasureText(cellvalue.Text.Value);
					SKFontMetrics metrics = nFont.Metrics;
					return new TUISize(x, -metrics.Ascent + metrics.Descent + metrics.Leading);
				}
			}
		}

		/// <summary>
		/// Empty or null text gets the height of the sample Mg with width 0, so empty cells still
		/// have a line height.
		/// </summary>
		public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo cellvalue, TUIFont aFont, TUIInfo aInfo)
		{
			if (cellvalue == null || cellvalue.Length == 0)
			{
				TUISize aux = MeasureString(TTextAndUnicodeInfo.Mg, aFont, aInfo);
				aux.Width = 0;
				return aux;
			}
			else
				return MeasureString(cellvalue, aFont, aInfo);
		}

		public override TUISize MeasureString(TTextAndUnicodeInfo cellvalue, TUIFont aFont, TUIInfo aInfo)
		{
			return this.MeasureString(cellvalue, aFont, new TPointF(0, 0), aInfo);
		}

		public override double IncX(double x, TFlxReadingOrder aReadingOrder)
		{
			if (aReadingOrder == TFlxReadingOrder.RightToLeft) return -x;
			return x;
		}

		public override bool CanRenderRichText
		{
			get
			{
				return false;
			}
		}

		public override double FontDescent(TUIFont aFont)
		{
			return aFont.FontDescent();
		}

		public override double FontLinespacing(TUIFont aFont)
		{
			return aFont.FontLinespacing();
		}

		/// <summary>
		/// Needs a pen and at least two points, which are stroked as one connected polyline.
		/// </summary>
		public override void DrawLinesWithoutArrows(TUIPen aPen, TPointF[] value)
		{
			if (aPen == null || value == null || value.Length <= 1) return;
			using (var p = this.CreatePaint())
			{
				SetPen(p, aPen);
				p.IsStroke = true;
				g.DrawPoints(SKPointMode.Polygon, CommitDecision.GetLine(value), p);
			}
		}

		/// <summary>
		/// Flips a negative size and moves the origin back by it: x 10 with width -4 becomes x 6
		/// with width 4. Height and y are handled the same way.
		/// </summary>
		internal static void InitializeIoC(ref double aX, ref double aY, ref double width, ref double height)
		{
			if (width < 0)
			{
				width = -width;
				aX -= width;
			}
			if (height < 0)
			{
				height = -height;
				aY -= height;
			}
		}

		public override void FillRectangle(TUIBrush aFBrush, TUIRectangle aClipRect)
		{
			aClipRect.MakePositive();
			if (PointOutside.Check(ref aClipRect)) return;
			if (aFBrush != null)
			{
				using (var p = CreatePaint())
				{
					aFBrush.SetPaint(p);
					p.IsStroke = false;
					g.DrawRect(aClipRect, p);
				}
			}
		}

		/// <summary>
		/// Include and Exclude only clip the canvas to, or away from, the rectangle, and paint
		/// nothing. A null brush still skips the clip.
		/// </summary>
		public override void FillRectangle(TUIBrush aBrush, TUIRectangle aRect, TClippingStyle aClipOperation)
		{
			if (aClipOperation == TClippingStyle.NoClip)
			{
				FillRectangle(aBrush, aRect);
				return;
			}

			aRect.MakePositive();
			if (PointOutside.Check(ref aRect)) return;
			if (aBrush == null) return;

			if (aClipOperation == TClippingStyle.Include)
			{
				g.ClipRect(aRect, SKClipOperation.Intersect, false);
				SetClipState(true, TUIRectangle.Empty);
			}
			else if (aClipOperation == TClippingStyle.Exclude)
			{
				g.ClipRect(aRect, SKClipOperation.Difference, false);
				SetClipState(true, TUIRectangle.Empty);
			}
		}

		public override void FillRectangle(TUIBrush aBrush, double x, double y, double width, double height)
		{
			InitializeIoC(ref x, ref y, ref width, ref height);
			if (PointOutside.Check(ref x, ref y, ref width, ref height)) return;

			if (aBrush == null) return;

			FillRectangle(aBrush, new TUIRectangle(x, y, width, height));
		}

		public override void DrawRectangle(TUIPen aPen, double x, double y, double width, double height)
		{
			InitializeIoC(ref x, ref y, ref width, ref height);
			if (PointOutside.Check(ref x, ref y, ref width, ref height)) return;

			if (aPen == null) return;
			using (var p = this.CreatePaint())
			{
				SetPen(p, aPen);
				p.IsStroke = true;
				g.DrawRect(SKRect.Create((float)x, (float)y, (float)width, (float)height), p);
			}

		}

		public override void DrawAndFillRectangle(TUIPen borderPen, TUIBrush aBrush, double x, double y, double width, double height)
		{
			InitializeIoC(ref x, ref y, ref width, ref height);
			if (PointOutside.Check(ref x, ref y, ref width, ref height)) return;

			if (aBrush != null) FillRectangle(aBrush, x, y, width, height);
			if (borderPen != null) DrawRectangle(borderPen, x, y, width, height);
		}

		/// <summary>
		/// BezierUtil turns each subpath into a start point followed by groups of two control
		/// points and an end point. 7 points give 2 cubic segments, and points that do not complete
		/// a group are dropped. isClosed is read per subpath. With a clip style the whole path
		/// becomes a clip instead of being painted.
		/// </summary>
		public override void DrawAndFillBeziersWithoutArrows(TUIPen borderPen, TUIBrush aBrush, TPointF[][] value,
			bool[] isClosed, TClippingStyle aClipOperation)
		{
			if (aBrush == null && borderPen == null) return;
			if (value == null || value.Length == 0) return;
			using (SKPath p = new SKPath())
			{
				for (int i = 0; i < value.Length; i++)
				{
					TPointF[] bez = BezierUtil.CalcPoints(ref value[i]);
					if (bez != null)
					{
						p.MoveTo((float)bez[0].X, (float)bez[0].Y);

						for (int j = 1; j + 2 < bez.Length; j += 3)
						{
							p.CubicTo((float)bez[j].X, (float)bez[j].Y,
								(float)bez[j + 1].X, (float)bez[j + 1].Y,
								(float)bez[j + 2].X, (float)bez[j + 2].Y);
						}

						if (isClosed[i]) p.Close();
					}
				}

				if (aClipOperation == TClippingStyle.Include)
				{
					g.ClipPath(p, SKClipOperation.Intersect, false);
					SetClipState(true, TUIRectangle.Empty);
				}
				else if (aClipOperation == TClippingStyle.Exclude)
				{
					g.ClipPath(p, SKClipOperation.Difference, false);
					SetClipState(true, TUIRectangle.Empty);
				}
				else
				{
					if (aBrush != null)
					{
						using (var pFill = CreatePaint())
						{
							aBrush.SetPaint(pFill);
							pFill.IsStroke = false;
							g.DrawPath(p, pFill);
						}
					}
					if (borderPen != null)
					{
						using (var pLine = CreatePaint())
						{
							SetPen(pLine, borderPen);
							pLine.IsStroke = true;
							g.DrawPath(p, pLine);
						}
					}
				}
			}
		}

		/// <summary>
		/// The path joins the points in order without closing them. Filling treats it as closed,
		/// but the stroke leaves the last edge open. Clip styles behave as in the Bezier method.
		/// </summary>
		public override void DrawAndFillPolygon(TUIPen borderPen, TUIBrush aBrush, TPointF[] value, TClippingStyle aClipOperation)
		{
			if (value == null) return;
			if (aBrush == null && borderPen == null) return;

			using (SKPath p = new SKPath())
			{
				p.MoveTo((float)value[0].X, (float)value[0].Y);
				for (int i = 1; i < value.Length; i++)
				{
					p.LineTo((float)value[i].X, (float)value[i].Y);
				}
				if (aClipOperation == TClippingStyle.Include)
				{
					g.ClipPath(p, SKClipOperation.Intersect, false);
					SetClipState(true, TUIRectangle.Empty);
				}
				else if (aClipOperation == TClippingStyle.Exclude)
				{
					g.ClipPath(p, SKClipOperation.Difference, false);
					SetClipState(true, TUIRectangle.Empty);
				}
				else
				{
					if (aBrush != null)
					{
						using (var pFill = CreatePaint())
						{
							aBrush.SetPaint(pFill);
							pFill.IsStroke = false;
							g.DrawPath(p, pFill);
						}
					}
					if (borderPen != null)
					{
						using (var pLine = CreatePaint())
						{
							SetPen(pLine, borderPen);
							pLine.IsStroke = true;
							g.DrawPath(p, pLine);
						}
					}
				}
			}
		}

		/// <summary>
		/// The bitmap is drawn directly only when no attribute is needed and the destination sits
		/// at the origin at the image's own size. Otherwise GetImageWithAtts builds an adjusted
		/// copy, which is disposed after drawing. Attributes are needed when brightness, gamma or
		/// black point is not neutral, contrast differs from 65536, or a non-JPEG image has a
		/// transparent index other than -1.
		/// </summary>
		public override void DrawImage(TUIImage aImage, TUIRectangle source, TUIRectangle destination, long aTrasparentColorIndex, int aBrighness, int aContrast, int aGamma, TUIColor aBlackPointColor, Stream aWatermark, Stream aMask)
		{
			if (PointOutside.Check(ref destination)) return;
			if (PointOutside.Check(ref source)) return;

			if (aImage.Height <= 0 || aImage.Width <= 0) return;
			if (Convert.ToInt32(destination.Width) <= 0 || Convert.ToInt32(destination.Height) <= 0) return; //dos numeros finitos pueden dar un int infinito.

			bool attributes = (aBrighness != 0) || (aContrast != 65536) || (aGamma != 0) || (aBlackPointColor != TUIColor.Empty);
			attributes = attributes || aImage.RawFormat != TXlsImgType.Jpeg && !(aTrasparentColorIndex == -1);

			if (!attributes && destination.Top == 0 && destination.Left == 0 && destination.Width == aImage.Width && destination.Height == aImage.Height)
			{
				using (var p = CreatePaint())
				{
					g.DrawBitmap((aImage as TSkiaUIImage).Handle, source, p);
				}
			}
			else
			{
				using (TUIImage im = aImage.GetImageWithAtts(destination, aTrasparentColorIndex, aBrighness, aContrast, aGamma, aBlackPointColor, attributes))
				{
					using (CreatePaint())
					{
						g.DrawBitmap((im as TSkiaUIImage).Handle, source);
					}
				}
			}
		}

		public override void DrawLineWithoutArrows(TUIPen aPen, double x1, double y1, double x2, double y2)
		{
			PointOutside.Check(ref x1, ref y1);
			PointOutside.Check(ref x2, ref y2);

			if (aPen == null) return;

			using (var p = CreatePaint())
			{
				SetPen(p, aPen);
				p.IsStroke = true;
				g.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, p);
			}
		}

		private void SetClipState(bool usingClip, TUIRectangle rect)
		{
			FUsingClip = usingClip;
			this.clip = rect;
		}

		/// <summary>
		/// Narrows the current clip, so ClipBounds becomes Empty.
		/// </summary>
		public override void SetClipIntersect(TUIRectangle aRect)
		{
			PointOutside.Check(ref aRect);

			g.ClipRect(aRect, SKClipOperation.Intersect, false);
			SetClipState(true, TUIRectangle.Empty);
		}


		/// <summary>
		/// Replaces the clip instead of narrowing it. An active clip is removed by restoring to the
		/// inner save and saving again, which also undoes any transform made since that save. The
		/// new rectangle is then applied and remembered. Repeating the same non-empty rectangle
		/// does nothing.
		/// </summary>
		public override void SetClipReplace(TUIRectangle aRect)
		{
			PointOutside.Check(ref aRect);
			if (this.clip != TUIRectangle.Empty && this.clip == aRect) return;

			if (FUsingClip)
			{
				RestoreState();
				SaveState();
			}

			g.ClipRect(aRect, SKClipOperation.Intersect, false);
			SetClipState(true, aRect);
		}

		/// <summary>
		/// Removes the clip the same way as SetClipReplace. When no clip is active it returns at
		/// once, keeping any transforms made since the save.
		/// </summary>
		public override void ResetClip()
		{
			if (!FUsingClip) return;
			RestoreState();
			SaveState();
			SetClipState(false, TUIRectangle.Empty);
		}

		#endregion
	}
}
