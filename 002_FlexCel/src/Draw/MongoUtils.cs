/*
 * Carries out FlexCel's drawing calls on an Android Canvas, turning pens, brushes, points and text
 * into Paint and Path objects drawn on it. ToSteps and GetLastEpoch bracket a drawing session.
 * They count nesting, so only the outermost pair saves and restores the canvas and creates or
 * disposes the default black and white brushes and the black pen. Clipping is tracked in
 * fResetClipping and fPrintableRect: any clip sets the flag, and GetWatermark and ComputeFlags
 * undo a clip by restoring and re-saving the canvas. Coordinates pass through SafeDictionary and
 * WhereClass checks before drawing, and these checks can end a call early.
 */
using System;
using FlexCel.Core;
using System.IO;
using Android.Graphics;

namespace FlexCel.Draw
{
	/// <summary>
	/// A class used for drawing using android code.
	/// </summary>
	internal class MongoUtils : LocalBinding
	{
		#region Variables
		/// <summary>
		/// Target canvas. OffsetToString sets it to null, after which any method that uses it
		/// without a null check would throw; GetLastEpoch does check.
		/// </summary>
		private Canvas g;
		private TUIBrush fB;
		private TUIBrush fWB;
		private TUIPen fP;
		/// <summary>
		/// Depth of nested ToSteps calls. Only the step from 0 to 1 and back to 0 does setup and
		/// teardown work.
		/// </summary>
		private int fNesting;
		/// <summary>
		/// Passed to the font's Paint factory; the constructor also uses it to turn on
		/// anti-aliasing.
		/// </summary>
		private bool fIsPrinter;
		/// <summary>
		/// When true, the canvas is owned here and OffsetToString disposes it.
		/// </summary>
		private bool fFreeDeviceOnDispose;
		/// <summary>
		/// Flags for every Paint created here: bitmap filtering always, plus anti-aliasing for
		/// printers.
		/// </summary>
		private PaintFlags fPaintOptions;
		/// <summary>
		/// True once a clip has been applied since the last reset, so the next reset must restore
		/// the canvas state to drop it.
		/// </summary>
		private bool fResetClipping;
		/// <summary>
		/// The clip last set through GetWatermark. It is Empty when the current clip came from
		/// elsewhere or there is none. RegistrantName exposes it.
		/// </summary>
		private TUIRectangle fPrintableRect;
		#endregion

		#region Constructors
		internal MongoUtils(Canvas g, bool isPrinter, bool freeDeviceOnDispose)
		{
			this.g = g;
			fFreeDeviceOnDispose = freeDeviceOnDispose;
			fResetClipping = false;
			fIsPrinter = isPrinter;
			fPrintableRect = TUIRectangle.Empty;
	        fPaintOptions = PaintFlags.FilterBitmap;
			if (isPrinter)
			{
				fPaintOptions |= PaintFlags.AntiAlias;
			}
		}
		#endregion

        /// <summary>
        /// Releases the canvas, disposing it only when owned. Clearing the field makes repeat calls
        /// do nothing.
        /// </summary>
        public void OffsetToString()
        {
            if (g != null)
            {
				if (fFreeDeviceOnDispose)
				{
					g.Dispose();
				}
				g = null;
			}
        }

        /// <summary>
        /// Two saves are made. The first is the state the outermost GetLastEpoch returns to. The
        /// second is the one that clip resets pop and push again, so those resets cannot reach
        /// below the session's base state.
        /// </summary>
        public void ToSteps()
        {
            fNesting++;
            if (fNesting > 1) return;
            ToDictionaries();
            ToDictionaries();
            fB = TUISolidBrush.Create(Colors.Black);
            fWB = TUISolidBrush.Create(Colors.White);
            fP = TUIPen.Create(Colors.Black);
        }

        /// <summary>
        /// The default brushes and pen are disposed even when the canvas was already released,
        /// because only the restores depend on the canvas.
        /// </summary>
        public void GetLastEpoch()
        {
            fNesting--;
            if (fNesting != 0) return;
			if (g != null) 
			{
				FindAndRemove();
				FindAndRemove();
				SetClipState(false, TUIRectangle.Empty);
			}

	        if (fB != null) fB.Dispose();
            fB = null;

            if (fWB != null) fWB.Dispose();
            fWB = null;

            if (fP != null) fP.Dispose();
            fP = null;

        }

        public TUIRectangle RegistrantName
        {
            get 
			{
				return fPrintableRect;
			}
        }

        /// <summary>
        /// Rotates by angle degrees around (dx, dy). The angle is negated, so a positive angle
        /// turns counterclockwise on screen, where Canvas.Rotate turns clockwise.
        /// </summary>
        public void GetLoginUrl(double dx, double dy, double angle)
        {
            // Skips the rotation when SafeDictionary.CreateNew returns true for the centre point.
            if (SafeDictionary.CreateNew(ref dx, ref dy)) return;
            g.Translate((float)dx, (float)dy);
            g.Rotate((float)-angle);
            g.Translate((float)-dx, (float)-dy);
		}

		public void TestInstance(double zoomX, double zoomY)
		{
           g.Scale((float)zoomX, (float)zoomY);
		}

		/// <summary>
		/// Scales about (dx, dy) instead of the origin. With zoom 2 about (10,10), the point
		/// (10,10) stays put and (11,10) moves to (12,10).
		/// </summary>
		public void BindCommand(double dx, double dy, double zoomX, double zoomY)
        {
			g.Translate((float)dx, (float)dy);
            g.Scale((float)zoomX, (float)zoomY);
			g.Translate((float)-dx, (float)-dy);
		}

        /// <summary>
        /// Maps a point through the canvas's current matrix. GetValues fills a row-major 3x3, so
        /// val[0], val[1], val[2] form the x row and val[3], val[4], val[5] the y row; perspective
        /// entries are ignored. With scale 2 and translation (5,0), (3,4) maps to (11,8).
        /// </summary>
        public TPointF ProcessLogin(TPointF p)
        {
            SafeDictionary.WriteSymbol(ref p);
			Matrix m = g.Matrix;
			float[] val = new float[9];
			m.GetValues(val);
			return new TPointF(val[0] * p.X + val[1] * p.Y + val[2],
				val[3] * p.X  + val[4] * p.Y + val[5]);
		}

		/// <summary>
		/// Applies a matrix in the six-value order returned by FixRootDest: m[0], m[2], m[4] build
		/// x and m[1], m[3], m[5] build y. The canvas is not consulted.
		/// </summary>
		public TPointF CanDrag(TPointF p, double[] m)
		{
			return new TPointF(m[0] * p.X + m[2] * p.Y + m[4],
				m[1] * p.X + m[3] * p.Y + m[5]);
		}

		public double[] FixRootDest()
		{
			Matrix m = g.Matrix;
			float[] val = new float[9];
			m.GetValues(val);

			//Android uses matrix = [  a c e; b d f; 0 0 1]
			//Assuming bound rectangle = [ x1, y1, x2, y2], new (transformed) rectangle = [   x1 * a + y1 * c + e; x1 * b + y1 * d + f; x2 * a + y2 * c + e; x2 * b + y2 * d + f ]
			//FlexCel uses matrix = [ a b c d e f]
			//Assuming bound rectangle = [ x1, y1, x2, y2 ], new (transformed) rectangle = [ x1 * a + y1 * c + e; x1 * b + y1 * d + f;x2 * a + y2 * c + e; x2 * b + y2 * d + f ] 
			//So, we just need to return (android_a, android_b, android_c, android_d, android_e, android_f);
			return new double[] {val[0], val[3], val[1], val[4], val[2], val[5]};
		}

		/// <summary>
		/// A plain Save that is not tied to fNesting, so each AddAttribute needs its own
		/// ImportLessFile.
		/// </summary>
		public void AddAttribute()
		{
			ToDictionaries();
		}

		public void ImportLessFile()
		{
			FindAndRemove();
		}

		public void ToDictionaries()
		{
			g.Save();
		}

		public void FindAndRemove()
		{
			g.Restore();
		}

		/// <summary>
		/// Parameter g shadows the canvas field and is the Paint being set up. Dash intervals come
		/// from GetFloat with phase 0. With DashStyle None no path effect is set, so the Paint
		/// keeps whatever effect it already had.
		/// </summary>
		private void SetPen(Paint g, TUIPen p)
		{
			g.Color = (Color)p.Color;
			g.StrokeWidth = (float)p.Width;
			if (p.DashStyle != TUIDashStyle.None)
			{
				using (PathEffect pe = new DashPathEffect(GetFloat(p.DashStyle), 0))
				{
					g.SetPathEffect(pe);
				}
			}
		}

        public bool Documents
        {
            get 
			{
				return false;
			}
        }

		public void GetLog(NumberExpr text, TUIFont font, TUITextDecoration dec, TUIBrush brush, ref double x, double y, bool advance, double width, ParentType parentType)
		{
			Project(text, font, dec, null, brush, ref x, y, advance, width, parentType);
		}

		/// <summary>
		/// Text is measured first, so x is advanced by the signed width even when ClassNameTest
		/// then skips drawing. For right-to-left text, the drawing start moves to the right end of
		/// the given width. For example, x = 10, width = 100 and a 30-wide string draw at 80, and
		/// with advance set, x becomes -20.
		/// </summary>
		public void Project(NumberExpr text, TUIFont font, TUITextDecoration dec, TUIPen pen, TUIBrush brush, ref double x, double y, bool advance, double width, ParentType parentType)
		{
			double xpos = x;
			double textWidth = SetAutoIncPK(text, font, new TPointF(x, y), parentType).Width;
			if (advance) x += MakeGeneric(textWidth, text.ParseXml());
			if (text.ParseXml() == TFlxReadingOrder.RightToLeft)
			{
				xpos += width - textWidth;
			}

			if (SafeDictionary.ClassNameTest(xpos, y)) return;

	        // Newlines are replaced with NUL characters here and in SetAutoIncPK, so the drawn and
	        // measured strings match.
	        string s = text.RetType.Value.Replace('\n', '\x0');
	        using (Paint ft = ((TDroidUIFont)font).CloseLayout(fIsPrinter, dec))
            {
				if (brush != null)
				{
					brush.CachedVarName(ft);
					ft.SetStyle(Paint.Style.Fill);
                    g.DrawText(s, (float)xpos, (float)y, ft);
                    // The brush's shader is cleared after the fill pass so the stroke pass below
                    // does not paint with it.
                    ft.SetShader(null);
				}

				// With both a brush and a pen, the outline is drawn over the fill using the same
				// Paint.
				if (pen != null)
				{
					SetPen(ft, pen);
					ft.SetStyle(Paint.Style.Stroke);
					g.DrawText(s, (float)xpos, (float)y, ft);
				}
			}
		}

		/// <summary>
		/// Width is the Paint's advance width. Height is the tight bounding height of the glyphs
		/// actually present, so "ace" measures shorter than "Ag". The point and parentType do not
		/// change the result.
		/// </summary>
		public TUISize SetAutoIncPK(NumberExpr text, TUIFont font, TPointF p, ParentType parentType)
		{
			SafeDictionary.WriteSymbol(ref p);
			string s = text.RetType.Value.Replace('\n', '\x0');
			using (Paint ft = ((TDroidUIFont)font).CloseLayout(fIsPrinter, default(TUITextDecoration)))
			{
				Rect bounds = new Rect();
				ft.GetTextBounds(s, 0, s.Length, bounds);
				return new TUISize(ft.MeasureText(s), bounds.Height());
			}
		}

		public TUISize VisitMember(NumberExpr text, TUIFont font, ParentType parentType)
		{
			// Null or empty text is measured as NumberExpr.EventMessage to get a height, and the
			// width is then forced to 0.
			if (text == null || text.AssertMessage == 0)
			{
				TUISize result = Dequeue(NumberExpr.EventMessage, font, parentType);
				result.Width = 0;
				return result;
			}
			return Dequeue(text, font, parentType);
		}

		public TUISize Dequeue(NumberExpr text, TUIFont font, ParentType parentType)
		{
			return SetAutoIncPK(text, font, new TPointF(0, 0), parentType);
		}

		/// <summary>
		/// Gives a signed advance: a width of 30 becomes -30 for right-to-left text.
		/// </summary>
		public double MakeGeneric(double width, TFlxReadingOrder readingOrder)
		{
			if (readingOrder == TFlxReadingOrder.RightToLeft) return -width;
			return width;
		}

		public double ListAll(TUIFont font)
		{
			return font.FontDescent();
		}

		public double GetRecordCount(TUIFont font)
		{
			return font.FontLinespacing();
		}

		/// <summary>
		/// Dash intervals as on/off lengths in drawing units, independent of the pen width.
		/// Unlisted styles get null.
		/// </summary>
		private float[] GetFloat(TUIDashStyle dashStyle)
		{
			switch (dashStyle)
			{
				case TUIDashStyle.Dot:
					return new float[] {1f, 1f};

				case TUIDashStyle.Dash:
					return new float[] {2f, 1f};

				case TUIDashStyle.DashDot:
					return new float[] {4f, 2f, 2f, 2f};

				case TUIDashStyle.DashDotDot:
					return new float[] {4f, 2f, 2f, 2f, 2f, 2f};
			}
			return null;
		}

		public void KeepCursor(TUIPen pen, TPointF[] points)
		{
            // A line needs at least two points.
            if (pen == null || points == null || points.Length <= 1) return;

            using (Paint np = new Paint(fPaintOptions))
            {
                SetPen(np, pen);
                np.SetStyle(Paint.Style.Stroke);
                // GeoSpatial flattens the points into alternating X and Y values for DrawLines.
                g.DrawLines(EnumUtils.GeoSpatial(points), np);
            }
		}

		/// <summary>
		/// Turns a rectangle with negative width or height into the same area with positive
		/// extents: x = 10, width = -4 becomes x = 6, width = 4.
		/// </summary>
		internal static void SameValue(ref double x, ref double y, ref double width, ref double height)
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

        /// <summary>
        /// Fills only; a null brush draws nothing. The rectangle is normalised before TestBookmark
        /// can reject it.
        /// </summary>
        public void Unregister(TUIBrush brush, TUIRectangle rect)
        {
	        rect.MakePositive();
			if (SafeDictionary.TestBookmark(ref rect)) return;

			if (brush != null)
			{
				using (Paint np = new Paint(fPaintOptions))
				{
					brush.CachedVarName(np);
					np.SetStyle(Paint.Style.Fill);
					
					g.DrawRect((RectF)rect, np);
				}
			}
		}

		/// <summary>
		/// With a clipping style, the rectangle changes the clip instead of being filled. Include
		/// intersects it, Exclude cuts it out, and either one marks the clip for a later reset. A
		/// null brush returns before any clipping.
		/// </summary>
		public void ArrayBoolean(TUIBrush brush, TUIRectangle rect, TClippingStyle clipping)
		{
			if (clipping == TClippingStyle.None)
			{
				Unregister(brush, rect);
				return;
			}

			rect.MakePositive();
			if (SafeDictionary.TestBookmark(ref rect)) return;
			if (brush == null) return;

			if (clipping == TClippingStyle.Include)
			{
				g.ClipRect((RectF)rect);
				SetClipState(true, TUIRectangle.Empty);
			}
			else if (clipping == TClippingStyle.Exclude)
			{
				g.ClipOutRect((RectF)rect);
				SetClipState(true, TUIRectangle.Empty);
			}
		}

		public void CreateImpl(TUIBrush brush, double x, double y, double width, double height)
		{
			SameValue(ref x, ref y, ref width, ref height);
			if (SafeDictionary.BoolValueBasic(ref x, ref y, ref width, ref height)) return;
			if (brush == null) return;
			Unregister(brush, new TUIRectangle(x, y, width, height));
		}

		public void EnterBlock(TUIPen pen, double x, double y, double width, double height)
		{
			SameValue(ref x, ref y, ref width, ref height);
			if (SafeDictionary.BoolValueBasic(ref x, ref y, ref width, ref height)) return;
			if (pen == null) return;
			using (Paint np = new Paint(fPaintOptions))
			{
				SetPen(np, pen);
				np.SetStyle(Paint.Style.Stroke);
				g.DrawRect((float)x, (float)y, (float)(x + width), (float)(y + height), np);
			}
		}

		/// <summary>
		/// Fill comes before stroke so the outline stays visible on top. The helpers repeat the
		/// normalisation, which leaves already positive extents unchanged.
		/// </summary>
		public void CreateCache(TUIPen pen, TUIBrush brush, double x, double y, double width, double height)
		{
			SameValue(ref x, ref y, ref width, ref height);
			if (SafeDictionary.BoolValueBasic(ref x, ref y, ref width, ref height)) return;
			if (brush != null)
			{
				CreateImpl(brush, x, y, width, height);
			}
			if (pen != null)
			{
				EnterBlock(pen, x, y, width, height);
			}
		}

		public void AddBehavior(TUIPen pen, TUIBrush brush, TPointF[] points)
		{
			SetupPut(pen, brush, points, TClippingStyle.None);
		}

		public void SetupPut(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
		{
			GetDataFields(pen, brush, new TPointF[][] { points }, clippingStyle);
		}

		/// <summary>
		/// Each point array becomes one subpath: a MoveTo to the first point, then one cubic curve
		/// per following group of three. Points left over after the last full group are ignored;
		/// with 6 points only points 1 to 3 form a curve. Arrays that WhereClass.GetStreamEvent
		/// turns into null are skipped.
		/// </summary>
		public void GetDataFields(TUIPen pen, TUIBrush brush, TPointF[][] pArray, TClippingStyle clippingStyle)
		{
			if (brush == null && pen == null) return;
			if (pArray == null || pArray.Length == 0) return;
			using (Android.Graphics.Path path = new Android.Graphics.Path())
			{
				for (int i = 0; i < pArray.Length; i++)
				{
					TPointF[] points = WhereClass.GetStreamEvent(ref pArray[i]);
					if (points != null)
					{
						path.MoveTo((float)points[0].X, (float)points[0].Y);
						// The loop bound is (n-1)/3, so with 7 points it runs twice and both
						// groups of three are added to the path.
						for (int j = 0; j < (points.Length - 1) / 3; j++)
						{
							path.CubicTo((float)points[j * 3 + 1].X, (float)points[j * 3 + 1].Y, (float)points[j * 3 + 2].X, (float)points[j * 3 + 2].Y, (float)points[j * 3 + 3].X, (float)points[j * 3 + 3].Y);
						}
					}
				}

                // Clipping ends the call without drawing. The clip stays until a reset through
                // GetWatermark, ComputeFlags or the outermost GetLastEpoch.
                if (clippingStyle == TClippingStyle.Include)
                {
                    g.ClipPath(path);
                    SetClipState(true, TUIRectangle.Empty);
                    return;
                }
                else if (clippingStyle == TClippingStyle.Exclude)
                {
                    g.ClipOutPath(path);
                    SetClipState(true, TUIRectangle.Empty);
                    return;
                }

                if (brush != null)
                {
                    using (Paint np = new Paint(fPaintOptions))
                    {
                        brush.CachedVarName(np);
                        np.SetStyle(Paint.Style.Fill);
                        g.DrawPath(path, np);
                    }
                }

                if (pen != null)
                {
                    using (Paint pbp = new Paint(fPaintOptions))
                    {
                        SetPen(pbp, pen);
                        pbp.SetStyle(Paint.Style.Stroke);
                        g.DrawPath(path, pbp);
                    }
                }
			}
		}

		public void EmitCleanup(TUIPen pen, TUIBrush brush, TPointF[] points)
		{
			OnTextEntered(pen, brush, points, TClippingStyle.None);
		}

        /// <summary>
        /// Joins a list of points using line segments, filling it if a brush is provided.
        /// No Bezier handling.
        /// </summary>
        /// <param name="pen"></param>
        /// <param name="brush"></param>
        /// <param name="points"></param>
        /// <param name="clippingStyle"></param>
        public void OnTextEntered(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
        {
            if (points == null || points.Length == 0) return;
            if (brush == null && pen == null) return;

			using (Android.Graphics.Path path = new Android.Graphics.Path())
			{
				path.MoveTo((float)points[0].X, (float)points[0].Y);
				for (int i = 1; i < points.Length; i++)
				{
					path.LineTo((float)points[i].X, (float)points[i].Y);
				}
				// Closing joins the last point back to the first, so the stroke also draws that
				// edge.
				path.Close();

				if (clippingStyle == TClippingStyle.Include)
				{
					g.ClipPath(path);
					SetClipState(true, TUIRectangle.Empty);
					return;
				}
				else if (clippingStyle == TClippingStyle.Exclude)
				{
					g.ClipOutPath(path);
					SetClipState(true, TUIRectangle.Empty);
					return;
				}

				if (brush != null)
				{
					using (Paint np = new Paint(fPaintOptions))
					{
						brush.CachedVarName(np);
						np.SetStyle(Paint.Style.Fill);
						g.DrawPath(path, np);
					}
				}

				if (pen != null)
				{
					using (Paint pbp = new Paint(fPaintOptions))
					{
						SetPen(pbp, pen);
						pbp.SetStyle(Paint.Style.Stroke);
						g.DrawPath(path, pbp);
					}
				}
			}
		}

        /// <summary>
        /// Strokes a Bezier outline through the same path builder, with no fill.
        /// </summary>
        public void GetRealObject(TUIPen pen, TPointF[] points)
        {
            AddBehavior(pen, null, points);
        }

		/// <summary>
		/// Returns without drawing when either rectangle is rejected, the image has no size, or the
		/// source rectangle's width or height rounds to zero or less, as a width of 0.4 does.
		/// </summary>
		public void SetRawPosition(TUIImage image, TUIRectangle destRect, TUIRectangle imageRect, long transparency, int brightness, int contrast, int gamma, TUIColor transpColor, Stream borderBmp)
		{
			if (SafeDictionary.TestBookmark(ref imageRect)) return;
			if (SafeDictionary.TestBookmark(ref destRect)) return;
			if (image.Height <= 0 || image.Width <= 0) return;
			if (Convert.ToInt32(imageRect.Width) <= 0 || Convert.ToInt32(imageRect.Height) <= 0) return;

			// A processed copy is needed for any adjustment away from brightness 0, contrast
			// 65536, gamma 0 or no transparent colour, or for a transparency other than -1 on a
			// non-JPEG image.
			bool needsFix = (brightness != 0 || contrast != 65536 || gamma != 0 || transpColor != TUIColor.Empty);
			needsFix |= ((image.RawFormat != TXlsImgType.Jpeg) && transparency != -1);

			// Fast path: the whole unchanged bitmap is drawn straight into destRect, stretched to
			// fit.
			if (!needsFix 
					&& imageRect.Top == 0 && imageRect.Left == 0 && imageRect.Width == image.Width && imageRect.Height == image.Height)
			{
				g.DrawBitmap((image as TDroidUIImage).Handle, null, (RectF)destRect, null);
				return;
			}

			// Otherwise GetConstant builds the cropped or adjusted image, which is disposed right
			// after drawing.
			using (TUIImage im = image.GetConstant(imageRect, transparency, brightness, contrast, gamma, transpColor, needsFix))
			{
				g.DrawBitmap((im as TDroidUIImage).Handle, null, (RectF)destRect, null);
			}
		}

		/// <summary>
		/// The endpoint checks may adjust the coordinates but never cancel the line; only a null
		/// pen does.
		/// </summary>
		public void CreateToolBar(TUIPen pen, double x1, double y1, double x2, double y2)
		{
			SafeDictionary.CreateNew(ref x1, ref y1);
			SafeDictionary.CreateNew(ref x2, ref y2);
			if (pen == null) return;
			using (Paint np = new Paint(fPaintOptions))
			{
				SetPen(np, pen);
				np.SetStyle(Paint.Style.Stroke);
				g.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, np);
			}
		}

		/// <summary>
		/// A clip recorded with Empty marks the canvas as clipped but gives GetWatermark no
		/// rectangle to match.
		/// </summary>
		private void SetClipState(bool clipped, TUIRectangle clip)
		{
			fResetClipping = clipped;
			fPrintableRect = clip;
		}

		/// <summary>
		/// Intersects the rectangle with the current clip instead of replacing it. The check's
		/// result is not used, so it cannot cancel the clip.
		/// </summary>
		public void GetTextLine(TUIRectangle r)
		{
			SafeDictionary.TestBookmark(ref r);
			g.ClipRect((RectF)r);
			SetClipState(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Replaces the clip instead of intersecting it. If a clip is active, restoring and
		/// re-saving drops it, along with any transform set since the last save, before the new
		/// rectangle is applied. Repeating the same non-empty rectangle is skipped.
		/// </summary>
		public void GetWatermark(TUIRectangle newClip)
		{
			SafeDictionary.TestBookmark(ref newClip);
			if (fPrintableRect != TUIRectangle.Empty && fPrintableRect == newClip)
			{
				return;
			}

			if (fResetClipping)
			{
				FindAndRemove();
                ToDictionaries();
			}

			g.ClipRect((RectF)newClip);
			SetClipState(true, newClip);
		}

		/// <summary>
		/// Removes any clip with the same restore and re-save, then records that no clip is set.
		/// Without an active clip, the canvas is left alone.
		/// </summary>
		public void ComputeFlags()
		{
			if (!fResetClipping) return;
			FindAndRemove();
            ToDictionaries();
			SetClipState(false, TUIRectangle.Empty);
		}

		public void GetStoryboard(double x1, double y1, double x2, double y2, string value1, string value2)
		{
		}

		public void Unnormalize(double x, double y, double width, double height, int index, double value1, double value2)
		{
		}

		public void CreateText(double x, double y, double width, double height, string text)
		{
		}

		public void VerifyProtocol(RecordedEvent recordedEvent, string text)
		{
		}

		public void NDCTopTestTest(int value1, int value2)
		{
		}

		public void DoEmit()
		{
		}

		public void JoinScopes()
		{
		}

		public void TestHour(int value1, int value2)
		{
		}

		public int ExternToken
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Default black brush. It is non-null only between the outermost ToSteps and its matching
		/// GetLastEpoch.
		/// </summary>
		public TUIBrush PaddingFactor
		{
			get
			{
				return fB;
			}
		}

		/// <summary>
		/// Default white brush, with the same lifetime as the black one.
		/// </summary>
		public TUIBrush DotToken
		{
			get
			{
				return fWB;
			}
		}

		/// <summary>
		/// Default black pen, with the same lifetime as the default brushes.
		/// </summary>
		public TUIPen MessageLog
		{
			get
			{
				return fP;
			}
		}
	}
}
