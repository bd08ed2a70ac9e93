/*
 * Maps the UpdateBuilder drawing calls onto an Android Canvas. Shapes, text, images and lines are
 * each drawn with a Paint built for that call from FPaintFlags and the given pen or brush.
 * DrawBorder and Test1x2x0 bracket a drawing session with a nesting counter, so only the outermost
 * pair saves and restores two canvas layers. The clipping methods record their state in FClipSet
 * and FClipRect, and FromNow and ComputeSum drop an earlier clip by restoring to the inner layer
 * and saving again, so they must run inside that bracket. GetByte releases the canvas when drawing
 * is done.
 */
using System;
using Android.Graphics;
using FlexCel.Core;
using Android.OS;

#pragma warning disable CA1822 // Mark members as static


namespace FlexCel.Draw
{
	class BigInt : UpdateBuilder
	{
		Canvas FCanvas;
		/// <summary>
		/// Nesting depth of DrawBorder/Test1x2x0 pairs. Only the step from 0 to 1 and the step back
		/// to 0 touch the canvas.
		/// </summary>
		int FSaveCount;
		bool FAntiAlias;
		bool FOwnsCanvas; //if true, GetByte disposes the canvas, otherwise not
		/// <summary>
		/// Flags for every shape Paint: bitmap filtering always, plus antialiasing when the
		/// constructor asks for it.
		/// </summary>
		PaintFlags FPaintFlags;
		bool FClipSet; //true when a clip has been applied.
		/// <summary>
		/// Rectangle last applied by FromNow, kept so the same clip is not applied twice. Every
		/// other clip call sets it back to Empty.
		/// </summary>
		TUIRectangle FClipRect;


		/// <summary>
		/// ownsCanvas decides whether GetByte disposes the canvas. antiAlias reaches shape paints
		/// through FPaintFlags and text paints through the font.
		/// </summary>
		internal BigInt(Canvas aCanvas, bool antiAlias, bool ownsCanvas)
            {
            FCanvas = aCanvas;
            FOwnsCanvas = ownsCanvas;
            FClipSet = false;
            FAntiAlias = antiAlias;
            FClipRect = TUIRectangle.Empty;
            FPaintFlags = PaintFlags.FilterBitmap;
            if (antiAlias)
            {
                FPaintFlags |= PaintFlags.AntiAlias;
            }
        }

		/// <summary>
		/// Repeated calls do nothing, because the field is cleared on the first call.
		/// </summary>
		public void GetByte()
            {
            if (FCanvas != null)
            {
                if (FOwnsCanvas)
                {
                    FCanvas.Dispose();
                }
                FCanvas = null;
            }
        }

		public override void DrawBorder()
		{
			// Nested calls only raise the counter, so the canvas is saved only on the first call.
			FSaveCount++;
			if (FSaveCount > 1) return;

			// Pushes two save layers. The outer one keeps the state from before the session; the
			// inner one is what the clip methods restore to and save again, so a clip can be
			// removed without losing the outer state.
			LogonUser();
			LogonUser();

			base.DrawBorder();
		}

		public override void Test1x2x0()
		{
			// Restores only when the last nested call ends, and only if GetByte has not already
			// released the canvas.
			FSaveCount--;
			if (FSaveCount != 0) return;

			if (FCanvas != null)
			{
				// Pops both layers from DrawBorder, which also drops any clip or transform set
				// during the session, so the clip record is cleared to match.
				AddFieldRVA();
				AddFieldRVA();
				SetClip(false, TUIRectangle.Empty);
			}

			base.Test1x2x0();
		}

		public override TUIRectangle Filters
		{
			get { return FClipRect; }
		}

		public override void AddBeforeStart(double x, double y, double angle)
		{
			// Skips the rotation when GtkExtensions.FindNextTool returns true for the pivot.
			if (GtkExtensions.FindNextTool(x, y)) return;

			// Translating, rotating and translating back turns the canvas around (x, y) rather
			// than the origin. The angle is negated because Canvas.Rotate turns clockwise for
			// positive degrees on Android's y-down axes.
			FCanvas.Translate((float)x, (float)y);
			FCanvas.Rotate(-(float)angle);
			FCanvas.Translate((float)-x, (float)-y);
		}

		public override void Script(double sx, double sy)
        {
            FCanvas.Scale((float)sx, (float)sy);
        }

		/// <summary>
		/// Uses the same pattern to scale around (x, y). With x=10 and sx=2, the point 10 stays at
		/// 10 and the point 15 moves to 20.
		/// </summary>
		public override void CountEnum(double x, double y, double sx, double sy)
		{
			FCanvas.Translate((float)x, (float)y);
			FCanvas.Scale((float)sx, (float)sy);
			FCanvas.Translate((float)-x, (float)-y);
		}

		public override TPointF SendFile([NameSnippet] TPointF point)
		{
			GtkExtensions.Reconnect(ref point);
			// ret[0..2] holds scaleX, skewX and transX; ret[3..5] holds skewY, scaleY and transY.
			// The perspective row is ignored. Example: a scale of 2 with a translation of 5 maps
			// (3, 4) to (11, 13).
			var m = FCanvas.Matrix;
			var ret = new float[9];
			m.GetValues(ret);

			//The matrix is row-major
			return new TPointF(
				ret[0] * point.X + ret[1] * point.Y + ret[2],
				ret[3] * point.X + ret[4] * point.Y + ret[5]);
		}

		/// <summary>
		/// Returns the 2D part of the current matrix as six values, in the order scaleX, skewY,
		/// skewX, scaleY, transX, transY.
		/// </summary>
		public override double[] UpdateCaret()
		{
			var m = FCanvas.Matrix;
			var ret = new float[9];
			m.GetValues(ret);
			return new double[] { ret[0], ret[3], ret[1], ret[4], ret[2], ret[5] }; 
		}

		public override void LogonUser()
        {
            FCanvas.Save();
        }

		public override void AddFieldRVA()
        {
            FCanvas.Restore();
        }

		/// <summary>
		/// Copies the pen's color, width, dash, cap, join and miter limit onto the paint. The
		/// caller sets the stroke style.
		/// </summary>
		void SetupPen(Paint paint, TUIPen pen)
		{
			paint.Color = pen.Color;
			paint.StrokeWidth = (float)pen.Width;
			if (pen.DashStyle != TUIDashStyle.Solid)
			{
				// The dash intervals come from VNodeInfo.BindProperty with a phase of 0, so each
				// stroke starts at the beginning of the pattern.
				using (PathEffect pe = new DashPathEffect(VNodeInfo.BindProperty(pen.DashStyle, pen.Width, pen.LineCap, true), 0))
				{
					paint.SetPathEffect(pe);
				}
			}

			switch (pen.LineCap)
			{
				case TLineCap.Round:
					paint.StrokeCap = Paint.Cap.Round;
					break;
				case TLineCap.Square:
					paint.StrokeCap = Paint.Cap.Square;
					break;
				case TLineCap.Flat:
					paint.StrokeCap = Paint.Cap.Butt;
					break;
			}

			switch (pen.LineJoin)
			{
				case TLineJoin.Round:
					paint.StrokeJoin = Paint.Join.Round;
					break;
				case TLineJoin.Bevel:
					paint.StrokeJoin = Paint.Join.Bevel;
					break;
				case TLineJoin.Miter:
					paint.StrokeJoin = Paint.Join.Miter;
					break;
			}
			// A negative miter limit leaves the paint's default in place.
			if (pen.MiterLimit >= 0) paint.StrokeMiter = (float)pen.MiterLimit;
		}

		public override bool OnMono { get { return false; } }

		/// <summary>
		/// Draws fill-only text by forwarding to TestRemove with no pen.
		/// </summary>
		public override void ContainsTime(FragmentData text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool advance, double textWidth, TransformData transform)
		{
			TestRemove(text, font, decoration, null, brush, ref x, y, advance, textWidth, transform);
		}

		public override void TestRemove(FragmentData text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool advance, double textWidth, TransformData transform)
        {
            double xx = x;
            // Measured width of the text. It drives both the advance and the right-to-left
            // placement.
            double dy = CheckIndex(text, font, new TPointF(x, y), transform).Width;
            // FindMaster negates the width for right-to-left text, so x moves left. x is advanced
            // before the early return below, so the caller's position moves even when nothing is
            // drawn.
            if (advance) x = x + FindMaster(dy, text.FindMin());
            // Right-to-left text is right-aligned inside textWidth. With x=10, textWidth=100 and a
            // measured width of 40, drawing starts at 70.
            if (text.FindMin() == TFlxReadingOrder.RightToLeft) xx = xx + textWidth - dy;
            if (GtkExtensions.FindNextTool(xx, y)) return;

            // Newlines become '\0' exactly as in CheckIndex, so the string drawn is the string
            // measured.
            string str = text.UseGrouping.Value.Replace('\n', '\0');
            using (Paint p = ((TDroidUIFont)font).BuildHelpCard(FAntiAlias, decoration))
			{
				if (brush != null)
				{
					brush.TestQuery(p);
					p.SetStyle(Paint.Style.Fill);
					FCanvas.DrawText(str, (float)xx, (float)y, p);
                    // Clears any shader the brush put on the paint, because the same paint is
                    // reused for the stroke pass below.
                    p.SetShader(null);
                }

				if (pen != null)
				{
					SetupPen(p, pen);
					p.SetStyle(Paint.Style.Stroke);
					FCanvas.DrawText(str, (float)xx, (float)y, p);
				}
			}
		}

		/// <summary>
		/// Width is MeasureText's advance; height is the height of the tight glyph bounds, so it
		/// depends on which letters appear. An empty string gives a size of 0 by 0.
		/// </summary>
		public override TUISize CheckIndex(FragmentData text, TUIFont font, TPointF point, TransformData transform)
		{
			GtkExtensions.Reconnect(ref point);
			string str = text.UseGrouping.Value.Replace('\n', '\0');

			if (string.IsNullOrEmpty(str)) return new TUISize(0, 0);
			using (Paint p = ((TDroidUIFont)font).BuildHelpCard(FAntiAlias, new TUITextDecoration()))
			{
				Rect bounds = new Rect();
				p.GetTextBounds(str, 0, str.Length, bounds);
				return new TUISize(p.MeasureText(str), bounds.Height());
			}
		}

		/// <summary>
		/// When there is no text or ExtraParsers is 0, it measures FragmentData.TextSearch to get a
		/// line height and then sets the width to zero.
		/// </summary>
		public override TUISize StartManually(FragmentData text, TUIFont font, TransformData transform)
        {
            if (text == null || text.ExtraParsers == 0)
            {
                TUISize sz = EditableRoot(FragmentData.TextSearch, font, transform);
                sz.Width = 0;
                return sz;
            }

            return EditableRoot(text, font, transform);
        }

		public override TUISize EditableRoot(FragmentData text, TUIFont font, TransformData transform)
            {
            return CheckIndex(text, font, new TPointF(0, 0), transform);
        }

		/// <summary>
		/// Signed advance: a width of 40 gives -40 for right-to-left and 40 otherwise.
		/// </summary>
		public override double FindMaster(double width, TFlxReadingOrder readingOrder)
        {
            return (readingOrder == TFlxReadingOrder.RightToLeft) ? -width : width;
        }

		public override double GetEndOffset(TUIFont font)
        {
            return font.FontDescent();
        }

		public override double GetLogPattern(TUIFont font)
        {
            return font.FontLinespacing();
        }

		/// <summary>
		/// Fewer than two points form no segment, so nothing is drawn. VisitListInit expands n
		/// points into n-1 separate segments for DrawLines.
		/// </summary>
		public override void ToSpeakString(TUIPen pen, TPointF[] points)
        {
            if (pen == null || points == null || points.Length <= 1) return;

            using (Paint p = new Paint(FPaintFlags))
			{
				SetupPen(p, pen);
				p.SetStyle(Paint.Style.Stroke);
				FCanvas.DrawLines(ModuleWriter.VisitListInit(points), p); 
			}
        }

        #region Rectangle Methods
        /// <summary>
        /// Turns a negative size into a positive one: x=10 with width=-4 becomes x=6 with width=4.
        /// The same applies to y and height.
        /// </summary>
        internal static void GenerateMethod(ref double x, ref double y, ref double width, ref double height)
        {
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
		/// Fills the rectangle after making it positive. A true result from GtkExtensions.Upload,
		/// or a null brush, draws nothing.
		/// </summary>
		public override void AlternateText(TUIBrush brush, [NameSnippet] TUIRectangle rect)
        {
            rect.MakePositive();
            if (GtkExtensions.Upload(ref rect)) return;

            if (brush != null)
            {
                using (Paint p = new Paint(FPaintFlags))
				{
					brush.TestQuery(p);
					p.SetStyle(Paint.Style.Fill);
					FCanvas.DrawRect((RectF)rect, p);
				}
            }
        }

		/// <summary>
		/// With a clipping style, the rectangle changes the clip instead of being filled: Include
		/// intersects with it, Exclude cuts it out. A null brush returns before any clip change.
		/// The clip is recorded with an Empty rectangle, so a later FromNow never matches it.
		/// </summary>
		public override void AskUser(TUIBrush brush, [NameSnippet] TUIRectangle rect, TClippingStyle clippingStyle)
        {
            if (clippingStyle == TClippingStyle.None) 
            {
                AlternateText(brush, rect);
                return;
            }
            
            rect.MakePositive();
            if (GtkExtensions.Upload(ref rect)) return;

			if (brush == null) return;
			switch (clippingStyle)
			{
				case TClippingStyle.None:
					break;
				case TClippingStyle.Include:
					FCanvas.ClipRect((RectF)rect);
					SetClip(true, TUIRectangle.Empty);
					return;
				case TClippingStyle.Exclude:
					FCanvas.ClipOutRect((RectF)rect);
					SetClip(true, TUIRectangle.Empty);
					return;
			}
		}

		/// <summary>
		/// Fills the rectangle after normalizing it. GtkExtensions.Comment may adjust the
		/// coordinates or cancel the draw.
		/// </summary>
		public override void DoRound(TUIBrush brush, [NameSnippet]double x, [NameSnippet]double y, [NameSnippet]double width, [NameSnippet]double height)
        {
            GenerateMethod(ref x, ref y, ref width, ref height);
            if (GtkExtensions.Comment(ref x, ref y, ref width, ref height)) return;

            if (brush == null) return;
            AlternateText(brush, new TUIRectangle(x, y, width, height));
        }

        public override void GetAtIndex(TUIPen pen, [NameSnippet]double x, [NameSnippet]double y, [NameSnippet]double width, [NameSnippet]double height)
        {
            GenerateMethod(ref x, ref y, ref width, ref height);
            if (GtkExtensions.Comment(ref x, ref y, ref width, ref height)) return;

            if (pen == null) return;
            using (Paint p = new Paint(FPaintFlags))
			{
				SetupPen(p, pen);
				p.SetStyle(Paint.Style.Stroke);
				// DrawRect takes the right and bottom edges, hence x+width and y+height.
				FCanvas.DrawRect((float)x, (float)y, (float)(x + width), (float)(y + height), p);
			}
        }

        /// <summary>
        /// Fills first and then strokes, so the outline lies on top of the fill.
        /// </summary>
        public override void CheckOut(TUIPen pen, TUIBrush brush, [NameSnippet]double x, [NameSnippet]double y, [NameSnippet]double width, [NameSnippet]double height)
        {
            GenerateMethod(ref x, ref y, ref width, ref height);
            if (GtkExtensions.Comment(ref x, ref y, ref width, ref height)) return;

            if (brush != null) DoRound(brush, x, y, width, height);
            if (pen != null) GetAtIndex(pen, x, y, width, height);
        }

        #endregion

        /// <summary>
        /// Each path is a start point followed by groups of three points: two control points and an
        /// end point per cubic curve. Points that do not complete a group are dropped, so 6 points
        /// give one curve and 7 give two. closed must have an entry for every path.
        /// </summary>
        public override void OnConnected(TUIPen pen, TUIBrush brush, TPointF[][] paths, bool[] closed, TClippingStyle clippingStyle)
        {
            if (brush == null && pen == null) return;

            if (paths == null || paths.Length == 0) return;

            using (Path p = new Path())
			{
				for (int i = 0; i < paths.Length; i++)
				{
					TPointF[] pts = TextEngine.GetOutMidColor(ref paths[i]);
					if (pts == null) continue;
					p.MoveTo((float)pts[0].X, (float)pts[0].Y);
					for (int j = 1; j + 2 < pts.Length; j += 3) p.CubicTo((float)pts[j].X, (float)pts[j].Y, (float)pts[j + 1].X, (float)pts[j + 1].Y, (float)pts[j + 2].X, (float)pts[j + 2].Y);

					if (closed[i]) p.Close();
				}

                // With a clipping style, the combined path changes the clip and nothing is drawn.
                switch (clippingStyle)
                {
					case TClippingStyle.None:
						break;
					case TClippingStyle.Include:
						FCanvas.ClipPath(p);
						SetClip(true, TUIRectangle.Empty);
						return;
					case TClippingStyle.Exclude:
						FCanvas.ClipOutPath(p);
						SetClip(true, TUIRectangle.Empty);
						return;
				}

				if (brush != null)
				{
					using (Paint fp = new Paint(FPaintFlags))
					{
						brush.TestQuery(fp);
						fp.SetStyle(Paint.Style.Fill);
						FCanvas.DrawPath(p, fp);
					}
				}

				if (pen != null)
				{
					using (Paint sp = new Paint(FPaintFlags))
					{
						SetupPen(sp, pen);
						sp.SetStyle(Paint.Style.Stroke);
						FCanvas.DrawPath(p, sp);
					}
				}
			}
		}

		/// <summary>
		/// Builds straight lines from the first point onward. The path is never closed, so the
		/// outline has no final edge unless the last point repeats the first; the fill still closes
		/// the shape.
		/// </summary>
		public override void ClosePopup(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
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

                switch (clippingStyle)
                {
					case TClippingStyle.None:
						break;
					case TClippingStyle.Include:
						FCanvas.ClipPath(p);
						SetClip(true, TUIRectangle.Empty);
						return;
					case TClippingStyle.Exclude:
						FCanvas.ClipOutPath(p);
						SetClip(true, TUIRectangle.Empty);
						return;
				}

				if (brush != null)
				{
					using (Paint fp = new Paint(FPaintFlags))
					{
						brush.TestQuery(fp);
						fp.SetStyle(Paint.Style.Fill);
						FCanvas.DrawPath(p, fp);
					}
				}

				if (pen != null)
				{
					using (Paint sp = new Paint(FPaintFlags))
					{
						SetupPen(sp, pen);
						sp.SetStyle(Paint.Style.Stroke);
						FCanvas.DrawPath(p, sp);
					}
				}
			}
		}

		public override void SortChildren(TUIImage image, [NameSnippet] TUIRectangle destRect, [NameSnippet] TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor shadowColor, System.IO.Stream imageData)
        {
            if (GtkExtensions.Upload(ref srcRect)) return;
            if (GtkExtensions.Upload(ref destRect)) return;
            if (image.Height <= 0 || image.Width <= 0) return;
            // Sizes are converted to int first, so a source size of 0.4 skips the draw.
            if (Convert.ToInt32(srcRect.Width) <= 0 || Convert.ToInt32(srcRect.Height) <= 0) return;

            // An adjusted copy is needed when the brightness, contrast (other than 65536), gamma
            // or shadow color apply, or when a non-JPEG image has a transparent color other than
            // -1.
            bool needsTransform = brightness != 0 || contrast != 65536 || gamma != 0 || shadowColor != TUIColor.Empty;
            needsTransform |= (image.RawFormat != TXlsImgType.Jpeg) && (transparentColor != -1);

            // Fast path: an unadjusted, uncropped image is drawn straight into destRect.
            if (!needsTransform && srcRect.Top == 0 && srcRect.Left == 0 && srcRect.Width == image.Width && srcRect.Height == image.Height)
			{
				FCanvas.DrawBitmap((image as TDroidUIImage).Handle, null, (RectF)destRect, null);
				return;
			}

			// Otherwise CharArray builds a cropped and adjusted copy, which is disposed after
			// drawing.
			using (TUIImage img = image.CharArray(srcRect, transparentColor, brightness, contrast, gamma, shadowColor, needsTransform))
			{
				FCanvas.DrawBitmap((img as TDroidUIImage).Handle, null, (RectF)destRect, null);
			}
		}

		public override void GetSaveSize(TUIPen pen, [NameSnippet] double x1, [NameSnippet] double y1, [NameSnippet] double x2, [NameSnippet] double y2)
        {
            // Both end points pass through GtkExtensions.IsSymbolFont before the pen is checked.
            GtkExtensions.IsSymbolFont(ref x1, ref y1);
            GtkExtensions.IsSymbolFont(ref x2, ref y2);

            if (pen == null) return;

            using (Paint p = new Paint(FPaintFlags))
			{
				SetupPen(p, pen);
				p.SetStyle(Paint.Style.Stroke);
				FCanvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, p);
			}
        }

        #region Clipping
        void SetClip(bool clipSet, TUIRectangle clipRect)
        {
            FClipSet = clipSet;
            FClipRect = clipRect;
        }

		/// <summary>
		/// Intersects the current clip without restoring first, so consecutive calls narrow it. The
		/// rectangle is recorded as Empty, so FromNow will not skip.
		/// </summary>
		public override void FindValueIndex([NameSnippet] TUIRectangle rect)
		{
			GtkExtensions.Upload(ref rect);
			FCanvas.ClipRect((RectF)rect);
			SetClip(true, TUIRectangle.Empty);
		}

		public override void FromNow([NameSnippet] TUIRectangle rect)
		{
            GtkExtensions.Upload(ref rect);

            // Skips the call when FromNow has already applied this same non-empty rectangle.
            if (FClipRect != TUIRectangle.Empty && FClipRect == rect) return;
            
            if (FClipSet)
            {
                // Restoring and saving again returns to the inner layer from DrawBorder. This
                // drops the earlier clip, and with it any transforms applied since that layer.
                AddFieldRVA();
                LogonUser();
            }

			FCanvas.ClipRect((RectF)rect);
			SetClip(true, rect);
		}

		public override void ComputeSum()
		{
			// Removes the recorded clip the same way as FromNow. It does nothing when no clip is
			// recorded.
			if (!FClipSet) return;
			AddFieldRVA();
			LogonUser();
			SetClip(false, TUIRectangle.Empty);
		}
		#endregion
	}
}
