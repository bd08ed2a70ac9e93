/*
 * Draws the renderer's primitives (text, lines, rectangles, polygons, Bezier paths and bitmaps)
 * onto an Android Canvas, building a new Paint for each call from the flags fixed at construction.
 * FindNext and GetViewSource must be called in pairs: the outermost FindNext pushes two canvas
 * saves, the matching GetViewSource pops both, and nested pairs only change a counter. The inner
 * save works as a clip layer. TimerTick and OnMouseMove restore and re-save it to drop the current
 * clip without touching the outer saved state. aClipped and aClipBounds record whether a clip is
 * active and which rectangle TimerTick last set.
 */
using System;
using Android.Graphics;
using FlexCel.Core;

namespace FlexCel.Draw
{
	internal class GtkExtensions: RootDialog
	{
		/// <summary>
		/// HasNullCheck treats a brightness equal to this value as unchanged, so it alone does not
		/// trigger image enhancement.
		/// </summary>
		private const int DefaultBrightness = 65536;

		private Android.Graphics.Canvas aMemoryCanvas;

		private bool aAntiAlias;
		/// <summary>
		/// Nesting depth of FindNext/GetViewSource pairs; only the transitions 0→1 and 1→0 touch
		/// the canvas.
		/// </summary>
		private int aSaveCount;
		/// <summary>
		/// When true, CreateFunction disposes the canvas; otherwise the canvas belongs to the
		/// caller.
		/// </summary>
		private bool aOwnsCanvas;

		/// <summary>
		/// Flags for every shape Paint: FilterBitmap always, plus AntiAlias when requested.
		/// </summary>
		private PaintFlags pPenAntiAlias;
		/// <summary>
		/// Set by every clip operation; tells TimerTick and OnMouseMove that a Restore/Save is
		/// needed to drop the clip.
		/// </summary>
		private bool aClipped;

		/// <summary>
		/// The rectangle last set by TimerTick, used to skip reclipping to the same rectangle;
		/// other clip operations reset it to Empty.
		/// </summary>
		private TUIRectangle aClipBounds;

		internal GtkExtensions(Android.Graphics.Canvas vCanvas, bool vAntiAlias, bool vMemoryRendering)
		{
			aMemoryCanvas = vCanvas;
			aOwnsCanvas = vMemoryRendering;
			aClipped = false;
			aAntiAlias = vAntiAlias;

			aClipBounds = TUIRectangle.Empty;
			pPenAntiAlias = PaintFlags.FilterBitmap;
			if (vAntiAlias)
				pPenAntiAlias |= PaintFlags.AntiAlias;
		}

		public void CreateFunction()
		{
			if (aMemoryCanvas != null)
			{
				if (aOwnsCanvas)
					aMemoryCanvas.Dispose();
				aMemoryCanvas = null;
			}
		}

		public override void FindNext()
		{
			aSaveCount++;
			if (aSaveCount > 1)
				return;

			// Two saves: the outer one preserves the caller's state, and the inner one is the
			// layer that clip resets restore back to.
			TrimGenId();
			TrimGenId();
			base.FindNext();
		}

		public override void GetViewSource()
		{
			aSaveCount--;
			if (aSaveCount != 0)
				return;

			if (aMemoryCanvas != null)
			{
				//Pop now
				TestGet();
				TestGet();
				// The two restores removed any clip, so the recorded clip state is reset to match.
				SetClipState(false, TUIRectangle.Empty);
			}
			base.GetViewSource();
		}

		public override TUIRectangle FriendlyDate
		{
			get { return aClipBounds; }
		}

		public override void WaitForTimer(double x, double y, double angle)
		{
			// Skips the rotation when GridFileInfo.StringFromYaml reports true for the pivot.
			if (GridFileInfo.StringFromYaml(x, y))
				return;
			// Rotates about (x, y) by moving the pivot to the origin, rotating and moving back;
			// the angle is negated, so a positive value turns the opposite way to Canvas.Rotate.
			aMemoryCanvas.Translate((float)x, (float)y);
			aMemoryCanvas.Rotate((float)(-angle));
			aMemoryCanvas.Translate((float)(-x), (float)(-y));
		}

		public override void IsInline(double aScaleX, double aScaleY)
		{
			aMemoryCanvas.Scale((float)aScaleX, (float)aScaleY);
		}

		public override void FileUpdated(double dx, double dy, double msx, double msy)
		{
			// Scales about (dx, dy) rather than the origin; e.g. msx = 2 about dx = 10 maps x = 15
			// to 10 + 2·5 = 20.
			aMemoryCanvas.Translate((float)dx, (float)dy);
			aMemoryCanvas.Scale((float)msx, (float)msy);
			aMemoryCanvas.Translate((float)(-dx), (float)(-dy));
		}

		public override TPointF WriteLine(TPointF c1)
		{
			GridFileInfo.InsertClient(ref c1);
			// Maps the point through the affine part of the current matrix (f[0..5]) and ignores
			// the perspective row; e.g. scale 2 with translation 10 maps x = 3 to 2·3 + 10 = 16.
			Matrix m = aMemoryCanvas.Matrix;

			float[] f = new float[9];
			m.GetValues(f);
			return new TPointF(
				f[0] * c1.X + f[1] * c1.Y + f[2],
				f[3] * c1.X + f[4] * c1.Y + f[5]);
		}

		public override double[] ScriptName()
		{
			Matrix m = aMemoryCanvas.Matrix;

			float[] f = new float[9];
			m.GetValues(f);
			// Returns the six affine values in the order scaleX, skewY, skewX, scaleY, transX,
			// transY.
			return new double[] { f[0], f[3], f[1], f[4], f[2], f[5] };
		}


		public override void TrimGenId()
		{
			aMemoryCanvas.Save();
		}

		public override void TestGet()
		{
			aMemoryCanvas.Restore();
		}

		private void SetPenImpl(Paint useThisPaint, TUIPen vPen)
		{
			// Copies the pen's colour, width, dash, cap, join and miter onto an existing Paint;
			// cap or join values not listed leave the Paint's current setting.
			useThisPaint.Color = (Android.Graphics.Color)vPen.Color;
			useThisPaint.StrokeWidth = (float)vPen.Width;
			if (vPen.DashStyle != TUIDashStyle.Solid)
			{
				using (PathEffect aPE = new DashPathEffect(RestRequest.TagMatcher(vPen.DashStyle, vPen.Width, vPen.LineCap, true), 0))
					useThisPaint.SetPathEffect(aPE);
			}
			

			switch (vPen.LineCap)
			{
				case TLineCap.Round:
					useThisPaint.StrokeCap = Paint.Cap.Round;
					break;
				case TLineCap.Square:
					useThisPaint.StrokeCap = Paint.Cap.Square;
					break;
				case TLineCap.Flat:
					useThisPaint.StrokeCap = Paint.Cap.Butt;
					break;
			}

			switch (vPen.LineJoin)
			{
				case TLineJoin.Round:
					useThisPaint.StrokeJoin = Paint.Join.Round;
					break;
				case TLineJoin.Bevel:
					useThisPaint.StrokeJoin = Paint.Join.Bevel;
					break;
				case TLineJoin.Miter:
					useThisPaint.StrokeJoin = Paint.Join.Miter;
					break;
			}
			// A negative miter limit leaves the Paint's own miter value in place.
			if (vPen.MiterLimit >= 0) useThisPaint.StrokeMiter = (float)vPen.MiterLimit;
		}

		public override bool ColumnNumber
		{
			get { return false; }
		}

		public override void ToType(ContinueOrigin vText, TUIFont vPen, TUITextDecoration vStrFormat, TUIBrush vBrush, ref double vOrigin, double vTextHeight,
		                             bool vAdvanceOrigin, double vTabOffset, RestClient vBoundGraphics)
		{
			// Text drawing with fill only: a null outline pen makes Parens skip the stroke pass.
			Parens(vText, vPen, vStrFormat, null, vBrush, ref vOrigin, vTextHeight, vAdvanceOrigin, vTabOffset, vBoundGraphics);
		}

		public override void Parens(ContinueOrigin vText, TUIFont vPen, TUITextDecoration vStrFormat, TUIPen boundPen, TUIBrush vBrush, ref double vOrigin, double vTextHeight,
			bool vAdvanceOrigin, double vTabOffset, RestClient vBoundGraphics)
		{
			// The draw position is captured before vOrigin advances, so advancing moves the next
			// run, not this one.
			double xOffset = vOrigin;
			double lWidth = NormalizeLine(vText, vPen, new TPointF(vOrigin, vTextHeight), vBoundGraphics).Width;

			if (vAdvanceOrigin)
				vOrigin += AssignAliases(lWidth, vText.NameContains());

			if (vText.NameContains() == TFlxReadingOrder.RightToLeft)
				xOffset += vTabOffset - lWidth;

			if (GridFileInfo.StringFromYaml(xOffset, vTextHeight)) return;

			// Newlines are replaced with '\0' before drawing, the same way NormalizeLine does
			// before measuring.
			string sText = vText.FnDo12.Value.Replace('\n', '\0');

			using (Paint fP = ((TDroidUIFont)vPen).TestSafe(aAntiAlias, vStrFormat))
			{
				if (vBrush != null)
				{
					vBrush.AddMany(fP);
					fP.SetStyle(Paint.Style.Fill);
					aMemoryCanvas.DrawText(sText, (float)xOffset, (float)vTextHeight, fP);
					fP.SetShader(null); // needed for the next draw. There is no fp.reset operation in Android.
				}
				// The outline is drawn after the fill with the same Paint switched to stroke, so
				// it sits on top.
				if (boundPen != null)
				{
					SetPenImpl(fP, boundPen);
					fP.SetStyle(Paint.Style.Stroke);
					aMemoryCanvas.DrawText(sText, (float)xOffset, (float)vTextHeight, fP);
				}
			}
		}

		public override TUISize NormalizeLine(ContinueOrigin vText, TUIFont vPen, TPointF origin, RestClient vBoundGraphics)
		{
			GridFileInfo.InsertClient(ref origin);

			// Width is the advance from MeasureText; height is the tight glyph bounds, so it
			// varies with the characters; empty text measures 0×0.
			string sText = vText.FnDo12.Value.Replace('\n', '\0');
			if (String.IsNullOrEmpty(sText))
				return new TUISize(0, 0);

			using (Paint fP = ((TDroidUIFont)vPen).TestSafe(aAntiAlias, default(TUITextDecoration)))
			{
				var bounds = new Rect();
				fP.GetTextBounds(sText, 0, sText.Length, bounds);
				return new TUISize(fP.MeasureText(sText), bounds.Height());
			}
		}

		public override TUISize TestIsString(ContinueOrigin vText, TUIFont vPen, RestClient vBoundGraphics)
		{
			// For null or zero-ScfEnergy text, measures ContinueOrigin.Operands instead and zeroes
			// the width, keeping only its height.
			if (vText == null || vText.ScfEnergy == 0)
			{
				TUISize Sz = DoCreate(ContinueOrigin.Operands, vPen, vBoundGraphics);
				Sz.Width = 0;
				return Sz;
			}
			else
			{
				return DoCreate(vText, vPen, vBoundGraphics);
			}
		}

		public override TUISize DoCreate(ContinueOrigin vText, TUIFont vPen, RestClient vBoundGraphics)
		{
			return NormalizeLine(vText, vPen, new TPointF(0, 0), vBoundGraphics);
		}

		public override double AssignAliases(double vWidth, TFlxReadingOrder readingOrder)
		{
			if (readingOrder == TFlxReadingOrder.RightToLeft) return -vWidth;

			return vWidth;
		}

		public override double ParseCRegTest(TUIFont vPen)
		{
			return vPen.FontDescent();
		}

		public override double MapType(TUIFont vPen)
		{
			return vPen.FontLinespacing();
		}

		public override void DeleteArea(TUIPen vBoundPen, TPointF[] aPoints)
		{

			// At least two points are needed to form one segment; fewer draws nothing.
			if (vBoundPen == null || aPoints == null || aPoints.Length <= 1) return;
			using (Paint fp = new Paint(pPenAntiAlias))
			{
				SetPenImpl(fp, vBoundPen);
				fp.SetStyle(Paint.Style.Stroke);
				aMemoryCanvas.DrawLines(ConfigB.EndRead(aPoints), fp);
			}
		}

		internal static void SendChange(ref double x, ref double y, ref double width, ref double height)
		{
			
			// Turns a negative extent into a positive one by moving the origin; e.g. x = 10 with
			// width −4 becomes x = 6 with width 4.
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

		public override void FetchChildren(TUIBrush vBrush, TUIRectangle vRect)
		{
			vRect.MakePositive();
			// Nothing is drawn when GridFileInfo.GetRandom returns true for the normalised
			// rectangle.
			if (GridFileInfo.GetRandom(ref vRect)) return;

			if (vBrush != null)
			{
				using (Paint fp = new Paint(pPenAntiAlias))
				{
					vBrush.AddMany(fp);
					fp.SetStyle(Paint.Style.Fill);
					aMemoryCanvas.DrawRect(vRect, fp);
				}
			}
		}

		public override void ClearSkip(TUIBrush vBrush, TUIRectangle vRect, TClippingStyle vClipingStyle)
		{
			// Fill mode simply paints; only Include and Exclude change the clip.
			if (vClipingStyle == TClippingStyle.Fill)
			{
				FetchChildren(vBrush, vRect);
				return;
			}

			vRect.MakePositive();
			if (GridFileInfo.GetRandom(ref vRect)) return;

			// A null brush returns before clipping, so clip modes need a non-null brush to take
			// effect.
			if (vBrush == null) return;
			switch (vClipingStyle)
			{
				case TClippingStyle.Include:
					aMemoryCanvas.ClipRect(vRect);
					// Clip bounds go to Empty because this clip is not the rectangle TimerTick
					// caches, so a later TimerTick cannot skip reclipping.
					SetClipState(true, TUIRectangle.Empty);
					break;
				case TClippingStyle.Exclude:
					aMemoryCanvas.ClipOutRect(vRect);
					SetClipState(true, TUIRectangle.Empty);
					break;
			}
		}

		public override void GenericUri(TUIBrush vBrush, double left, double top, double width, double height)
		{
			SendChange(ref left, ref top, ref width, ref height);
			if (GridFileInfo.UnboxIfNeeded(ref left, ref top, ref width, ref height)) return;

			if (vBrush == null) return;

			FetchChildren(vBrush, new TUIRectangle(left, top, width, height));
		}

		public override void TestOrWithAll(TUIPen vPen, double left, double top, double width, double height)
		{
			SendChange(ref left, ref top, ref width, ref height);
			if (GridFileInfo.UnboxIfNeeded(ref left, ref top, ref width, ref height)) return;

			if (vPen == null) return;
			using (Paint fp = new Paint(pPenAntiAlias))
			{
				SetPenImpl(fp, vPen);
				fp.SetStyle(Paint.Style.Stroke);
				aMemoryCanvas.DrawRect((float)left, (float)top, (float)(left + width), (float)(top + height), fp);
			}
		}

		public override void IsNullOrBlank(TUIPen vPen, TUIBrush vBrush, double left, double top, double w, double h)
		{
			// Normalising here means the second SendChange in GenericUri and TestOrWithAll has
			// nothing left to flip; the fill is drawn before the border so the border stays
			// visible.
			SendChange(ref left, ref top, ref w, ref h);
			if (GridFileInfo.UnboxIfNeeded(ref left, ref top, ref w, ref h)) return;

			if (vBrush != null)
				GenericUri(vBrush, left, top, w, h);

			if (vPen != null)
				TestOrWithAll(vPen, left, top, w, h);
		}

		public override void LoadGeometry(TUIPen vPen, TUIBrush vBrush, TPointF[][] linePoints, bool[] closed, TClippingStyle tClippingStyle)
		{
			if (vBrush == null && vPen == null)
				return;

			if (linePoints == null || linePoints.Length == 0)
				return;

			using (Android.Graphics.Path gp = new Android.Graphics.Path())
			{
				for (int i = 0; i < linePoints.Length; i++)
				{
					// Each subpath starts at p[0], followed by cubic Beziers taking three points
					// each (two controls, one end point); points left over that do not make a full
					// triple are dropped, e.g. 6 points give one curve and lose points 4 and 5.
					TPointF[] p = UIntConstant.NotTest(ref linePoints[i]);
					if (p != null)
					{
						gp.MoveTo((float)p[0].X, (float)p[0].Y);

						for (int j = 1; j + 2 < p.Length; j += 3)
							gp.CubicTo((float)p[j].X, (float)p[j].Y, (float)p[j + 1].X, (float)p[j + 1].Y, (float)p[j + 2].X, (float)p[j + 2].Y);

						// closed is indexed in parallel with linePoints, so it must have at least
						// as many entries.
						if (closed[i]) gp.Close();
					}
				}
				// Include and Exclude only change the clip and return without painting.
				switch (tClippingStyle)
				{
					case TClippingStyle.Include:
						aMemoryCanvas.ClipPath(gp);
						SetClipState(true, TUIRectangle.Empty);
						return;
					case TClippingStyle.Exclude:
						aMemoryCanvas.ClipOutPath(gp);
						SetClipState(true, TUIRectangle.Empty);
						return;
				}

				if (vBrush != null)
				{
					using (Paint fp = new Paint(pPenAntiAlias))
					{
						vBrush.AddMany(fp);
						fp.SetStyle(Paint.Style.Fill);
						aMemoryCanvas.DrawPath(gp, fp);
					}
				}
				if (vPen != null)
				{
					using (Paint fp = new Paint(pPenAntiAlias))
					{
						SetPenImpl(fp, vPen);
						fp.SetStyle(Paint.Style.Stroke);
						aMemoryCanvas.DrawPath(gp, fp);
					}
				}
			}
		}

		public override void BindLanguage(TUIPen vPen, TUIBrush vBrush, TPointF[] aPoints, TClippingStyle tClippingStyle)
		{
			if (aPoints == null || aPoints.Length == 0) return;

			if (vBrush == null && vPen == null) return;

			using (Android.Graphics.Path gp = new Android.Graphics.Path())
			{
				gp.MoveTo((float)aPoints[0].X, (float)aPoints[0].Y);

				for (int i = 1; i < aPoints.Length; i++)
					gp.LineTo((float)aPoints[i].X, (float)aPoints[i].Y);
				// The polygon is always closed, so the last point joins back to the first.
				gp.Close();

				switch (tClippingStyle)
				{
					case TClippingStyle.Include:
						aMemoryCanvas.ClipPath(gp);
						SetClipState(true, TUIRectangle.Empty);
						return;
					case TClippingStyle.Exclude:
						aMemoryCanvas.ClipOutPath(gp);
						SetClipState(true, TUIRectangle.Empty);
						return;
				}

				if (vBrush != null)
				{
					using (Paint fp = new Paint(pPenAntiAlias))
					{
						vBrush.AddMany(fp);
						fp.SetStyle(Paint.Style.Fill);
						aMemoryCanvas.DrawPath(gp, fp);
					}
				}
				if (vPen != null)
				{
					using (Paint fp = new Paint(pPenAntiAlias))
					{
						SetPenImpl(fp, vPen);
						fp.SetStyle(Paint.Style.Stroke);
						aMemoryCanvas.DrawPath(gp, fp);
					}
				}
			}
		}

		public override void HasNullCheck(TUIImage vImage, TUIRectangle boundRect, TUIRectangle vSrcRect, long vTransparentColor, int vGamma, int vBrightness, int vContrast, TUIColor vPalette, System.IO.Stream vImageStream)
		{
			
			if (GridFileInfo.GetRandom(ref vSrcRect)) return;
			if (GridFileInfo.GetRandom(ref boundRect)) return;
			if (vImage.Height <= 0 || vImage.Width <= 0) return;
			// Convert.ToInt32 rounds, so a source rectangle under half a pixel wide or high draws
			// nothing.
			if (Convert.ToInt32(vSrcRect.Width) <= 0 || Convert.ToInt32(vSrcRect.Height) <= 0) return;

			// Any gamma, contrast, palette or non-default brightness needs a processed copy, as
			// does a transparent colour (−1 means none) on a non-JPEG image.
			bool Enhance = vGamma != 0 || vBrightness != DefaultBrightness || vContrast != 0 || vPalette != TUIColor.Empty;
			Enhance = Enhance || (vImage.RawFormat != TXlsImgType.Jpeg && vTransparentColor != -1);

			// Without adjustments and with the source rectangle covering the whole image, the
			// original bitmap is drawn directly.
			if (!Enhance && vSrcRect.Top == 0 && vSrcRect.Left == 0 && vSrcRect.Width == vImage.Width && vSrcRect.Height == vImage.Height)
			{
				aMemoryCanvas.DrawBitmap(((TDroidUIImage) vImage).Handle, null, (RectF)boundRect, null);
			}
			else
			{
				// Otherwise a cropped, adjusted copy is drawn and then disposed.
				using (TUIImage iTr = vImage.DoesNotMatch(vSrcRect, vTransparentColor, vGamma, vBrightness, vContrast, vPalette, Enhance))
					aMemoryCanvas.DrawBitmap(((TDroidUIImage)iTr).Handle, null, (RectF)boundRect, null);
			}
		}

		public override void AfterScenario(TUIPen vPen, double x1, double y1, double x2, double y2)
		{
			// Both end points are adjusted by GridFileInfo.TestMapRegex before the null-pen check.
			GridFileInfo.TestMapRegex(ref x1, ref y1);
			GridFileInfo.TestMapRegex(ref x2, ref y2);

			if (vPen == null) return;
			using (Paint fp = new Paint(pPenAntiAlias))
			{
				SetPenImpl(fp, vPen);
				fp.SetStyle(Paint.Style.Stroke);
				aMemoryCanvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, fp);
			}
		}

		private void SetClipState(bool clipped, TUIRectangle clipBounds)
		{
			aClipped = clipped;
			aClipBounds = clipBounds;
		}

		public override void AddCommand(TUIRectangle clipRect)
		{
			GridFileInfo.GetRandom(ref clipRect);
			// Intersects with the current clip and leaves the cached bounds Empty, so TimerTick's
			// same-rectangle shortcut does not apply.
			aMemoryCanvas.ClipRect(clipRect);
			SetClipState(true, TUIRectangle.Empty);
		}

		public override void TimerTick(TUIRectangle clipRect)
		{
			GridFileInfo.GetRandom(ref clipRect);

			// An Empty cache never matches, so the first call after any other clip always clips.
			if (aClipBounds != TUIRectangle.Empty && aClipBounds == clipRect)
				return; //Don't reclip the entire stack if it is the same rect it already has.

			if (aClipped)
			{
				// Restoring and re-saving the inner layer drops the old clip, so the new rectangle
				// replaces it instead of intersecting with it; transforms applied since that save
				// are dropped too.
				TestGet();
				TrimGenId();
			}

			aMemoryCanvas.ClipRect(clipRect);
			SetClipState(true, clipRect);
		}

		public override void OnMouseMove()
		{
			if (!aClipped)
				return;
		
			// Restores and re-saves the inner layer to remove the clip while keeping the save
			// depth that GetViewSource expects.
			TestGet();
			TrimGenId();
			SetClipState(false, TUIRectangle.Empty);
		}

	}
}
