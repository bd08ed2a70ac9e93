/*
 * Implements the drawing surface for rendering on an Android Canvas: lines, rectangles, polygons,
 * Bézier paths, text and bitmaps are drawn with a short-lived Paint built from the given pen or
 * brush. A parallel affine matrix is kept in step with every canvas transform, so that Transform
 * and GetMatrix can report the current mapping without reading it back from the canvas.
 * CreateSFormat and DestroySFormat bracket a drawing session; they push and pop two saved states,
 * and clipping relies on those states. ResetClip and SetClipReplace remove a clip by restoring the
 * top saved state and saving it again, so they need an open session.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using Android.Graphics;
using Android.Text;
using System.Collections;
using System.Diagnostics;
using FlexCel.Render;

namespace FlexCel.Draw
{
	internal class DroidGraphics: TBaseGraphics
	{
		#region Private variables
		/// <summary>
		/// Target surface; set to null by ReleaseGraphics, after which DestroySFormat skips its
		/// canvas restores.
		/// </summary>
		private Android.Graphics.Canvas Canvas;
		/// <summary>
		/// Nesting depth of CreateSFormat calls; only the outermost call and its matching
		/// DestroySFormat touch the canvas state.
		/// </summary>
		private int SFormatCount;
		private bool AntiAlias;
		private bool NeedsDisposeCanvas;
		/// <summary>
		/// Base flags for every shape Paint: bitmap filtering always, and anti-aliasing only when
		/// requested. Text paints build their own flags in TDroidUIFont.CreatePaint.
		/// </summary>
		private Android.Graphics.PaintFlags PFlags;

		/// <summary>
		/// True while a clip is active that ResetClip or SetClipReplace must undo through a state
		/// restore.
		/// </summary>
		private bool Clipped;
		/// <summary>
		/// Holds the rectangle from the last SetClipReplace, or Empty when the clip came from any
		/// other call or is not a single known rectangle.
		/// </summary>
		private TUIRectangle ClipRect;


		/// <summary>
		/// Six-element affine matrix that starts as identity {1,0,0,1,0,0} and is updated alongside
		/// each Canvas.Translate, Rotate and Scale.
		/// </summary>
		private double[] DrawingMatrix;
		/// <summary>
		/// Matrix snapshots pushed and popped together with Canvas.Save and Canvas.Restore, so each
		/// canvas restore also brings back its matrix.
		/// </summary>
		private readonly Stack<double[]> State = new Stack<double[]>();
		#endregion

		#region Constructors
		internal DroidGraphics(Android.Graphics.Canvas aCanvas, bool aAntialias, bool aNeedsDisposeCanvas)
		{
			Canvas = aCanvas;
			NeedsDisposeCanvas = aNeedsDisposeCanvas;
			Clipped = false;

			AntiAlias = aAntialias;
			ClipRect = TUIRectangle.Empty;
			PFlags = Android.Graphics.PaintFlags.FilterBitmap;
			if (aAntialias) 
			{
				PFlags |= Android.Graphics.PaintFlags.AntiAlias;
			}
			DrawingMatrix = new double[]{1, 0, 0, 1, 0, 0};
		}

		#endregion

		/// <summary>
		/// Disposes the canvas only when this object owns it. Nulling the field makes a second call
		/// do nothing.
		/// </summary>
		public void ReleaseGraphics()
		{
			if (Canvas != null)
			{
				if (NeedsDisposeCanvas) 
				{
					Canvas.Dispose();
				}

				Canvas = null;
			}
		}

		public override void CreateSFormat()
		{
			// The checked block makes an overflow of the counter throw instead of wrapping.
			checked
			{
				++SFormatCount;
				if (SFormatCount > 1) return;

				// Each outermost session starts from identity, whatever transforms a previous
				// session left behind.
				DrawingMatrix = new double[]{1, 0, 0, 1, 0, 0};

				// Two saves: DestroySFormat pops both. ResetClip and SetClipReplace restore and
				// re-save only the top one, so they stay inside the session and never unwind past
				// it.
				SaveState();
				SaveState();
				base.CreateSFormat();
			}
		}

		public override void DestroySFormat()
		{
			checked
			{
				--SFormatCount;
				if (SFormatCount != 0) return;

				// After ReleaseGraphics there is no canvas to restore, so only the counter and the
				// base class are updated.
				if (Canvas != null)
				{
					RestoreState();
					RestoreState();
					SetClipped(false, TUIRectangle.Empty);
				}

				base.DestroySFormat();
			}
		}


		public override TUIRectangle ClipBounds
		{
			get {return ClipRect;}
		}

		/// <summary>
		/// Rotates about (x, y) by translating there, rotating and translating back. The canvas
		/// gets -Alpha while the matrix uses the cosine and sine of Alpha. For Alpha = 90, rad =
		/// π/2, so r1 = 0 and r2 = 1.
		/// </summary>
		public override void Rotate(double x, double y, double Alpha)
		{
			if (PointOutside.CheckOnly(x, y)) return;

			Canvas.Translate((float)x, (float)y);
			Canvas.Rotate((float)(-Alpha));
			Canvas.Translate((float)-x, (float)-y);

			double rad = (Alpha * Math.PI) / 180.0;
			double r1 = Math.Cos(rad);
			double r2 = Math.Sin(rad);

			TranslateMatrix(ref DrawingMatrix, x, y);
			RotateMatrix(ref DrawingMatrix, r1, r2);
			TranslateMatrix(ref DrawingMatrix, -x, -y);
			
		}

		public override void Scale(double xScale, double yScale)
		{
			Canvas.Scale((float)xScale, (float)yScale);

			ScaleMatrix(ref DrawingMatrix, xScale, yScale);
		}

		/// <summary>
		/// Scales about (x, y) rather than the origin. The same translate, scale, translate-back
		/// sequence is applied to the canvas and to the matrix.
		/// </summary>
		public override void Scale(double x, double y, double xScale, double yScale)
		{
			Canvas.Translate((float)x, (float)y);
			Canvas.Scale((float)xScale, (float)yScale);
			Canvas.Translate((float)-x, (float)-y);

			TranslateMatrix(ref DrawingMatrix, x, y);
			ScaleMatrix(ref DrawingMatrix, xScale, yScale);
			TranslateMatrix(ref DrawingMatrix, -x, -y);

		}


		public override TPointF Transform([byval] TPointF p)
		{
			PointOutside.Check(ref p);
			return Transform(p, DrawingMatrix);
		}

		/// <summary>
		/// Returns a copy, so callers and the State stack never share the live array.
		/// </summary>
		public override double[] GetMatrix()
		{
			return (double[]) DrawingMatrix.Clone();
		}

		/// <summary>
		/// Pushes the canvas state and the matrix together. RestoreState must be called once for
		/// each call, or the two stacks fall out of step.
		/// </summary>
		public override void SaveState()
		{
			Canvas.Save();
			State.Push(GetMatrix());
		}

		public override void RestoreState()
		{
			Canvas.Restore();
			DrawingMatrix = State.Pop();
		}

		#region Helper Functions

		/// <summary>
		/// Copies colour, width, dash pattern, cap and join from the pen. Cap or join values other
		/// than the three listed leave the Paint's own setting. A negative MiterLimit, the
		/// TDroidUIPen default of -1, keeps the Paint's miter.
		/// </summary>
		void SelectPen(Android.Graphics.Paint pnt, TUIPen aPen)
		{
			pnt.Color = (Android.Graphics.Color)aPen.Color;
			pnt.StrokeWidth = (float)aPen.Width;

			if (aPen.DashStyle != TUIDashStyle.Solid)
			{
				var dashes = DashCalculator.GetDashStyleFloat(aPen.DashStyle, aPen.Width, aPen.LineCap, true);
				using (var pathEffect = new DashPathEffect(dashes, 0))
				{
					pnt.SetPathEffect(pathEffect);
				}
			}

			switch(aPen.LineCap)
			{
				case TLineCap.Round: pnt.StrokeCap = Android.Graphics.Paint.Cap.Round; break;
				case TLineCap.Square: pnt.StrokeCap = Android.Graphics.Paint.Cap.Square; break;
				case TLineCap.Flat: pnt.StrokeCap = Android.Graphics.Paint.Cap.Butt; break;
			}

			switch(aPen.LineJoin)
			{
				case TLineJoin.Round: pnt.StrokeJoin = Android.Graphics.Paint.Join.Round; break;
				case TLineJoin.Bevel: pnt.StrokeJoin = Android.Graphics.Paint.Join.Bevel; break;
				case TLineJoin.Miter: pnt.StrokeJoin = Android.Graphics.Paint.Join.Miter; break;
			}

			if (aPen.MiterLimit >= 0) pnt.StrokeMiter = (float)aPen.MiterLimit;


		}


		#endregion

		public override bool CanRenderRichText
		{
			get {return false;}
		}

		public override void DrawString(TTextAndUnicodeInfo Text, TUIFont aFont, TUITextDecoration aTextDecoration, TUIBrush aBrush, ref double x, double y, bool needsToIncX, double xExtent, TUIInfo UIInfo)
		{
			DrawString(Text, aFont, aTextDecoration, null, aBrush, ref x, y, needsToIncX, xExtent, UIInfo);
		}

		/// <summary>
		/// Draws at xx. x is only the running pen position that the caller gets back. For
		/// right-to-left text, xx is moved so that the text ends at x + xExtent. Example: x = 10,
		/// xExtent = 100, width 30 gives xx = 80, and with needsToIncX x becomes -20.
		/// </summary>
		public override void DrawString(TTextAndUnicodeInfo Text, TUIFont aFont, TUITextDecoration aTextDecoration, TUIPen aPen, TUIBrush aBrush, ref double x, double y, bool needsToIncX, double xExtent, TUIInfo UIInfo)
		{
			double xx = x;

			var size = MeasureString(Text, aFont, new TPointF(x, y), UIInfo);
			double textWidth = size.Width;

			if (needsToIncX) x += IncX(textWidth, Text.DefinedReadingOrder());
			if (Text.DefinedReadingOrder() == TFlxReadingOrder.RightToLeft) xx += xExtent - textWidth;

			if (PointOutside.CheckOnly(xx, y)) return;

			// Line breaks are removed before drawing, while MeasureString turns them into spaces,
			// so the measured width can include characters that are not drawn.
			string st = Text.Text.Value.Replace("\n", "");
            using (Paint pnt = ((TDroidUIFont)aFont).CreatePaint(AntiAlias, aTextDecoration))
            {
                if (aBrush != null)
                {
                    // The fill pass runs first so that a pen outline is stroked over it. The
                    // shader is then cleared so the stroke pass paints with the pen colour only.
                    aBrush.SetPaint(pnt);
                    pnt.SetStyle(Paint.Style.Fill);
                    Canvas.DrawText(st, (float)xx, (float)y, pnt);
                    pnt.SetShader(null);
                }

                if (aPen != null)
                {
                    SelectPen(pnt, aPen);
                    pnt.SetStyle(Paint.Style.Stroke);
                    Canvas.DrawText(st, (float)xx, (float)y, pnt);
                }
            }
		}

		/// <summary>
		/// Width is the advance from MeasureText. Height is the tight bounds of the glyphs actually
		/// present, so it varies with the characters. The point is only checked and does not affect
		/// the result.
		/// </summary>
		public override TUISize MeasureString(TTextAndUnicodeInfo Text, TUIFont aFont, TPointF p, TUIInfo UIInfo)
		{
			PointOutside.Check(ref p);

			string st = Text.Text.Value.Replace('\n',' ');

			if (string.IsNullOrEmpty(st)) return new TUISize(0,0);

            using (Paint pnt = ((TDroidUIFont)aFont).CreatePaint(AntiAlias, new TUITextDecoration()))
            {
                Rect r = new Rect();
                pnt.GetTextBounds(st, 0, st.Length, r);

                return new TUISize(pnt.MeasureText(st), r.Height());
            }

		}


		/// <summary>
		/// For empty or null text, measures the TTextAndUnicodeInfo.Mg sample and zeroes its width,
		/// so an empty line still has a line height.
		/// </summary>
		public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo Text, TUIFont aFont, TUIInfo UIInfo)
		{
			if (Text == null || Text.Length == 0) 
			{
				TUISize ize = MeasureString(TTextAndUnicodeInfo.Mg, aFont, UIInfo); 
				ize.Width = 0;
				return ize;
			}
			return MeasureString(Text, aFont, UIInfo);
		}

		public override TUISize MeasureString(TTextAndUnicodeInfo Text, TUIFont aFont, TUIInfo UIInfo)
		{
			return MeasureString(Text, aFont, new TPointF(0, 0), UIInfo);			
		}

		/// <summary>
		/// Returns te amount by which to increment x after an string has been drawn.
		/// </summary>
		/// <param name="tw">The result of MeasureString.regions[0].MeasureWidht.</param>
		/// <param name="aReadingOrder">The reading order of the string.</param>
		public override double IncX(double tw, TFlxReadingOrder aReadingOrder)
		{
			if (aReadingOrder == TFlxReadingOrder.RightToLeft) return -tw;
			return tw;
		}

		public override double FontDescent(TUIFont aFont)
		{
			return aFont.FontDescent();
		}

		public override double FontLinespacing(TUIFont aFont)
		{
			return aFont.FontLinespacing();
		}

		public override void DrawLinesWithoutArrows(TUIPen aPen, TPointF[] points)
		{
			// At least two points are needed. ToFloats turns n points into n-1 segments for
			// Canvas.DrawLines, which draws each four-float group as its own segment; together
			// they form a connected polyline.
			if (aPen == null || points == null || points.Length <= 1) return;

            using (Paint pnt = new Paint(PFlags))
            {
                SelectPen(pnt, aPen);
                pnt.SetStyle(Paint.Style.Stroke);
                Canvas.DrawLines(DroidUtils.ToFloats(points), pnt);
            }
        }

		/// <summary>
		/// Turns a negative extent into a positive one anchored at the opposite edge. Example: x =
		/// 10, width = -4 becomes x = 6, width = 4.
		/// </summary>
		internal static void FixRect(ref double x, ref double y, ref double width, ref double height)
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

		public override void FillRectangle(TUIBrush b, [byval] TUIRectangle rect)
		{
			rect.MakePositive();

            if (PointOutside.Check(ref rect)) return;

			if (b != null)
			{                
                using (Paint paint = new Paint(PFlags))
                {
                    b.SetPaint(paint);
                    paint.SetStyle(Paint.Style.Fill);
                    Canvas.DrawRect((RectF)rect, paint);
                }
            }
		}

		/// <summary>
		/// Only TClippingStyle.None paints. Include and Exclude only narrow the canvas clip to, or
		/// outside, the rectangle, and a null brush returns before any clipping.
		/// </summary>
		public override void FillRectangle(TUIBrush b, [byval] TUIRectangle rect, TClippingStyle clippingStyle)
		{
			switch (clippingStyle)
			{
				case TClippingStyle.None:
					FillRectangle(b, rect);
					return;
			}

			rect.MakePositive();

			if (PointOutside.Check(ref rect)) return;

			if (b == null) return;

			switch (clippingStyle)
			{
				case TClippingStyle.Include:
					Canvas.ClipRect((RectF)rect);
					// The clip shape is not stored, so SetClipReplace can never skip its next call
					// as a repeat, and ResetClip will undo this clip.
					SetClipped(true, TUIRectangle.Empty);
					break;

				case TClippingStyle.Exclude:
					Canvas.ClipOutRect((RectF)rect);
					SetClipped(true, TUIRectangle.Empty);
					break;

			}

		}



		public override void FillRectangle(TUIBrush b, [byval] double x1, [byval] double y1, [byval] double width, [byval] double height)
		{
			FixRect(ref x1, ref y1, ref width, ref height);

			if (PointOutside.Check(ref x1, ref y1, ref width, ref height)) return;

			if (b == null) return;

			FillRectangle(b, new TUIRectangle(x1, y1, width, height));
		}


		public override  void DrawRectangle(TUIPen pen, [byval] double x, [byval] double y, [byval] double width, [byval] double height)
		{
			FixRect(ref x, ref y, ref width, ref height);

			if (PointOutside.Check(ref x, ref y, ref width, ref height)) return;

			if (pen == null) return;

            using (Paint pnt = new Paint(PFlags))
            {
                SelectPen(pnt, pen);
                pnt.SetStyle(Paint.Style.Stroke);
                Canvas.DrawRect((float)x, (float)y, (float)(x + width), (float)(y + height), pnt);
            }

		}


		/// <summary>
		/// The rectangle is filled before it is outlined, so the stroke stays visible on top. The
		/// values are already normalised, so the FixRect inside each callee has nothing to change.
		/// </summary>
		public override  void DrawAndFillRectangle(TUIPen pen, TUIBrush b, [byval] double x, [byval] double y, [byval] double width, [byval] double height)
		{
			FixRect(ref x, ref y, ref width, ref height);

			if (PointOutside.Check(ref x, ref y, ref width, ref height)) return;

			if( b != null)
			{
				FillRectangle(b, x, y, width, height);
			}

			if (pen != null)
			{
				DrawRectangle(pen, x, y, width, height);
			}
		}

		public override void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] closePath, TClippingStyle clippingStyle)
		{
			if (brush == null && pen == null) return;
            if (points == null || points.Length == 0) return;

            using (Path p = new Path())
            {
                for (int j = 0; j < points.Length; j++)
                {
                    // CalcPoints gives a start point followed by groups of three cubic control
                    // points, or null to skip that subpath. closePath must have an entry for every
                    // subpath index.
                    TPointF[] bz = BezierUtil.CalcPoints(ref points[j]);
                    if (bz == null) continue;

                    p.MoveTo((float)bz[0].X, (float)bz[0].Y);
                    // Any trailing group of fewer than three points is ignored. Example: 7 points
                    // give curves at i = 1 and i = 4.
                    for (int i = 1; i + 2 < bz.Length; i += 3)
                    {
                        checked
                        {
                            p.CubicTo((float)bz[i].X, (float)bz[i].Y, (float)bz[i + 1].X, (float)bz[i + 1].Y, (float)bz[i + 2].X, (float)bz[i + 2].Y);
                        }
                    }

                    if (closePath[j]) p.Close();
                }

                // With Include or Exclude the path becomes a clip and nothing is painted. Only the
                // default style fills and strokes.
                switch (clippingStyle)
                {
                    case TClippingStyle.Include:
                        Canvas.ClipPath(p);
                        SetClipped(true, TUIRectangle.Empty);
                        break;


                    case TClippingStyle.Exclude:
                        Canvas.ClipOutPath(p);
                        SetClipped(true, TUIRectangle.Empty);
                        break;

                    default:
                        if (brush != null)
                        {
                            using (Paint paint = new Paint(PFlags))
                            {
                                brush.SetPaint(paint);
                                paint.SetStyle(Paint.Style.Fill);
                                Canvas.DrawPath(p, paint);
                            }
                        }

                        if (pen != null)
                        {
                            using (Paint paint = new Paint(PFlags))
                            {
                                SelectPen(paint, pen);
                                paint.SetStyle(Paint.Style.Stroke);
                                Canvas.DrawPath(p, paint);
                            }
                        }

                        break;
                }
            }
        }

		/// <summary>
		/// Builds a single polygon that is always closed. It is used as a clip or filled and
		/// stroked in the same way as the Bézier paths above.
		/// </summary>
		public override void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
		{
			if (points == null || points.Length == 0) return;
			if (brush == null && pen == null) return;

            using (Path p = new Path())
            {
                p.MoveTo((float)points[0].X, (float)points[0].Y);

                for (int i = 1; i < points.Length; i++)
                {
                    p.LineTo((float)points[i].X, (float)points[i].Y);
                }
                p.Close();

                switch (clippingStyle)
                {
                    case TClippingStyle.Include:
                        Canvas.ClipPath(p);
                        SetClipped(true, TUIRectangle.Empty);
                        break;


                    case TClippingStyle.Exclude:
                        Canvas.ClipOutPath(p);
                        SetClipped(true, TUIRectangle.Empty);
                        break;

                    default:
                        if (brush != null)
                        {
                            using (Paint paint = new Paint(PFlags))
                            {
                                brush.SetPaint(paint);
                                paint.SetStyle(Paint.Style.Fill);
                                Canvas.DrawPath(p, paint);
                            }
                        }

                        if (pen != null)
                        {
                            using (Paint paint = new Paint(PFlags))
                            {
                                SelectPen(paint, pen);
                                paint.SetStyle(Paint.Style.Stroke);
                                Canvas.DrawPath(p, paint);
                            }
                        }


                        break;
                }
            }
        }

		public override  void DrawImage(TUIImage image, [byval]  TUIRectangle destRect, [byval]  TUIRectangle srcRect, Int64 transparentColor, int brightness, int contrast, int gamma, TUIColor shadowColor, System.IO.Stream imgData, System.IO.Stream imgDataAlt) 
		{
            if (PointOutside.Check(ref srcRect)) return;
			if (PointOutside.Check(ref destRect)) return;

			if (image.Height<=0 || image.Width<=0)
			{
				Debug.Assert(false, "Image area should be >0");
				return;
			}

			// Convert.ToInt32 rounds, so a source width of 0.4 becomes 0 and is rejected.
			if (Convert.ToInt32(srcRect.Width)<=0 || Convert.ToInt32(srcRect.Height)<=0) 
			{
				Debug.Assert(false, "Source area should be >0");
				return;
			}


			// 65536 is treated as the neutral contrast. A transparent colour only forces
			// processing for non-JPEG images, and -1 means that no colour is transparent.
			bool needsTransform = (brightness != 0 || contrast!=65536 || gamma !=0 || shadowColor != TUIColor.Empty);
			needsTransform  |= image.RawFormat != TXlsImgType.Jpeg && !(transparentColor == -1);

			// Fast path: with no colour work and a source covering the whole image, the native
			// bitmap is scaled straight into destRect.
			if (!needsTransform && srcRect.Top==0 && srcRect.Left==0 && srcRect.Width == image.Width && srcRect.Height == image.Height)
			{
                Canvas.DrawBitmap(((TDroidUIImage)image).Handle, null, (RectF)destRect, null);
                return;
            }

            

			// Otherwise a cropped or adjusted temporary image is built and disposed as soon as it
			// has been drawn.
			using (var img = image.GetImageWithAtts(srcRect, transparentColor, brightness, contrast, gamma, shadowColor, needsTransform))
			{
                Canvas.DrawBitmap(((TDroidUIImage)img).Handle, null, (RectF)destRect, null);
            }
		}

		public override  void DrawLineWithoutArrows(TUIPen aPen, [byval]  double x1, [byval]  double y1, [byval]  double x2, [byval]  double y2)
		{
			PointOutside.Check(ref x1, ref y1); 
			PointOutside.Check(ref x2, ref y2);

			if (aPen == null) return;

            using (Paint pnt = new Paint(PFlags))
            {
                SelectPen(pnt, aPen);
                pnt.SetStyle(Paint.Style.Stroke);
                Canvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, pnt);
            }

		}

		private void SetClipped(bool clipState, TUIRectangle r)
		{
			Clipped = clipState;
			ClipRect = r;
		}

		/// <summary>
		/// Intersects with whatever clip is already on the canvas. ClipRect is set to Empty because
		/// the resulting region is not a single known rectangle.
		/// </summary>
		public override void SetClipIntersect([byval] TUIRectangle rect)
		{
			PointOutside.Check(ref rect);

			Canvas.ClipRect((RectF)rect);
			SetClipped(true, TUIRectangle.Empty);
		}

		public override void SetClipReplace([byval]  TUIRectangle rect)
		{
			PointOutside.Check(ref rect);

			// Skips work when the same rectangle was the last one set by this method.
			if (ClipRect != TUIRectangle.Empty && ClipRect == rect) return;

			// Restoring and re-saving the top state drops the previous clip, and also any
			// transforms made since that save, before the new rectangle is applied. Without an
			// open CreateSFormat session the state stack may be empty, and the pop would throw.
			if (Clipped) 
			{
				RestoreState();
				SaveState();
			}

			Canvas.ClipRect((RectF)rect);
			SetClipped(true, rect);

		}

		/// <summary>
		/// Removes the clip with the same restore and re-save used by SetClipReplace, so transforms
		/// applied after the last saved state are discarded too.
		/// </summary>
		public override void ResetClip()
		{
			if (!Clipped) return;
			RestoreState();
			SaveState();
			SetClipped(false, TUIRectangle.Empty);

		}
	}
}
