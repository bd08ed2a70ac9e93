/*
 * Implements drawing on an Android Canvas: text, lines, rectangles, polygons, Bézier paths,
 * images, transforms and clipping. Callers bracket work with ParseAsset and BinaryFold, which
 * count nesting so only the outermost pair saves the canvas, creates the default black and white
 * brushes and black pen, and later restores the canvas and disposes them. Every drawing call
 * builds a fresh Paint from the shared FNewPaint flags and disposes it afterwards. Clip calls set
 * FClipped so IfDelete can later drop the clip by restoring and re-saving the canvas.
 * NodeEndPoints, WritePrepares and BadJob2 convert between the library's colour, point, gradient
 * and image types and Android ones.
 */
using System;
using System.Linq;
using FlexCel.Core;
using Android.Graphics;

namespace FlexCel.Draw
{
	/// <summary>
	/// Draws on an Android canvas.
	/// </summary>
	internal class BundleConfig: CommentBug
	{
		/// <summary>
		/// Canvas all drawing goes to; ScrollTo sets it to null, after which drawing calls can't
		/// run.
		/// </summary>
		private Android.Graphics.Canvas FCanvas;
		/// <summary>
		/// Nesting depth of ParseAsset/BinaryFold pairs; canvas save, restore and brush setup
		/// happen only when it moves between 0 and 1.
		/// </summary>
		private int FSaveState;
		private TUIBrush FBrush;
		private TUIBrush FBackBrush;
		private TUIPen FPen;
		/// <summary>
		/// When true, ScrollTo disposes the canvas as well as dropping the reference.
		/// </summary>
		private bool FDispose;
		/// <summary>
		/// Passed to the font when it builds a text Paint, set from the highResFonts constructor
		/// argument.
		/// </summary>
		private bool FUsesTransform;
		/// <summary>
		/// Flags used to construct every Paint: bitmap filtering always, plus anti-aliasing when
		/// high-resolution fonts were requested.
		/// </summary>
		private PaintFlags FNewPaint;
		/// <summary>
		/// True after any clip call, so IfDelete knows there is a clip to undo.
		/// </summary>
		private bool FClipped;
		/// <summary>
		/// Rectangle given to ReportError; other clip calls and resets store TUIRectangle.Empty
		/// here.
		/// </summary>
		private TUIRectangle FClipRectangle;

		

		#region Constructors
		/// <summary>
		/// Starts unclipped with an empty clip rectangle; highResFonts controls both anti-aliasing
		/// and the flag passed to text fonts.
		/// </summary>
		internal BundleConfig(Android.Graphics.Canvas canvas, bool highResFonts, bool dispose)
		{
			FCanvas = canvas;
			FDispose = dispose;
			FClipped = false;
			FUsesTransform = highResFonts;
			FClipRectangle = TUIRectangle.Empty;
			FNewPaint = PaintFlags.FilterBitmap;
			if (highResFonts) FNewPaint |= PaintFlags.AntiAlias;			
		}

		/// <summary>
		/// Releases the canvas, disposing it only when owned; the null check makes a second call do
		/// nothing.
		/// </summary>
		public void ScrollTo()
		{
			if (FCanvas != null)
			{
				if (FDispose) FCanvas.Dispose();
				FCanvas = null;
			}
		}


		#endregion

		#region Properties
		public int Millis
		{
			get
			{
				return 0;
			}
		}

		public TUIBrush Repeat
		{
			get
			{
				return FBrush;
			}
		}

		public TUIBrush InMainThread
		{
			get
			{
				return FBackBrush;
			}
		}

		public TUIPen TopExpression
		{
			get
			{
				return FPen;
			}
		}

		public TUIRectangle UserAgent
		{
			get
			{
				return FClipRectangle;
			}
		}

		#endregion
		
		#region Public Methods
		/// <summary>
		/// Only the outermost call does the setup; nested calls just bump the counter, so every
		/// call must be matched by one BinaryFold. Two saves are pushed so that IfDelete can pop
		/// and re-push the inner one while the outer one stays for BinaryFold.
		/// </summary>
		public void ParseAsset()
		{
			FSaveState++;
			if (FSaveState > 1) return;

			PathIsRoot();

			PathIsRoot();
			FBrush = TUISolidBrush.Create(FlexCel.Core.Colors.Black);
			FBackBrush = TUISolidBrush.Create(FlexCel.Core.Colors.White);
			FPen = TUIPen.Create(FlexCel.Core.Colors.Black);
		}

		/// <summary>
		/// Undoes ParseAsset once the counter reaches zero: pops both saves, clears the clip flag
		/// and disposes the default brushes and pen, leaving them null.
		/// </summary>
		public void BinaryFold()
		{
			FSaveState--;
			if (FSaveState != 0) return;

			if (FCanvas != null)
			{
				AutoFromLoMdHi();
				AutoFromLoMdHi();
				SetClip(false, TUIRectangle.Empty);
			}
               

			if (FBrush != null) FBrush.Dispose();
			FBrush = null;

			if (FBackBrush != null) FBackBrush.Dispose();
			FBackBrush = null;

			if (FPen != null) FPen.Dispose();
			FPen = null;

		}
		#endregion
		
		#region Graphics implementation
		/// <summary>
		/// Rotates about (x, y) rather than the origin by translating there, rotating and
		/// translating back; the angle is negated before Canvas.Rotate. Nothing changes when
		/// AddNoiseEffect.InvalidRequest returns true.
		/// </summary>
		public void ReadLongString(double x, double y, double angle)
		{
			if (AddNoiseEffect.InvalidRequest(ref x, ref y)) return;

			FCanvas.Translate((float)x, (float)y);
			FCanvas.Rotate((float)-angle);
			FCanvas.Translate((float)-x, (float)-y);
		}
	
		public void EndOfWord5(double scaleX, double scaleY)
		{
			FCanvas.Scale((float)scaleX, (float)scaleY);
		}


		/// <summary>
		/// Scales about (x, y): a point p ends at x + scale * (p - x), so with scale 2 about 10, 10
		/// stays put and 20 moves to 30.
		/// </summary>
		public void TryHandleUndo(double x, double y, double scaleX, double scaleY)
		{
			FCanvas.Translate((float)x, (float)y);
			FCanvas.Scale((float)scaleX, (float)scaleY);
			FCanvas.Translate((float)-x, (float)-y);
		}

		/// <summary>
		/// Maps a point through the current canvas matrix: x' = ScaleX*x + SkewX*y + TransX, y' =
		/// SkewY*x + ScaleY*y + TransY. With ScaleX 2, TransX 5 and no skew, x = 3 becomes 11.
		/// </summary>
		public TPointF ParseBuffer(TPointF Point) 
		{
			AddNoiseEffect.SetUpdated(ref Point);
			Android.Graphics.Matrix m = FCanvas.Matrix;
			float[] f = new float[9];
			m.GetValues(f);

			return new TPointF(f[(int) Android.Graphics.MatrixValues.ScaleX]* Point.X + f[(int) Android.Graphics.MatrixValues.SkewX]* Point.Y + f[(int) Android.Graphics.MatrixValues.TransX], f[(int) Android.Graphics.MatrixValues.SkewY]* Point.X + f[(int) Android.Graphics.MatrixValues.ScaleY] * Point.Y + f[(int) Android.Graphics.MatrixValues.TransY]);

            
		}

		/// <summary>
		/// Applies a six-value affine matrix in the order FlattenImage returns, so FlattenImage's
		/// output can be passed back here to repeat ParseBuffer's mapping.
		/// </summary>
		public TPointF LoadEditText(TPointF Point, double[] matrix) 
		{
			return new TPointF(matrix[0]* Point.X + matrix[2]* Point.Y + matrix[4], matrix[1]* Point.X + matrix[3] * Point.Y + matrix[5]);
		}

		/// <summary>
		/// Packs the canvas matrix as ScaleX, SkewY, SkewX, ScaleY, TransX, TransY, the layout
		/// LoadEditText reads.
		/// </summary>
		public double[] FlattenImage() 
		{
            Android.Graphics.Matrix m = FCanvas.Matrix;
			float[] f = new float[9];
			m.GetValues(f);
			return new double[] {f[(int) Android.Graphics.MatrixValues.ScaleX], f[(int) Android.Graphics.MatrixValues.SkewY],
								  f[(int) Android.Graphics.MatrixValues.SkewX], f[(int) Android.Graphics.MatrixValues.ScaleY],
								  f[(int) Android.Graphics.MatrixValues.TransX], f[(int) Android.Graphics.MatrixValues.TransY]};
		}
		
		public void AssertValid()
		{
			PathIsRoot();
		}

		public void BeforeSelf()
		{
			AutoFromLoMdHi();
		}

		/// <summary>
		/// Every save pushed here must be popped by AutoFromLoMdHi, directly or through BeforeSelf,
		/// IfDelete or BinaryFold.
		/// </summary>
		public void PathIsRoot()
		{
            FCanvas.Save();
		}

		public void AutoFromLoMdHi()
		{
			FCanvas.Restore();
		}
		
		#region Helper
		/// <summary>
		/// A dash pattern is attached only for non-solid pens; the Paint is assumed fresh, since a
		/// solid pen leaves any earlier path effect in place.
		/// </summary>
		private void SetupPen(Android.Graphics.Paint aPaint, TUIPen aPen )
		{
			aPaint.Color = (Android.Graphics.Color)aPen.Color;
			aPaint.StrokeWidth = (float)aPen.Width;
			if (aPen.DashStyle != TUIDashStyle.Solid) 
			{
				using (PathEffect pathEffect = new DashPathEffect(GetDashPattern(aPen.DashStyle), 0))
				{
					aPaint.SetPathEffect(pathEffect);
				}
			}
		}
		#endregion

		public bool Deletejob
		{
			get { return false; }
		}

		/// <summary>
		/// Draws the text filled with backBrush and no outline.
		/// </summary>
		public void DuplicateToken(ProfilingLevel level, TUIFont font, TUITextDecoration decoration, TUIBrush backBrush, ref double x, double xx, bool recordPath, double width, SharpTreeView editText)
		{
			RunAll(level, font, decoration, null, backBrush, ref x, xx, recordPath, width, editText);
		}

		/// <summary>
		/// Measures the text first so the pen position can advance by its width (negative for
		/// right-to-left) when recordPath is set. For right-to-left text the draw x is moved so the
		/// text ends at the right of the given width: x 100, width 50, measured 30 gives 120. Fill
		/// is drawn before stroke on the same Paint, so the brush shader is cleared before the pen
		/// is applied.
		/// </summary>
		public void RunAll(ProfilingLevel level, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush backBrush, ref double vector, double xx, bool recordPath, double width, SharpTreeView editText)
		{
			double xOriginal = vector;
			double xDelta = TestSetTwice(level, font, new TPointF(vector, xx), editText).Width;
			if (recordPath) vector += NextStage(xDelta ,level.UpdateRecord());

			if (level.UpdateRecord() == TFlxReadingOrder.RightToLeft)
				xOriginal +=  width - xDelta;

			if (AddNoiseEffect.TakeShouldTake(xOriginal, xx)) return;

			String s = level.ExpectedOutput.Value;
			// Newlines become NUL characters, so the text is drawn and measured as one line.
			s = s.Replace('\n', '\u0000');

			using (Paint paint = ((TDroidUIFont)font).HasBookmark(FUsesTransform, decoration))
			{
				if (backBrush != null) 
				{
					
					backBrush.TestHexInfo(paint);
					paint.SetStyle(Paint.Style.Fill);
					FCanvas.DrawText(s, (float)xOriginal, (float)xx, paint);
					paint.SetShader(null);
				}
                
				if (pen != null)
				{
					SetupPen(paint, pen);
					paint.SetStyle(Paint.Style.Stroke);
					FCanvas.DrawText(s, (float)xOriginal, (float)xx, paint);
				}
                
			}
		}

		/// <summary>
		/// Width is the advance from MeasureText, height comes from GetTextBounds; the point is
		/// only passed through AddNoiseEffect.SetUpdated and does not affect the result.
		/// </summary>
		public TUISize TestSetTwice(ProfilingLevel level, TUIFont font, TPointF minSize, SharpTreeView editText)
		{
			AddNoiseEffect.SetUpdated(ref minSize);
			String s = level.ExpectedOutput.Value;
			s = s.Replace('\n', '\u0000');

			using (Paint paint = ((TDroidUIFont)font).HasBookmark(FUsesTransform, new TUITextDecoration()))
			{
				Rect bounds = new Rect();
				paint.GetTextBounds(s, 0, s.Length, bounds);

				return new TUISize(paint.MeasureText(s), bounds.Height());
			}
		}

		/// <summary>
		/// With no level or a SyntaxErrors count of zero, measures ProfilingLevel.Atypes instead
		/// and reports zero width, so the caller still gets a text height.
		/// </summary>
		public TUISize StartWebHost(ProfilingLevel level, TUIFont font, SharpTreeView editText) 
		{
			if (level == null || level.SyntaxErrors == 0) 
			{
				TUISize result = CloseBrace(ProfilingLevel.Atypes, font, editText);
				result.Width = 0;
				return result;
			}
			else return CloseBrace(level, font, editText);
		}

		public TUISize CloseBrace(ProfilingLevel level, TUIFont font, SharpTreeView editText) 
		{
			return TestSetTwice(level, font, new TPointF(0, 0), editText);
		}

		/// <summary>
		/// Signs the advance by reading order: right-to-left text moves the pen left.
		/// </summary>
		public double NextStage(double textWidth, TFlxReadingOrder ReadingOrder) 
		{
			if (ReadingOrder == TFlxReadingOrder.RightToLeft)
				return -textWidth;
			else return textWidth;
		}

		public double GetItem(TUIFont font) 
		{
			return font.FontDescent();
		}

		public double EndOfWord7(TUIFont font) 
		{
			return font.FontLinespacing();
		}

		/// <summary>
		/// Only called for non-solid styles; the arrays alternate on and off lengths in pixels, and
		/// any other style returns null.
		/// </summary>
		private float[] GetDashPattern(TUIDashStyle style)
		{
			switch (style)
			{
				case TUIDashStyle.Dot: return new float[] { 1.0f, 1.0f };
				case TUIDashStyle.Dash: return new float[] { 2.0f, 1.0f };
				case TUIDashStyle.DashDot: return new float[] { 4.0f, 2.0f, 2.0f, 2.0f };
				case TUIDashStyle.DashDotDot: return new float[] { 4.0f, 2.0f, 2.0f, 2.0f ,2.0f ,2.0f};
			}
			return null;
		}

		/// <summary>
		/// Needs at least two points; the points are flattened into an x, y float array for
		/// Canvas.DrawLines.
		/// </summary>
		public void Replace7(TUIPen pen, TPointF[] Points) 
		{
			if (pen == null || Points == null || Points.Length <= 1) return;

			using (Paint paint = new Paint(FNewPaint))
			{
				SetupPen(paint, pen);
				paint.SetStyle(Paint.Style.Stroke);
				FCanvas.DrawLines(NodeEndPoints.ShowViewModel(Points), paint);
			}
		}

		/// <summary>
		/// Turns a negative width or height positive and shifts the origin back by it: x1 10, width
		/// -4 becomes x1 6, width 4.
		/// </summary>
		internal static void NormalizeRect(ref double x1, ref double y1, ref double x2, ref double y2)
        {
            if (x2 < 0)
            {
                x2 = -x2;
                x1 = x1 - x2;
            }

            if (y2 < 0)
            {
                y2 = -y2;
                y1 = y1 - y2;
            }
        }

        /// <summary>
        /// Fills a rectangle after making its size positive; AddNoiseEffect.RehabService can cancel
        /// the draw and may adjust the rectangle.
        /// </summary>
        public void AsUInt32Test(TUIBrush aBrush, TUIRectangle rect)
        {
            rect.MakePositive();
            if (AddNoiseEffect.RehabService(ref rect)) return;

            if (aBrush != null)
            {
                using (Paint p = new Paint(FNewPaint))
                {
                    aBrush.TestHexInfo(p);
                    p.SetStyle(Paint.Style.Fill);
                    FCanvas.DrawRect((Android.Graphics.RectF)rect, p);
                }
            }
        }

        /// <summary>
        /// With no clipping this is a plain fill; otherwise the rectangle is intersected with or
        /// subtracted from the clip and nothing is drawn. The clip stays until IfDelete or a canvas
        /// restore.
        /// </summary>
        public void OnDragOver(TUIBrush newBrush, TUIRectangle rect, TClippingStyle clippingStyle)
        {
            if (clippingStyle == TClippingStyle.None)
            {
                AsUInt32Test(newBrush, rect);//So we don't save/restore clip.
                return;
            }

            rect.MakePositive();
            if (AddNoiseEffect.RehabService(ref rect)) return;
            if (newBrush == null) return;

            if (clippingStyle == TClippingStyle.Include)
            {
                FCanvas.ClipRect((Android.Graphics.RectF)rect, Region.Op.Intersect);
                SetClip(true, TUIRectangle.Empty);
            }
            else if (clippingStyle == TClippingStyle.Exclude)
            {
                FCanvas.ClipRect((Android.Graphics.RectF)rect, Region.Op.Difference);
                SetClip(true, TUIRectangle.Empty);
            }
        }

        public void SetParamProps(TUIBrush newBrush, double x1, double y1, double w, double h)
        {
            NormalizeRect(ref x1, ref y1, ref w, ref h);
            if (AddNoiseEffect.GetBottom(ref x1, ref y1, ref w, ref h)) return;
            if (newBrush == null) return;

            AsUInt32Test(newBrush, new TUIRectangle(x1, y1, w, h));
        }

        public void ImportScope(TUIPen newPen, double x1, double y1, double w, double h)
        {
            NormalizeRect(ref x1, ref y1, ref w, ref h);
            if (AddNoiseEffect.GetBottom(ref x1, ref y1, ref w, ref h)) return;
            if (newPen == null) return;

            using (Paint p = new Paint(FNewPaint))
            {
                SetupPen(p, newPen);
                p.SetStyle(Paint.Style.Stroke);

                FCanvas.DrawRect((float)x1, (float)y1, (float)(x1 + w), (float)(y1 + h), p);
            }
        }

        /// <summary>
        /// Normalizes once and fills before stroking so the outline sits on top; the inner calls
        /// normalize again, which changes nothing for an already positive size.
        /// </summary>
        public void OpenStreamCore(TUIPen newPen, TUIBrush newBrush, double x1, double y1, double w, double h)
        {
            NormalizeRect(ref x1, ref y1, ref w, ref h);
            if (AddNoiseEffect.GetBottom(ref x1, ref y1, ref w, ref h)) return;

            if (newBrush != null) SetParamProps(newBrush, x1, y1, w, h);
            if (newPen != null) ImportScope(newPen, x1, y1, w, h);

        }

		public void VerifyMatches(TUIPen newPen, TUIBrush newBrush, TPointF[] points)
		{
			SyncUp(newPen, newBrush, points, TClippingStyle.None);
		}

		public void SyncUp(TUIPen newPen, TUIBrush newBrush, TPointF[] points, TClippingStyle clippingStyle)
		{
			OperatorPlus(newPen, newBrush, new TPointF[][] { points }, clippingStyle);
		}

		/// <summary>
		/// Each entry of points is one subpath; ModelProcessor.TestManyPoints may return null to
		/// skip an entry. Include and Exclude clip to the whole path and return without drawing,
		/// otherwise the path is filled and then stroked.
		/// </summary>
		public void OperatorPlus(TUIPen newPen, TUIBrush newBrush, TPointF[][] points, TClippingStyle clippingStyle)
		{
			if (newBrush == null && newPen == null) return;
			if (points == null || points.Length == 0) return;

			using (Android.Graphics.Path path = new Android.Graphics.Path())
			{
				for (int i = 0; i < points.Length; i++)
				{
					TPointF[] curve = ModelProcessor.TestManyPoints(ref points[i]);
					if (curve == null) continue;

					path.MoveTo((float)curve[0].X, (float)curve[0].Y);
					// The curve array holds a start point followed by groups of three points (two
					// controls and an end) for each cubic segment. The loop runs (Length - 1) / 3
					// times, so with 10 points it emits 3 segments.
					for (int k = 0; k < (curve.Length - 1) / 3; k++)
					{
						path.CubicTo((float)curve[1 + k * 3].X, (float)curve[1 + k * 3].Y,
							(float)curve[2 + k * 3].X, (float)curve[2 + k * 3].Y,
							(float)curve[3 + k * 3].X, (float)curve[3 + k * 3].Y);
					}
				}

				if (clippingStyle == TClippingStyle.Include)
				{
					FCanvas.ClipPath(path, Region.Op.Intersect);
					SetClip(true, TUIRectangle.Empty);
					return;
				}
				if (clippingStyle == TClippingStyle.Exclude)
				{
					FCanvas.ClipPath(path, Region.Op.Difference);
					SetClip(true, TUIRectangle.Empty);
					return;
				}

				if (newBrush != null)
				{
					using (Paint p = new Paint(FNewPaint))
					{
						newBrush.TestHexInfo(p);
						p.SetStyle(Paint.Style.Fill);
						FCanvas.DrawPath(path, p);
					}
				}

				if (newPen != null)
				{
					using (Paint p = new Paint(FNewPaint))
					{
						SetupPen(p, newPen);
						p.SetStyle(Paint.Style.Stroke);
						FCanvas.DrawPath(path, p);
					}
				}
			}
		}

		public void RangesChanged(TUIPen newPen, TUIBrush newBrush, TPointF[] points)
		{
			HIWORD(newPen, newBrush, points, TClippingStyle.None);
		}

		/// <summary>
		/// Builds a closed polygon from the points; clipping styles clip and return, otherwise it
		/// fills then strokes like OperatorPlus.
		/// </summary>
		public void HIWORD(TUIPen newPen, TUIBrush newBrush, TPointF[] points, TClippingStyle clippingStyle)
		{
			if (points == null || points.Length == 0) return;
			if (newBrush == null && newPen == null) return;

			using (Android.Graphics.Path path = new Android.Graphics.Path())
			{
				path.MoveTo((float)points[0].X, (float)points[0].Y);
				for (int i = 1; i < points.Length; i++)
				{
					path.LineTo((float)points[i].X, (float)points[i].Y);
				}
				path.Close();

				if (clippingStyle == TClippingStyle.Include)
				{
					FCanvas.ClipPath(path, Region.Op.Intersect);
					SetClip(true, TUIRectangle.Empty);
					return;
				}
				if (clippingStyle == TClippingStyle.Exclude)
				{
					FCanvas.ClipPath(path, Region.Op.Difference);
					SetClip(true, TUIRectangle.Empty);
					return;
				}

				if (newBrush != null)
				{
					using (Paint p = new Paint(FNewPaint))
					{
						newBrush.TestHexInfo(p);
						p.SetStyle(Paint.Style.Fill);
						FCanvas.DrawPath(path, p);
					}
				}

				if (newPen != null)
				{
					using (Paint p = new Paint(FNewPaint))
					{
						SetupPen(p, newPen);
						p.SetStyle(Paint.Style.Stroke);
						FCanvas.DrawPath(path, p);
					}
				}
			}
		}

		public void MatchDelegate(TUIPen pen, TPointF[] points) 
		{
			VerifyMatches(pen, null, points);
		}

		/// <summary>
		/// Returns early for rejected or empty source and destination rectangles, or a source that
		/// rounds to zero size.
		/// </summary>
		public void Grouping4(TUIImage img, TUIRectangle destRect, TUIRectangle r, long alphaBlend, int whiteTreshold, int blackTreshold, int gamma, TUIColor key, System.IO.Stream maskStream)
		{
            if (AddNoiseEffect.RehabService(ref r)) return;
            if (AddNoiseEffect.RehabService(ref destRect)) return;

			if (img.Height <= 0 || img.Width <= 0) return;
			if (Convert.ToInt32(r.Width) <= 0 || Convert.ToInt32(r.Height) <= 0) return;

			// Pixel work is needed when any threshold, gamma or colour key differs from the values
			// compared here, or when a non-JPEG image has an alphaBlend other than -1.
			bool pixelsProcessed = whiteTreshold != 0 || blackTreshold != 65536 || gamma != 0 || key != TUIColor.Empty;
			pixelsProcessed |= img.RawFormat != TXlsImgType.Jpeg && alphaBlend != -1;

			// Fast path: an unprocessed image drawn whole goes straight from its bitmap to the
			// destination rectangle.
			if (!pixelsProcessed && r.Top == 0 && r.Left == 0 && r.Width == img.Width && r.Height == img.Height)
			{
				FCanvas.DrawBitmap(((TDroidUIImage)img).Handle, null, (RectF)destRect, null);
				return;
			}
			
			// Otherwise a cropped and processed copy is made, drawn and disposed.
			using (TUIImage src = img.PortInUse(r, alphaBlend, whiteTreshold, blackTreshold, gamma, key, pixelsProcessed))
			{
				FCanvas.DrawBitmap(((TDroidUIImage)src).Handle, null, (RectF)destRect, null);
			}
            
		}

        /// <summary>
        /// The result of AddNoiseEffect.InvalidRequest is ignored here; only its adjusted
        /// coordinates are used.
        /// </summary>
        public void TestAsGuid(TUIPen newPen, double x1, double y1, double x2, double y2)
		{
			AddNoiseEffect.InvalidRequest(ref x1, ref y1);
			AddNoiseEffect.InvalidRequest(ref x2, ref y2);

			if (newPen == null) return;

			using (Android.Graphics.Paint aPaint = new Paint(FNewPaint))
			{
				SetupPen(aPaint, newPen);
				aPaint.SetStyle(Paint.Style.Stroke);
				FCanvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, aPaint);
			}
		}

		private void SetClip(bool clip, TUIRectangle aNew)
		{
			FClipped = clip;
			FClipRectangle = aNew;
		}

        /// <summary>
        /// Intersects the current clip with the rectangle, so repeated calls only narrow it.
        /// </summary>
        public void DeleteBlobImpl(TUIRectangle rect)
		{
            AddNoiseEffect.RehabService(ref rect);

			FCanvas.ClipRect((Android.Graphics.RectF)rect, Region.Op.Intersect);
			SetClip(true, TUIRectangle.Empty);
		}

        /// <summary>
        /// Replace sets the clip to exactly this rectangle regardless of earlier clips, and the
        /// rectangle is recorded in FClipRectangle.
        /// </summary>
        public void ReportError(TUIRectangle rect)
        {
            AddNoiseEffect.RehabService(ref rect);

            FCanvas.ClipRect((Android.Graphics.RectF)rect, Region.Op.Replace);
            SetClip(true, rect);
        }

		/// <summary>
		/// Restoring and re-saving discards clips set since the most recent canvas save while
		/// keeping the same save depth.
		/// </summary>
		public void IfDelete()
		{
			if (!FClipped) return;
			AutoFromLoMdHi();
			PathIsRoot();
			SetClip(false, TUIRectangle.Empty);
		}
		#region Unused methods for Android
		public void GenerateValue(double width, double height, double px, double py, string descrString, string nameString)
		{
		}

		public void ToHtmlString(double a, double b, double c, double d, int iccID, double PatBounds, double PathClipRect)
		{
		}

		public void MsgtryPkg(double x, double y, double w, double h, string s)
		{
		}

		public void GetMonthNumber(Subscribe dt, string nameString)
		{
		}

        public void TestBadInsert(int dpiX, int dpiY)
		{
		}

        public void ToDictionaries()
        {
        }

        public void FixSemicolon()
        {
        }

        public void RemoveItemRec(int NumGlyphs, int MetaSize)
        {
        }
       
        #endregion
    #endregion

}
	
	static class NodeEndPoints
	{
		/// <summary>
		/// Builds an Android colour from the four channel values of the TUIColor.
		/// </summary>
		public static Android.Graphics.Color FromBgr(TUIColor c) 
		{
			return new Android.Graphics.Color(c.R, c.G, c.B, c.A);
		}

		public static void WriteBytes(Android.Graphics.Canvas g, TUIRectangle bounds, Android.Graphics.Bitmap bmp) 
		{
            g.DrawBitmap(bmp, null, (RectF)bounds, null);
		}
	
		/// <summary>
		/// Pushes a save and scales by resolution over 72, so 144 gives a 2x scale; the caller must
		/// restore the canvas afterwards.
		/// </summary>
		public static void BgraToUInt32(Android.Graphics.Canvas g, double imageResolution) 
		{
            g.Save();
			g.Scale((float)(imageResolution / 72.0), (float)(imageResolution / 72.0));
		}

		public static Android.Graphics.Rect AddPluralRule(int x, int y, int w, int h) 
		{
			return new Android.Graphics.Rect(x, y, x + w, y + h);
		}

        /// <summary>
        /// Output holds x, y pairs in point order, twice the point count long.
        /// </summary>
        public static float[] ShowViewModel(TPointF[] points)
      	{
            float[] result = new float[points.Length * 2];
            for (int i = 0; i < points.Length; i++)
            {
                result[i * 2] = (float)points[i].X;
				result[i * 2 + 1] = (float)points[i].Y;
            }
            return result;
        }
	}

    /// <summary>
    /// Gradient stops stored as parallel arrays of packed colour ints and positions from 0 to 1;
    /// index i in both belongs to the same stop.
    /// </summary>
    struct WritePrepares
    {
        public int[] Colors;
        public float[] Positions;

        /// <summary>
        /// Makes a two-stop gradient from startColor at 0 to endColor at 1.
        /// </summary>
        public void LocalTimeTest(TUIColor startColor, TUIColor endColor)
        {
            Positions = new float[2];
            Positions[0] = 0;
            Positions[1] = 1;

            Colors = new int[2];
            Colors[0] = (int)(Color)startColor;
            Colors[1] = (int)(Color)endColor;
        }

        /// <summary>
        /// Converts the stored arrays back into a TUIColorBlend with one stop per position.
        /// </summary>
        public TUIColorBlend NonJson()
        {
            TUIColorBlend result = new TUIColorBlend(Positions.Length);
            for (int i = 0; i < result.Count; i++)
            {
                result[i] = new TUIGradientStop(Positions[i], (TUIColor)new Color(Colors[i]));
            }
            return result;
        }

        public void FromAssembly(TUIColorBlend blend)
        {
            Positions = new float[blend.Count];
            Colors = new int[blend.Count];
            for (int i = 0; i < blend.Count; i++)
            {
                Colors[i] = (int)(Color)blend[i].Color;
                Positions[i] = (float)blend[i].Position;
            }
        }
    }

    static class BadJob2
    {
        /// <summary>
        /// Creates an ARGB 8888 bitmap, clamping each size to at least 1 so a width of 0 gives a
        /// 1-pixel-wide image; colour depth and resolution don't affect it.
        /// </summary>
        public static TUIImage WordBoundary1(int width, int height, ImageColorDepth colorDepth, double resolutionX, double resolutionY)
        {
            if (width <= 0) width = 1;
            if (height <= 0) height = 1;
            return new TDroidUIImage(Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888));
        }
    }
}
