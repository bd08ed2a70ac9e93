/*
 * Draws onto an Android canvas that the caller supplies: text, lines, polylines, rectangles,
 * Bézier curves, polygons and images, plus clip regions. Each shape builds a Paint from
 * FNormalFlags. A brush is applied through ErrorMessage3 and a pen through VoidTest before the
 * canvas call. CreateProvider and TryParseEnum bracket a drawing session with a nesting counter,
 * and only the outermost pair saves and restores the canvas twice and creates or disposes the
 * shared black brush, white brush and black pen. AddJoin and UrlRequired push and pop one canvas
 * state around clips or transforms. Clip calls record their state through HandleMixin, and
 * RequiredInput reads that state back.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Draw
{
	internal class PdbScope : AlbumCase
	{
        /// <summary>
        /// The canvas is not disposed anywhere in this class.
        /// </summary>
        private Android.Graphics.Canvas FDC;
        /// <summary>
        /// Counts how deeply CreateProvider calls are nested, and the shared brushes and pen exist
        /// only while it is above zero.
        /// </summary>
        private int FSaved;
		private TUIBrush FOutlineBrush;
		private TUIBrush FMask;
		private TUIPen FBoxPen;
		private bool FAntiAlias;
		private bool FDisplay;
        /// <summary>
        /// Holds the last clip rectangle recorded by HandleMixin: Empty after intersect or
        /// difference clips, and the actual rectangle after NewObject.
        /// </summary>
        private TUIRectangle FShadowRect;
		private bool FClipping;
        /// <summary>
        /// Base flags for every shape Paint; text paints come from the font instead.
        /// </summary>
        private Android.Graphics.PaintFlags FNormalFlags;

		internal PdbScope(Android.Graphics.Canvas aDC, bool aAntiAlias, bool aDisplay)
        {
			FDC = aDC;
			FDisplay = aDisplay;
			FClipping = false;
			FAntiAlias = aAntiAlias;
            FShadowRect = TUIRectangle.Empty;

			// FilterBitmap is always set, and AntiAlias is added only when requested.
			FNormalFlags = Android.Graphics.PaintFlags.FilterBitmap;
			if (aAntiAlias)
			{
				FNormalFlags = FNormalFlags | Android.Graphics.PaintFlags.AntiAlias;
			}
		}

		/// <summary>
		/// Starts a series of drawing statements.
		/// </summary>
        public void CreateProvider()
        {
			// A nested call only raises the count, so a second call makes FSaved 2 and returns
			// without touching the canvas.
			FSaved++;
			if (FSaved > 1) return;

			// Two saves here are matched by the two restores in TryParseEnum.
			TestCase();
			TestCase();

			FOutlineBrush = TUISolidBrush.Create(Colors.Black);
			FMask = TUISolidBrush.Create(Colors.White);
			FBoxPen = TUIPen.Create(Colors.Black);
		}


		/// <summary>
		/// Finishes a series of drawing statements.
		/// </summary>
        public void TryParseEnum()
        {
			// Only the call that brings the count back to zero restores the canvas and frees the
			// resources: after two CreateProvider calls, the first TryParseEnum leaves FSaved at 1
			// and returns.
			FSaved--;
			if (FSaved != 0) return;
            // Without a canvas the restores are skipped, but the brushes and the pen are still
            // disposed.
            if (FDC != null)
            {
				ParseMetadata();
				ParseMetadata();
			}
			if (FOutlineBrush != null) FOutlineBrush.Dispose();
			FOutlineBrush = null;

			if (FMask != null) FMask.Dispose();
			FMask = null;

			if (FBoxPen != null) FBoxPen.Dispose();
			FBoxPen = null;
		}

		public TUIRectangle RequiredInput
		{
			get {return FShadowRect;}
		}

        /// <summary>
        /// Rotates about (x, y) by moving that point to the origin, rotating, and moving it back,
        /// so the point itself stays fixed. The angle is negated before Canvas.Rotate. Nothing
        /// changes when MarkFoldStart returns true.
        /// </summary>
        public void TestNoLock(double x, double y, double angle)
        {
            if (PartitionKind.MarkFoldStart(ref x, ref y)) return;


			FDC.Translate((float)x, (float)y);
            FDC.Rotate((float)-angle);
			FDC.Translate((float)-x, (float)-y);
		}

        /// <summary>
        /// Maps a point through the canvas's current matrix, using only the affine part of the
        /// row-major 3x3 values. For example, with scale 2 and translation (10, 0), the point (3,
        /// 4) becomes (16, 8).
        /// </summary>
        public TPointF KeyIsValid(TPointF aPoint)
        {
            PartitionKind.GetCookieToken(ref aPoint);
            Android.Graphics.Matrix mx = this.FDC.Matrix;
            float[] res = new float[9];
            mx.GetValues(res);

            return new TPointF(res[0]*aPoint.X + res[1]*aPoint.Y + res[2],
                res[3]*aPoint.X + res[4]*aPoint.Y + res[5]);
		}

        /// <summary>
        /// Returns the six affine matrix values reordered so each pair is one column: x-scale with
        /// y-skew, x-skew with y-scale, then the x and y translations.
        /// </summary>
        public double[] CreateHash()
        {
            Android.Graphics.Matrix mx = this.FDC.Matrix;
            float[] res = new float[9];
            mx.GetValues(res);

            return new double[] { res[0], res[3], res[1], res[4], res[2], res[5] };
        }

        /// <summary>
        /// The scale multiplies into the current matrix and is undone only by a later restore.
        /// </summary>
        public void FontFaceMixin(double sx, double sy)
        {
            this.FDC.Scale((float)sx, (float)sy);
        }


        /// <summary>
        /// Pushes one canvas state, and it must be paired with UrlRequired so that clips and
        /// transforms made in between are undone.
        /// </summary>
        public void AddJoin()
        {
			TestCase();
		}


        public void UrlRequired()
        {
			ParseMetadata();

		}


        public void TestCase()
        {
			FDC.Save();
		}


        public void ParseMetadata()
        {
            FDC.Restore();
		}

        /// <summary>
        /// Copies the pen's colour and width into the paint. Dash intervals are set only for
        /// non-solid pens, and their lengths are fixed canvas units, not multiples of the pen
        /// width.
        /// </summary>
        private void VoidTest(Android.Graphics.Paint p, TUIPen aPen)
        {
            p.Color = (Android.Graphics.Color)aPen.Color;
            p.StrokeWidth = (float)aPen.Width;
            if (aPen.DashStyle != TUIDashStyle.Solid)
            {
                using (Android.Graphics.PathEffect pe = new Android.Graphics.DashPathEffect(AddDashes(aPen.DashStyle), 0.0f))
                {
                    p.SetPathEffect(pe);
                }
            }
        }

		/// <summary>
		/// Text drawn with a fill only and no outline.
		/// </summary>
		public void Generic(string avalue, TUIFont aFont, TUIBrush aBrush, double ax, double ay, TFlxReadingOrder readingOrder)
        {
			GetFilledData(avalue, aFont, null, aBrush, ax, ay, readingOrder);
		}

        /// <summary>
        /// Does nothing when MarkFoldStart returns true for the anchor point. Newlines become char
        /// 0 so the text is drawn as a single run.
        /// </summary>
        public void GetFilledData(string avalue, TUIFont aFont, TUIPen aPen, TUIBrush aBrush, double ax, double ay, TFlxReadingOrder readingOrder)
        {
            if (PartitionKind.MarkFoldStart(ref ax, ref ay)) return;
            avalue = avalue.Replace('\n', (char)0);
            // The paint comes from the font itself, carrying its typeface and size, instead of
            // FNormalFlags.
            using (Android.Graphics.Paint p = ((TDroidUIFont)aFont).MatchStFld(FAntiAlias))
            {
                if (aBrush != null)
                {
                    aBrush.ErrorMessage3(p);
                    p.SetStyle(Android.Graphics.Paint.Style.Fill);
                    FDC.DrawText(avalue, (float)ax, (float)ay, p);
                    // The shader is cleared so that the stroke pass below does not pick up the
                    // brush's shader.
                    p.SetShader(null);
                }
                // The outline is drawn after the fill, with the same paint, so it lies on top.
                if (aPen != null)
                {
                    VoidTest(p, aPen);
                    p.SetStyle(Android.Graphics.Paint.Style.Stroke);
                    FDC.DrawText(avalue, (float)ax, (float)ay, p);
                }

            }
        }


		/// <summary>
		/// Measures the tight bounds of the drawn glyphs as whole pixels. aPt only goes through
		/// GetCookieToken, so the size does not depend on it.
		/// </summary>
		public TUISize GetStructField(string aValue, TUIFont aFont, TPointF aPt)
        {
            PartitionKind.GetCookieToken(ref aPt);
            aValue = aValue.Replace('\n', (char)0);
            using (Android.Graphics.Paint p = ((TDroidUIFont)aFont).MatchStFld(FAntiAlias))
            {
                Android.Graphics.Rect r = new Android.Graphics.Rect();
                p.GetTextBounds(aValue, 0, aValue.Length, r);
                return new TUISize(r.Width(), r.Height());
            }		    
		}

		/// <summary>
		/// Null or empty text is measured as the sample "Mg" so the height is non-zero, and the
		/// width is then forced to 0.
		/// </summary>
		public TUISize HasElementType(string s, TUIFont aFont)
        {
			if (s == null || s.Length == 0)
            {
				TUISize sz = DelayBind("Mg", aFont);
				sz.Width = 0;
				return sz;
			}
			else
                return DelayBind(s, aFont);
		}

		public TUISize DelayBind(string s, TUIFont aFont)
        {
            return GetStructField(s, aFont, new TPointF(0, 0));		
		}

		public double DeliverEvent(TUIFont aFont)
        {
			return aFont.FontDescent();
		}


		public double IsBaseMethod(TUIFont aFont)
        {
			return aFont.FontLinespacing();
		}

        /// <summary>
        /// Returns alternating on and off lengths, so DashDot gives 4 on, 2 off, 2 on, 2 off. Any
        /// other style gives null.
        /// </summary>
        private float[] AddDashes(TUIDashStyle aDashStyle)
        {
            switch (aDashStyle)
            {
                case TUIDashStyle.Dot:
                    return new float[] {1.0f, 1.0f};
                case TUIDashStyle.Dash:
                    return new float[] {2.0f, 1.0f};
                case TUIDashStyle.DashDot:
                    return new float[] {4.0f, 2.0f, 2.0f, 2.0f};
                case TUIDashStyle.DashDotDot:
                    return new float[] {4.0f, 2.0f, 2.0f, 2.0f, 2.0f, 2.0f};
                default:
                    return null;
            }
        }

        public void InheritsFrom(TUIPen aPen, TPointF[] pts)
        {
            // At least two points are needed for one segment.
            if (aPen == null || pts == null || pts.Length <= 1) return;

            using (Android.Graphics.Paint ppk = new Android.Graphics.Paint(FNormalFlags))
            {
                VoidTest(ppk, aPen);
                ppk.SetStyle(Android.Graphics.Paint.Style.Stroke);
                // PathIsRoot turns n points into n-1 separate segments, so 3 points give 8 floats.
                FDC.DrawLines(EventReader.PathIsRoot(pts), ppk);
            }
        }

		/// <summary>
		/// Makes width and height non-negative by moving the origin: left 10 with width -4 becomes
		/// left 6 with width 4.
		/// </summary>
		internal static void ForwardChar1(ref double aleft, ref double atop, ref double awidth, ref double aheight)
        { //Left, Top, Width, Height positive.
			//x and y can be negative, but positive width and height might be needed.
			if (awidth < 0)
            {
				awidth = -awidth;
                aleft = aleft - awidth;
			}

			if (aheight < 0)
            {
				aheight = -aheight;
                atop = atop - aheight;
			}
		}

		#region GetFakeUrl
		/// <summary>
		/// Fills a rectangle
		/// </summary>
        public void GetFakeUrl(TUIBrush aBrush, TUIRectangle aRect)
        {
			// The rectangle is normalized first, and nothing is drawn when DestroyCaret returns
			// true.
			aRect.MakePositive();
			if (PartitionKind.DestroyCaret(ref aRect)) return;
            if (aBrush != null)
            {
                using (Android.Graphics.Paint ppk = new Android.Graphics.Paint(FNormalFlags))
                {
                    aBrush.ErrorMessage3(ppk);
                    ppk.SetStyle(Android.Graphics.Paint.Style.Fill);
                    FDC.DrawRect((Android.Graphics.RectF)aRect, ppk);
                }
			}
		}
		#endregion

		#region TestLightness
		/// <summary>
		/// Fills a rectangle
		/// </summary>
        public void TestLightness(TUIBrush aBrush, TUIRectangle aRect, TClippingStyle aClipping)
        {
			// Without clipping this is a plain fill. With clipping nothing is painted and the
			// rectangle only changes the clip, although a null brush still returns before the clip
			// is applied.
			if (aClipping == TClippingStyle.None)
            {
				GetFakeUrl(aBrush, aRect);
				return;
			}

			aRect.MakePositive();
			if (PartitionKind.DestroyCaret(ref aRect)) return;

            if (aBrush == null) return;

			switch (aClipping)
            {
				case TClippingStyle.Exclude:
                    // Difference removes the rectangle from the clip, while Intersect below
                    // narrows the clip to it. Either clip stays in the canvas state until a
                    // restore.
                    FDC.ClipRect((Android.Graphics.RectF)aRect, Android.Graphics.Region.Op.Difference);
                    HandleMixin(true, TUIRectangle.Empty);
					break;
				case TClippingStyle.Include: 
                    FDC.ClipRect((Android.Graphics.RectF)aRect, Android.Graphics.Region.Op.Intersect);
                    HandleMixin(true, TUIRectangle.Empty);
					break;
			}

		}
		#endregion

		#region MakePinnedType
		/// <summary>
		/// Fills a rectangle
		/// </summary>
        public void MakePinnedType(TUIBrush aBrush, double aleft, double atop, double awidth, double aheight)
        {
			// Normalizes the rectangle, then lets BuildToolBar stop the call before GetFakeUrl
			// normalizes it again.
			ForwardChar1(ref aleft, ref atop, ref awidth, ref aheight);
			if (PartitionKind.BuildToolBar(ref aleft, ref atop, ref awidth, ref aheight)) return;

			if (aBrush == null) return;
			GetFakeUrl(aBrush, new TUIRectangle(aleft, atop, awidth, aheight));
		}
		#endregion

		#region GetRope
		/// <summary>
		/// Draws a rectangle
		/// </summary>
        public void GetRope(TUIPen aPen, double aleft, double atop, double awidth, double aheight)
        {
            ForwardChar1(ref aleft, ref atop, ref awidth, ref aheight);
			if (PartitionKind.BuildToolBar(ref aleft, ref atop, ref awidth, ref aheight)) return;

			if (aPen == null) return;
            using (Android.Graphics.Paint ppk = new Android.Graphics.Paint(FNormalFlags))
            {
                VoidTest(ppk, aPen);
                ppk.SetStyle(Android.Graphics.Paint.Style.Stroke);
                FDC.DrawRect((float)aleft, (float)atop, (float)(aleft + awidth), (float)(atop + aheight), ppk);
            }
		}
		#endregion

		#region GetResource
		/// <summary>
		/// Fills and draws a rectangle
		/// </summary>
        public void GetResource(TUIPen aPen, TUIBrush aBrush, double aleft, double atop, double awidth, double aheight)
        {
            // The fill is drawn before the stroke so the outline stays visible. The rectangle is
            // already positive, so the callees' own normalization changes nothing.
            ForwardChar1(ref aleft, ref atop, ref awidth, ref aheight);
			if (PartitionKind.BuildToolBar(ref aleft, ref atop, ref awidth, ref aheight)) return;


			if (aBrush != null) MakePinnedType(aBrush, aleft, atop, awidth, aheight);
			if (aPen != null) GetRope(aPen, aleft, atop, awidth, aheight);
		}
		#endregion

		#region AddBoxing
		/// <summary>
		/// Draws a curve.
		/// </summary>
        public void AddBoxing(TUIPen aPen, TUIBrush aBrush, TPointF[] pts)
        {
			TestAccess(aPen, aBrush, pts, TClippingStyle.None);
		}

		/// <summary>
		/// Draws a curve.
		/// </summary>
        public void TestAccess(TUIPen aPen, TUIBrush aBrush, TPointF[] aPts, TClippingStyle clipping)
        {
			if (aPts == null || aPts.Length == 0) return;
			// A Bézier chain needs 4 + 3k points, so other counts are padded with copies of the
			// last point up to the next valid count: 1 or 2 points become 4, 5 or 6 become 7, and
			// 8 becomes 10.
			if (aPts.Length < 4 || (aPts.Length - 4) % 3 != 0)
            {
				int LengthToCheck = 4;
				if (aPts.Length > LengthToCheck) LengthToCheck = 7 + (aPts.Length - 5) / 3 * 3;
				TPointF[] tmpPts = new TPointF[LengthToCheck];
                Array.Copy(aPts, tmpPts, aPts.Length);
                for (int i = aPts.Length; i < LengthToCheck; i++ )
                    tmpPts[i] = aPts[aPts.Length - 1];
                aPts = tmpPts;
			}
			// This check runs after padding, so a pen-less and brush-less call still allocates the
			// copy.
			if (aBrush == null && aPen == null) return;

            using (Android.Graphics.Path p = new Android.Graphics.Path())
            {
                p.MoveTo((float)aPts[0].X, (float)aPts[0].Y);
                // Each segment takes the three points after the current end point, so 7 points
                // give 2 cubic segments.
                for (int i = 0; i < (aPts.Length - 1) / 3; i++)
                {
                    p.CubicTo((float)aPts[1 + i * 3].X, (float)aPts[1 + i * 3].Y, (float)aPts[2 + i * 3].X, (float)aPts[2 + i * 3].Y, (float)aPts[3 + i * 3].X, (float)aPts[3 + i * 3].Y);
                }

                // As with rectangles, clip modes change the canvas clip instead of drawing, and
                // they record an empty clip rectangle.
                switch (clipping)
                {
                    case TClippingStyle.Exclude:
                        FDC.ClipPath(p, Android.Graphics.Region.Op.Difference);
                        HandleMixin(true, TUIRectangle.Empty);
                        break;
                    case TClippingStyle.Include:
                        FDC.ClipPath(p, Android.Graphics.Region.Op.Intersect);
                        HandleMixin(true, TUIRectangle.Empty);
                        break;
                    default:
                        if (aBrush != null)
                        {
                            using (Android.Graphics.Paint ppk = new Android.Graphics.Paint(FNormalFlags))
                            {
                                aBrush.ErrorMessage3(ppk);
                                ppk.SetStyle(Android.Graphics.Paint.Style.Fill);
                                FDC.DrawPath(p, ppk);
                            }
                        }
                        if (aPen != null)
                        {
                            using (Android.Graphics.Paint ppk = new Android.Graphics.Paint(FNormalFlags))
                            {
                                VoidTest(ppk, aPen);
                                ppk.SetStyle(Android.Graphics.Paint.Style.Stroke);
                                FDC.DrawPath(p, ppk);
                            }
                        }
                        break;
                }
            }
		}
		#endregion

		#region ReadAcceptType
		/// <summary>
		/// Draws a polygon.
		/// </summary>
        public void ReadAcceptType(TUIPen aPen, TUIBrush aBrush, TPointF[] pts)
        {
			FindFunction(aPen, aBrush, pts, TClippingStyle.None);
		}

		/// <summary>
		/// Draws a polygon.
		/// </summary>
        public void FindFunction(TUIPen aPen, TUIBrush aBrush, TPointF[] pts, TClippingStyle clipping)
        {

			if (pts == null || pts.Length == 0) return;
			if (aBrush == null && aPen == null) return;

            using (Android.Graphics.Path p = new Android.Graphics.Path())
            {
                // The polygon starts at pts[0] and adds lines through the last point, which is
                // used as a vertex.
                p.MoveTo((float)pts[0].X, (float)pts[0].Y);
                for (int i = 1; i < pts.Length; i++)
                {
                    p.LineTo((float)pts[i].X, (float)pts[i].Y);
                }
                // Closing the path adds the edge from the last point back to pts[0].
                p.Close();

                switch (clipping)
                {
                    case TClippingStyle.Exclude:
                        FDC.ClipPath(p, Android.Graphics.Region.Op.Difference);
                        // Polygon clipping records a clip with an empty rectangle.
                        HandleMixin(true, TUIRectangle.Empty);
                        break;
                    case TClippingStyle.Include:
                        FDC.ClipPath(p, Android.Graphics.Region.Op.Intersect);
                        HandleMixin(true, TUIRectangle.Empty);
                        break;
                    default:
                        if (aBrush != null)
                        {
                            using (Android.Graphics.Paint ppk = new Android.Graphics.Paint(FNormalFlags))
                            {
                                aBrush.ErrorMessage3(ppk);
                                ppk.SetStyle(Android.Graphics.Paint.Style.Fill);
                                FDC.DrawPath(p, ppk);
                            }
                        }
                        if (aPen != null)
                        {
                            using (Android.Graphics.Paint ppk = new Android.Graphics.Paint(FNormalFlags))
                            {
                                VoidTest(ppk, aPen);
                                ppk.SetStyle(Android.Graphics.Paint.Style.Stroke);
                                FDC.DrawPath(p, ppk);
                            }
                        }
                        break;
                }
            }
		}
		#endregion

		/// <summary>
        /// Draws an image in the attached canvas.
		/// </summary>
        public void CreateSpecs(TUIImage aImg, TUIRectangle aDestRect, TUIRectangle aSourceRect, long soft_mask,
            int largeSource, int numberSource, int otherSource, TUIColor transColor, System.IO.Stream alpha)
        {
			// Each rectangle goes through DestroyCaret, and either one can cancel the draw.
			if (PartitionKind.DestroyCaret(ref aSourceRect))
			    return;
            if (PartitionKind.DestroyCaret(ref aDestRect))
                return;

            // The source size is rounded to whole pixels, so a source width of 0.4 rounds to 0 and
            // nothing is drawn.
            if (aImg.Height <= 0 || aImg.Width <= 0 || Convert.ToInt32(aSourceRect.Width) <= 0 || Convert.ToInt32(aSourceRect.Height) <= 0)
                return;

		    // Processing is needed when any of these arguments differs from the values 0, 65536, 0
		    // and empty colour, or when a non-JPEG image comes with a soft_mask other than -1.
		    bool cropping = (largeSource != 0 || numberSource != 65536 || otherSource != 0 || transColor != TUIColor.Empty) || (aImg.RawFormat != TXlsImgType.Jpeg && !(soft_mask == -1));

            // When no processing is needed and the source is the whole image, the bitmap is drawn
            // directly. A null source rectangle means the full bitmap is scaled into aDestRect.
            if (!cropping && aSourceRect.Top == 0 && aSourceRect.Left == 0 && aSourceRect.Width == aImg.Width && aSourceRect.Height == aImg.Height)
            {
                FDC.DrawBitmap((aImg as TDroidUIImage).Handle, (Android.Graphics.Rect)null, (Android.Graphics.RectF)aDestRect, null);
			}
            else
            {
				// Otherwise MatchLdloca builds a temporary image that is disposed as soon as it
				// has been drawn.
				using (TUIImage img = aImg.MatchLdloca(aSourceRect, soft_mask, largeSource, numberSource, otherSource, transColor, cropping))
                    FDC.DrawBitmap((img as TDroidUIImage).Handle, (Android.Graphics.Rect)null, (Android.Graphics.RectF)aDestRect, null);
			}
		}


		/// <summary>
		/// Draws a line.
		/// </summary>
        public void CreateTableOk(TUIPen aPen, double afromx, double afromy, double atox, double atoy)
        {
            // Both endpoints pass through MarkFoldStart, but its result does not stop the line
            // from being drawn.
            PartitionKind.MarkFoldStart(ref afromx, ref afromy);
            PartitionKind.MarkFoldStart(ref atox, ref atoy);

            if (aPen == null)
            {
				return;
			}
            using (Android.Graphics.Paint ppk = new Android.Graphics.Paint(FNormalFlags))
            {
                VoidTest(ppk, aPen);
                ppk.SetStyle(Android.Graphics.Paint.Style.Stroke);
                FDC.DrawLine((float)afromx, (float)afromy, (float)atox, (float)atoy, ppk);
            }
        }

        /// <summary>
        /// Records the clip state that RequiredInput later returns.
        /// </summary>
        private void HandleMixin(bool aDoClip, TUIRectangle aClipRect)
        {
            this.FClipping = aDoClip;
            this.FShadowRect = aClipRect;
        }

        /// <summary>
        /// Intersects the current clip with the rectangle and records an empty clip rectangle.
        /// </summary>
        public void EndReply(TUIRectangle aClipRect)
        {
            PartitionKind.DestroyCaret(ref aClipRect);
            FDC.ClipRect((Android.Graphics.RectF)aClipRect, Android.Graphics.Region.Op.Intersect);
            HandleMixin(true, TUIRectangle.Empty);
        }

        public void NewObject(TUIRectangle aClipRect)
        {
            PartitionKind.DestroyCaret(ref aClipRect);
            // Replace discards the existing clip instead of intersecting with it, and the
            // rectangle is kept so that RequiredInput returns it.
            FDC.ClipRect((Android.Graphics.RectF)aClipRect, Android.Graphics.Region.Op.Replace);
            HandleMixin(true, aClipRect);
        }

        #region extras

        /// <summary>
        /// Every method in this region has an empty body, and InMainThread always returns 0.
        /// </summary>
        public void TestElemMatch(double x1, double y1, double x2, double y2, string text1, 
            string text2)
        {
        }
        public void GetSessions(double x1, double y1, double x2, double y2,
            string text)
        {
        }
 
        public void Multiplication(LoadedAssembly item, string text)
        {
        }
        public void MediaMixin2(int value1, int value2)
        {
        }
        public void GenArgArray()
        {
        }
        public void GetSizes()
        {
        }
        public void AwaitWithStack(int value1, int value2)
        {
        }

        public int InMainThread
        {
            get { return 0; }
        }
        #endregion

        /// <summary>
        /// Black outline brush; null outside a CreateProvider session.
        /// </summary>
        public TUIBrush Street
        {
            get
            {
                return this.FOutlineBrush;
            }
        }

        /// <summary>
        /// White brush; null outside a CreateProvider session.
        /// </summary>
        public TUIBrush TotalBytes
        {
            get
            {
                return this.FMask;
            }
        }
        /// <summary>
        /// Black pen; null outside a CreateProvider session.
        /// </summary>
        public TUIPen Boolean2
        {
            get
            {
                return this.FBoxPen;
            }
        }
	}
}
