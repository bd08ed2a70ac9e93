/*
 * Draws spreadsheet content onto an Android Canvas. StringBuffer takes pen, brush, text, line,
 * rectangle, polygon, Bezier-path and image calls and turns each into Canvas calls that use a
 * short-lived Paint. Its drawing state is the canvas save stack plus the hasClip/clipBounds pair.
 * A scene is opened by GetILCode and closed by a matching CheckObject; only the outermost pair
 * saves or restores the canvas and creates or disposes the shared black and white brushes and pen.
 * ConsoleTable builds a Bitmap-backed canvas, hands out StringBuffer or TDroidUIGraphics views
 * over it and finally gives the bitmap away as an image. SubBar converts gradient stops to and
 * from parallel position and color arrays.
 */
namespace FlexCel.Draw {
	using System;
	using FlexCel.Core;
	using Android.Graphics;
	
	/// <summary>
	/// Each draw method builds its Paint from paintFlags and disposes it before returning. The
	/// wrapped canvas is disposed only when the constructor was told this instance owns it.
	/// </summary>
	internal class StringBuffer: StatsStorage {
		Canvas canvas;
		TUIBrush blackBrush;
		TUIBrush whiteBrush;
		TUIPen blackPen;
		/// <summary>
		/// Counts nested GetILCode calls, so inner begin/end pairs leave the canvas and the shared
		/// brushes alone. Unbalanced ends push it below zero, and CheckObject then returns early.
		/// </summary>
		int sceneLevel = 0;
		bool antiAlias;
		bool ownsCanvas;
		/// <summary>
		/// FilterBitmap is always set and AntiAlias is added only when anti-aliasing was requested.
		/// Every Paint created by this class starts from these flags.
		/// </summary>
		PaintFlags paintFlags;
		bool hasClip;
		/// <summary>
		/// Set to true by every clip operation; clipBounds holds a real rectangle only after
		/// AppendSelector and is Empty after intersect or difference clips, whose resulting shape
		/// is not computed.
		/// </summary>
		TUIRectangle clipBounds;
		internal StringBuffer(Canvas aCanvas, bool aAntiAlias, bool aOwnsCanvas) {
			canvas = aCanvas;
			ownsCanvas = aOwnsCanvas;
			hasClip = false;
			antiAlias = aAntiAlias;
			clipBounds = TUIRectangle.Empty;
			paintFlags = PaintFlags.FilterBitmap;
			if (aAntiAlias) paintFlags |= PaintFlags.AntiAlias;
		}
		
		/// <summary>
		/// Drops the canvas; it is disposed only when owned, and nulling it makes a second call do
		/// nothing.
		/// </summary>
		public void GetLink() {
			if (canvas != null)
			{
				if (ownsCanvas) this.canvas.Dispose();
				canvas = null;
			}
		}
		
		/// <summary>
		/// Two save levels are pushed. CheckObject pops both to return to the state before the
		/// scene, and AllowAccess pops and re-pushes the inner one to drop clips while keeping the
		/// count at two.
		/// </summary>
		public void GetILCode() {
			sceneLevel++;
			if (sceneLevel > 1) return;
			
			AssertCode();
			AssertCode();
			blackBrush = TUISolidBrush.Create(Colors.Black);
			whiteBrush = TUISolidBrush.Create(Colors.White);
			blackPen = TUIPen.Create(Colors.Black);
		}
		
		/// <summary>
		/// Runs only when the outermost scene ends. The two restores match the two saves in
		/// GetILCode, and the shared brushes and pen are disposed even if the canvas was already
		/// released.
		/// </summary>
		public void CheckObject() {
			sceneLevel--;
			if (sceneLevel != 0) return;
			
			if (canvas != null)
			{
				Test2x1x1();
				Test2x1x1();
				SetClipBounds(false, TUIRectangle.Empty);
			}
			if (blackBrush != null) blackBrush.Dispose();
			blackBrush = null;
			if (whiteBrush != null) whiteBrush.Dispose();
			whiteBrush = null;
			if (blackPen != null) blackPen.Dispose();
			blackPen = null;
	
		}
		
		/// <summary>
		/// Empty unless the most recent clip was set with AppendSelector.
		/// </summary>
		public TUIRectangle EndKey { 
			get {return clipBounds;}
		} 
	
		/// <summary>
		/// Rotates about (x, y) by moving that point to the origin, rotating by -angle degrees and
		/// moving it back, so the point itself stays fixed. No rotation is applied when
		/// BrushSorter.CreateFromName returns true.
		/// </summary>
		public void GetFakeUrl(double x, double y, double angle) {
			if (BrushSorter.CreateFromName(ref x, ref y))
				return;
	
			canvas.Translate((float)x, (float)y);
			canvas.Rotate((float)-angle);
			canvas.Translate((float)-x, (float)-y);
		}
		
		/// <summary>
		/// Reads the canvas matrix row by row into v and applies only its affine part, ignoring the
		/// perspective row. Example: scale 2 and translation (10, 5) map (3, 4) to (2·3+10, 2·4+5)
		/// = (16, 13).
		/// </summary>
		public TPointF AssertDynamic(TPointF point) {
			BrushSorter.DoSomething(ref point);
	
			Matrix m = canvas.Matrix;
			float[] v = new float[9];
			m.GetValues(v);
			TPointF newP = new TPointF((v[0] * point.X + v[1] * point.Y + v[2]), (v[3] * point.X + v[4] * point.Y + v[5]));
			return newP;
		}

		/// <summary>
		/// Returns the affine part of the canvas matrix as scaleX, skewY, skewX, scaleY, transX,
		/// transY, taking entries 0, 3, 1, 4, 2, 5 of the row-major array.
		/// </summary>
		public double[] EnsurePositive() { 
			Matrix m = canvas.Matrix;
			float[] v = new float[9];
			m.GetValues(v);
			return new double[] {v[0], v[3], v[1], v[4], v[2], v[5]};

		} 
		
		public void IsRunningOnMac(double x, double y) {
			canvas.Scale((float)x, (float)y);
		}
		
		/// <summary>
		/// Pushes one save level; it must be balanced by AutoFormatter, or the two restores in
		/// CheckObject pop the wrong levels.
		/// </summary>
		public void IsUpperCase() {
			AssertCode();
		}
		
		public void AutoFormatter() {
			Test2x1x1();
		}
		
		public void AssertCode() {
			canvas.Save();
		}
		
		public void Test2x1x1() {
			canvas.Restore();	
		}

		/// <summary>
		/// Only color and width are set for solid pens, which relies on each Paint being fresh.
		/// Other dash styles get a dash effect whose lengths are in canvas units and are not scaled
		/// by the pen width.
		/// </summary>
		private void SetPen(Paint str, TUIPen pen) {
			str.Color = (Color)pen.Color;
			str.StrokeWidth = (float)pen.Width;
			
			if (pen.DashStyle != TUIDashStyle.Solid) 
			{
				float[] Pattern = GetDashPattern(pen.DashStyle);
				DashPathEffect dpe = new DashPathEffect(Pattern, 0);
				try
				{
					str.SetPathEffect(dpe);
				}
				finally
				{
					dpe.Dispose();
				}
			}
		}

		/// <summary>
		/// Fills the text with the brush and draws no outline.
		/// </summary>
		public void SkipIf(string text, TUIFont font, TUIBrush brush, double x, double y, TFlxReadingOrder readingOrder) { 
			GetMemberNames(text, font, null, brush, x, y, readingOrder);
		} 

		/// <summary>
		/// Newlines are replaced with '\0' so DrawText lays the string out as one line at baseline
		/// y. The fill is drawn first and the outline second, so the outline lies on top. The
		/// shader is cleared in between, so a shader set by the brush does not carry into the pen
		/// pass.
		/// </summary>
		public void GetMemberNames(string bstr, TUIFont fontObj, TUIPen textborder, TUIBrush textfill, double x, double y, TFlxReadingOrder ReadingOrder) {
			if (BrushSorter.CreateFromName(ref x, ref y))
				return;
			
			bstr = bstr.Replace('\n', '\0');
			using (Paint ps = ((TDroidUIFont)fontObj).GenerateArgs(this.antiAlias))
			{
				if (textfill != null)
				{
					textfill.ReadText(ps);
					ps.SetStyle(Paint.Style.Fill);
					canvas.DrawText(bstr, (float)x, (float)y, ps);
					ps.SetShader(null);
				}
				if (textborder != null) 
				{
					SetPen(ps, textborder); 
					ps.SetStyle(Paint.Style.Stroke);
					canvas.DrawText(bstr, (float)x, (float)y, ps);
				}
			
			}
		}

		
		/// <summary>
		/// Returns the tight ink bounds that GetTextBounds gives for the glyphs, measured with the
		/// font's Paint. The size depends only on the text and the font.
		/// </summary>
		public TUISize PrintHashCode(string text, TUIFont fontObj, TPointF origin) { 
			BrushSorter.DoSomething(ref origin);
			text = text.Replace('\n', '\0');
			using (Paint ps = ((TDroidUIFont)fontObj).GenerateArgs(this.antiAlias))
			{
				Rect bounds = new Rect();
				ps.GetTextBounds(text, 0, text.Length, bounds);
				return new TUISize(bounds.Width(), bounds.Height());
			}
		}
		
		/// <summary>
		/// For null or empty text it measures "Mg" and then zeroes the width, so the caller still
		/// gets a line height for the font.
		/// </summary>
		public TUISize GetIndexOf(string text, TUIFont fontObj) {
			if (text == null || text.Length == 0) 
			{
				var ret = LayoutWidgets("Mg", fontObj);
				ret.Width = 0;
				return ret;
			}
			else return LayoutWidgets(text, fontObj);
		}
		
		public TUISize LayoutWidgets(string s, TUIFont FontObj) {
			return PrintHashCode(s, FontObj, new TPointF(0,0));
		}

		public double SetDefault(TUIFont fontObj) { 
			return fontObj.FontDescent();
		}
		
		public double DefineMethods(TUIFont fontObj) {
			return fontObj.FontLinespacing();
		}
		
		/// <summary>
		/// Alternating on/off lengths. For example Dash {2, 1} draws 2 units and skips 1, and
		/// DashDot {4, 2, 2, 2} draws a 4-unit dash, a gap, a 2-unit dot and another gap. Unlisted
		/// styles yield null.
		/// </summary>
		private float[] GetDashPattern(TUIDashStyle dashStyle) {
			switch (dashStyle) {
				case TUIDashStyle.Dot:
					return new float[] {(float)1, 1f, };
				case TUIDashStyle.Dash:
					return new float[] {(float)2, 1f, };
				case TUIDashStyle.DashDot:
					return new float[] {(float)4, 2f, 2f, 2f, };
				case TUIDashStyle.DashDotDot:
					return new float[] {(float)4, 2f, 2f, 2f, 2f, 2f, };
				default:
					return null;
			}
		}

		/// <summary>
		/// At least two points are needed to draw anything, and nothing is drawn without a pen.
		/// </summary>
		public void GetEvent(TUIPen pen, TPointF[] points) {
			if (pen == null || points == null || points.Length <= 1) return;
			using (Paint ps = new Paint(this.paintFlags))
			{
				SetPen(ps, pen); 
				ps.SetStyle(Paint.Style.Stroke);
				canvas.DrawLines(ArgbFunction.CreateEntry(points), ps); 
			}
		}

		/// <summary>
		/// Turns a negative size into a positive one while keeping the same covered area. Example:
		/// x = 10, width = -4 becomes x = 6, width = 4, which still spans 6 to 10.
		/// </summary>
		internal static void GetOptionParts(ref double x, ref double y, ref double width, ref double height) {
			if (width < 0) {width = -width; x = x - width;}
			if (height < 0) {height = -height; y = y - height;}
		}
		
		/// <summary>
		/// Fills the rectangle with the brush only; no outline is drawn. A rectangle rejected by
		/// BrushSorter.VoidTest draws nothing.
		/// </summary>
		public void NumberFromText(TUIBrush brush, TUIRectangle rectangle) {
			rectangle.MakePositive();
			if (BrushSorter.VoidTest(ref rectangle)) return;
			if (brush != null) {                   
				using (Paint ps = new Paint(this.paintFlags)) {
					brush.ReadText(ps); 
					ps.SetStyle(Paint.Style.Fill);
					canvas.DrawRect((RectF)rectangle, ps);
				}
			}
			
		}

		/// <summary>
		/// With a clip style the rectangle changes the clip and draws nothing. The clip is applied
		/// only when a brush is given, and the recorded bounds become Empty.
		/// </summary>
		public void GetLoginUrl(TUIBrush brush, TUIRectangle rectangle, TClippingStyle clipstyle) {
			if (clipstyle == TClippingStyle.None) {
				NumberFromText(brush, rectangle);
				return;
			}
			rectangle.MakePositive();
			if (BrushSorter.VoidTest(ref rectangle) ) return;

			if (brush == null)  return;
			
			switch (clipstyle) {
				case TClippingStyle.Exclude:
					canvas.ClipRect((RectF)rectangle, Region.Op.Difference);
					SetClipBounds(true, TUIRectangle.Empty);
					break;
				case TClippingStyle.Include:
					canvas.ClipRect((RectF)rectangle, Region.Op.Intersect);
					SetClipBounds(true, TUIRectangle.Empty);
					break;
			}
		}

		/// <summary>
		/// Normalizes the rectangle before the BrushSorter.Input6 check, then fills through
		/// NumberFromText, where the second normalization has no further effect.
		/// </summary>
		public void AsMapped(TUIBrush brush, double x, double y, double width, double height) {
			GetOptionParts(ref x, ref y, ref width, ref height);
			if (BrushSorter.Input6(ref x, ref y, ref width, ref height))
				return;
			
			if (brush == null) return;
			NumberFromText(brush, new TUIRectangle(x, y, width, height));
		}

		/// <summary>
		/// Strokes the rectangle edge from (x, y) to (x + width, y + height) after the same
		/// normalization and skip check.
		/// </summary>
		public void GetExtensions(TUIPen pen, double x, double y, double width, double height) {
			GetOptionParts(ref x, ref y, ref width, ref height);
			if (BrushSorter.Input6(ref x, ref y, ref width, ref height)) return;
			if (pen == null) return;
			using (Paint ps = new Paint(this.paintFlags))
			{
				SetPen(ps, pen); 
				ps.SetStyle(Paint.Style.Stroke);
				canvas.DrawRect((float)x, (float)y, (float)(x + width), (float)(y + height), ps);
			}
		}

		/// <summary>
		/// The fill is drawn before the outline, so the pen stroke stays visible over the brush.
		/// </summary>
		public void AnimateHide(TUIPen pen, TUIBrush brush, double x, double y, double width, double height) {
			GetOptionParts(ref x, ref y, ref width, ref height);
			if (BrushSorter.Input6(ref x, ref y, ref width, ref height)) return;
			if (brush != null) AsMapped(brush, x, y, width, height);
			if (pen != null) GetExtensions(pen, x, y, width, height);
		}

		public void MDCTest(TUIPen pen, TUIBrush brush, TPointF[] points) {
			ReadModules(pen, brush, points, TClippingStyle.None);
		}

		public void ReadModules(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clipstyle) {
			SetRange(pen, brush, new TPointF[][] {points}, clipstyle);
		}
		
		/// <summary>
		/// Every sub-path goes into one Path, so fill and clip use that Path's default fill rule
		/// across all of them. A sub-path for which MvxCoordinates.ReadStream returns null is
		/// skipped. With Exclude or Include the path only clips, and the pen and brush are not
		/// used.
		/// </summary>
		public void SetRange(TUIPen pen, TUIBrush brush, TPointF[][] paths, TClippingStyle clipstyle) {
			if (brush == null && pen == null) return;
			if (paths == null || paths.Length == 0) return;
			using (Android.Graphics.Path ph = new Android.Graphics.Path()){
				for (int i = 0; i < paths.Length; i++) 
				{
					TPointF[] pts = MvxCoordinates.ReadStream(ref paths[i]);
					if (pts == null) continue;
					ph.MoveTo((float)pts[0].X, (float)pts[0].Y);
					// Each cubic segment needs three points after the start, so a path of n points
					// gives (n-1)/3 segments, one per iteration. Example: 7 points give
					// (7-1)/3 = 2 iterations, drawing curves from points 0 to 3 and 3 to 6.
					for (int j = 0; j < (pts.Length - 1) / 3; j++) 
					{
						ph.CubicTo((float)pts[1 + j * 3].X, (float)pts[1 + j * 3].Y, (float)pts[2 + j * 3].X, (float)pts[2 + j * 3].Y, (float)pts[3 + j * 3].X, (float)pts[3 + j * 3].Y);
					}
				}
	
				switch (clipstyle) {
					case TClippingStyle.Exclude:
						canvas.ClipPath(ph, Region.Op.Difference);
						SetClipBounds(true, TUIRectangle.Empty);
						break;
					case TClippingStyle.Include:
						canvas.ClipPath(ph, Region.Op.Intersect);
						SetClipBounds(true, TUIRectangle.Empty);
						break;
					default:
						if (brush != null) 
						{                   
							using (Paint ps = new Paint(this.paintFlags))
							{
								brush.ReadText(ps);
								ps.SetStyle(Paint.Style.Fill);
								canvas.DrawPath(ph, ps);
							}
						}
						if (pen != null) 
						{
							using (Paint ps = new Paint(this.paintFlags))
							{
								SetPen(ps, pen); 
								ps.SetStyle(Paint.Style.Stroke);
								canvas.DrawPath(ph, ps);
							}
						}
						break;
				}
			}
		}

		public void GetFakeUser(TUIPen pen, TUIBrush brush, TPointF[] points) {
			Unmap1(pen, brush, points, TClippingStyle.None);
		}
		
		/// <summary>
		/// Builds a closed polygon by joining the points with straight lines and closing back to
		/// the first point. A clip style only clips; otherwise the fill is drawn first and the
		/// outline second.
		/// </summary>
		public void Unmap1(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clipstyle) {
			if (points == null || points.Length == 0) return;
			if (brush == null && pen == null) return;
			
			using (Android.Graphics.Path ph = new Android.Graphics.Path()) {
				ph.MoveTo((float)points[0].X, (float)points[0].Y);
				for (int j = 1; j < points.Length; j++) 
				{
					ph.LineTo((float)points[j].X, (float)points[j].Y);
				}
				ph.Close();
				
				switch (clipstyle) {
					case TClippingStyle.Exclude:
						canvas.ClipPath(ph, Region.Op.Difference);
						SetClipBounds(true, TUIRectangle.Empty);
						break;
					case TClippingStyle.Include:
						canvas.ClipPath(ph, Region.Op.Intersect);
						SetClipBounds(true, TUIRectangle.Empty);
						break;
					default:
						if (brush != null) 
						{
							using (Paint ps = new Paint(this.paintFlags))
							{
                                brush.ReadText(ps);
                                ps.SetStyle(Paint.Style.Fill);
                                canvas.DrawPath(ph, ps); 
							}
						}
						if (pen != null)
						{
							using (Paint ps = new Paint(this.paintFlags))
							{
								SetPen(ps, pen); 
                                ps.SetStyle(Paint.Style.Stroke);
                                canvas.DrawPath(ph, ps);
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// Draws only the Bezier outline with the pen, with no fill.
		/// </summary>
		public void SaveSettings(TUIPen pen, TPointF[] points) {
			MDCTest(pen, null, points);
		}

		/// <summary>
		/// An image whose width or height is zero or less draws nothing. The source size is checked
		/// after Convert.ToInt32 rounding, so a source 0.4 wide rounds to 0 and is skipped.
		/// </summary>
		public void WithHeaders(TUIImage Img, TUIRectangle dest, TUIRectangle src, long TransparentColor, int HDitherControl, int VDitherControl, int ColorBrightness, TUIColor RecolorColor, System.IO.Stream ImgStream) {
			if (BrushSorter.VoidTest(ref src)) return;
			if (BrushSorter.VoidTest(ref dest)) return;
			if (Img.Height <= 0 || Img.Width <= 0) return;
			if (Convert.ToInt32(src.Width) <= 0 || Convert.ToInt32(src.Height) <= 0) return;
			
			// simplePaste becomes true when any adjustment is requested: HDitherControl non-zero,
			// VDitherControl other than 0x00010000, a brightness change, a recolor, or a
			// transparent color on a non-JPEG image.
			bool simplePaste = (HDitherControl != 0 || VDitherControl != 0x00010000 || ColorBrightness != 0 || RecolorColor != TUIColor.Empty);
			simplePaste = simplePaste || (Img.RawFormat != TXlsImgType.Jpeg && TransparentColor != -1);
			// Fast path: with no adjustments and a source that covers the whole image, the bitmap
			// is scaled straight into dest.
			if (!simplePaste && src.Top == 0 && src.Left == 0 && src.Width == Img.Width && src.Height == Img.Height)  
			{
				canvas.DrawBitmap((Img as TDroidUIImage).Handle, null, (RectF)dest, null);
			}
			else 
			{
				// Otherwise SetDropDups produces a separate image from src and the adjustment
				// settings, and that image is disposed right after it is drawn.
				using (TUIImage Img1 = Img.SetDropDups(src, TransparentColor, HDitherControl, VDitherControl, ColorBrightness, RecolorColor, simplePaste))
				{
					canvas.DrawBitmap((Img1 as TDroidUIImage).Handle, null, (RectF)dest, null);
				}
			}
		}

		/// <summary>
		/// Strokes a single segment with the pen; without a pen nothing is drawn.
		/// </summary>
		public void ModeEncoding(TUIPen pen, double x1, double y1, double x2, double y2) {
			BrushSorter.CreateFromName(ref x1, ref y1);
			BrushSorter.CreateFromName(ref x2, ref y2);
			if (pen == null) return;
			using (Paint ps = new Paint(this.paintFlags)) 
			{
				SetPen(ps, pen); 
				ps.SetStyle(Paint.Style.Stroke);
				canvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, ps);
			}
		}

		void SetClipBounds(bool available, TUIRectangle bounds) {
			hasClip = available;
			clipBounds = bounds;	
		}
		
		/// <summary>
		/// Intersects the current clip with the rectangle; because the resulting shape is not
		/// tracked, the recorded bounds become Empty.
		/// </summary>
		public void BeforeMethod(TUIRectangle cliprect) {
			BrushSorter.VoidTest(ref cliprect);
			canvas.ClipRect((RectF)cliprect,  Region.Op.Intersect);
			SetClipBounds(true, TUIRectangle.Empty);
		}
		
		/// <summary>
		/// Replace discards the earlier clip, so the new clip is exactly setrect and that rectangle
		/// is recorded as the bounds.
		/// </summary>
		public void AppendSelector(TUIRectangle setrect) {
			BrushSorter.VoidTest(ref setrect);
			canvas.ClipRect((RectF)setrect,  Region.Op.Replace);
			SetClipBounds(true, setrect);
		}
		
		/// <summary>
		/// Popping and re-pushing the newest save level drops every clip and transform made since
		/// that save, and keeps the save count unchanged. It does nothing unless a clip has been
		/// recorded.
		/// </summary>
		public void AllowAccess() {
			if (!hasClip) return;
			Test2x1x1();
			AssertCode();
			SetClipBounds(false, TUIRectangle.Empty);
		}

		public void ReleaseChunk(double x, double y, double width, double height, string text, string link) {
		}

		public void IndexerGetter(double x, double y, double width, double height, int kind, double firstValue, double secondValue) {
		}

		public void UpdateRegistry(double x, double y, double width, double height, string text) {
		}

		public void IsInRole(IsEvent eventKind, string text) {
		}

		public void BuildDoc(int first, int second) {
		}

		public void ClearBundles() {
		}

		public void CheckDateTime() {
		}

		public void TestToBson(int first, int second) {
		}

		public int Bundles {
			get {return 0;}
		}

		/// <summary>
		/// These three return the shared objects, which are non-null only between the outermost
		/// GetILCode and its CheckObject.
		/// </summary>
		public TUIBrush RemovedItems {
			get {return blackBrush;}
		}

		public TUIBrush IndexBounds {
			get {return whiteBrush;}
		}

		public TUIPen Counter {
			get {return blackPen;}
		}
	}
	
}
namespace FlexCel.Draw {
	using System;
	using FlexCel.Core;
	using Android.Graphics;
	

	/// <summary>
	/// Holds gradient stops as two parallel arrays: FCompGenx holds positions and AllOperations
	/// holds packed ARGB colors. A default instance has null arrays, so CollectEvents throws until
	/// one of the fill methods has run.
	/// </summary>
	internal struct SubBar { 
		public int[] AllOperations; 
		public float[] FCompGenx; 

		/// <summary>
		/// Makes a two-stop gradient, with the start color at position 0 and the end color at
		/// position 1.
		/// </summary>
		public void GetNextInAEL(TUIColor startColor, TUIColor endColor) {
			FCompGenx = new float[2];
			FCompGenx[0] = 0;
			FCompGenx[1] = 1;

			AllOperations = new int[2];
			AllOperations[0] = (int)(Android.Graphics.Color)startColor;
			AllOperations[1] = (int)(Android.Graphics.Color)endColor;
		}

		/// <summary>
		/// The stop count comes from FCompGenx, so AllOperations must be at least as long.
		/// </summary>
		public TUIColorBlend CollectEvents() {
			TUIColorBlend blend = new TUIColorBlend(FCompGenx.Length);
			for (int i = 0; i < blend.Count; i++)
			{
				blend[i] = new TUIGradientStop(FCompGenx[i], (TUIColor)new Android.Graphics.Color(AllOperations[i]));
			}
			return blend;
		}
	
		public void RShiftByte(TUIColorBlend colorBlend) { 
			FCompGenx = new float[colorBlend.Count];
			AllOperations = new int[colorBlend.Count];

			for (int i = 0; i < colorBlend.Count; i++)
			{
				AllOperations[i] = (int)(Android.Graphics.Color)colorBlend[i].Color;
				FCompGenx[i] = (float)colorBlend[i].Position;
			}
		}
	} 
	
	/// <summary>
	/// Owns a Bitmap in ARGB8888 format and the canvas drawing into it. The bitmap's density is the
	/// resolution rounded to an integer.
	/// </summary>
	internal class ConsoleTable: EnumTypeExpr {
		Bitmap bitmap;
		TUISmoothingMode smoothingMode;
		Canvas canvas;
		double resolution;
		
		internal ConsoleTable(double aResolution, TUISmoothingMode aSmoothingMode, bool option, TUIInterpolationMode interpolationMode, TUIColor backgroundColor, int width, int height) {
			bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
			bitmap.Density = Convert.ToInt32(aResolution);
			resolution = aResolution;
			canvas = new Android.Graphics.Canvas(bitmap);
			// The bitmap is erased only for a non-empty background color; otherwise the new
			// bitmap's pixels are left unchanged.
			if (!backgroundColor.IsEmpty) 
				bitmap.EraseColor((int)(Android.Graphics.Color)backgroundColor);
			Verify = aSmoothingMode;
			ArgbFunction.Logical2(canvas, aResolution);
		}
		
		/// <summary>
		/// Anti-aliasing is on unless the mode is HighSpeed. The StringBuffer does not own the
		/// canvas, so releasing it leaves the canvas usable here until Dispose.
		/// </summary>
		internal override StatsStorage WithInterval() {
			return new StringBuffer(canvas, Verify != TUISmoothingMode.HighSpeed, false);
		}
		
		internal override TUIGraphics DetectFileType() {
			return new TDroidUIGraphics(canvas, resolution, false);
		}
		
		/// <summary>
		/// Hands the bitmap to the caller and clears the field, so Dispose no longer frees it; a
		/// second call wraps null.
		/// </summary>
		internal override TUIImage Initializer() {
			Bitmap returnImg = bitmap;
			bitmap = null;
			return new TDroidUIImage(returnImg);
		}
		
		internal override TUISmoothingMode Verify {
			get {return smoothingMode;}
			set {smoothingMode = value;}
		}
		
		protected override void Dispose(bool disposing) {
			if (disposing) 
			{
				if (bitmap != null) bitmap.Dispose();
				bitmap = null;
				if (canvas != null) canvas.Dispose();
				canvas = null;
			}
		}
	}
	
	internal static class ModuleForNancy {
		/// <summary>
		/// Sizes of zero or less are raised to 1 because Bitmap.CreateBitmap rejects them. The
		/// result is always ARGB8888 whatever colorDepth is given.
		/// </summary>
		public static TUIImage StartReceiving(int width, int height, ImageColorDepth colorDepth, double dpiX, double dpiY) {
			if (width <= 0) width = 1;
			if (height <= 0) height = 1;

			return new TDroidUIImage(Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888));
		}
	}
}
namespace FlexCel.Render {
	internal struct GlobalData 
	{
		public int AllowDocking;
		public double[] BlueChannel;
		/// <summary>
		/// Stores the array reference itself, not a copy, so later changes to values show through
		/// BlueChannel.
		/// </summary>
		public GlobalData(int index, double[] values) {AllowDocking = index; BlueChannel = values;}
	}
}
