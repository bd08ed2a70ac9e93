/*
 * GDI+ implementation of a vector drawing surface that draws text, lines, rectangles, polygons,
 * Béziers and images onto one Graphics object, and also controls its transform and clip region.
 * RightBalance and EnableMenuItem form a counted setup/teardown pair for the default brushes, pen
 * and string formats. Text drawing and measuring depend on those formats, so RightBalance must run
 * first. Coordinates pass through HttpBeginSend helpers, which can adjust them by reference or
 * report that the call should be skipped. AppendMethod and StringLength push and pop graphics
 * states, so calls to them must be balanced.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using FlexCel.Core;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace FlexCel.Draw
{
	internal class ParserService : VectorParent
	{
		#region Variables
		
		private Graphics g;
		private StringFormat MeasureFormat;
        private StringFormat rtlFormat;
        /// <summary>
        /// Holds the states returned by Graphics.Save. Popping from an empty stack throws
        /// InvalidOperationException.
        /// </summary>
        private Stack<GraphicsState> gStateStack;
		private TUIBrush fForeBrush;
		private TUIBrush fBackBrush;
		private TUIPen fPen;
		/// <summary>
		/// Counts RightBalance calls that have not yet been matched by EnableMenuItem. Resources
		/// exist only while this count is positive.
		/// </summary>
		private int DisposeCalled = 0;
		#endregion

		#region Methods

		/// <summary>
		/// Only the first call, which takes the count from 0 to 1, creates the resources. Nested
		/// calls only raise the count.
		/// </summary>
		public void RightBalance()
		{
			DisposeCalled++;
			if (DisposeCalled > 1) return;

			fForeBrush = TUISolidBrush.Create(Colors.Black);
			fBackBrush = TUISolidBrush.Create(Colors.White);
			fPen = TUIPen.Create(Colors.Black);

			using(StringFormat sfGen = StringFormat.GenericTypographic)
			{
				// The clone is kept, because the using block disposes sfGen when it ends.
				MeasureFormat = (StringFormat)sfGen.Clone();
                try
                {
                    MeasureFormat.Alignment = StringAlignment.Near;
                    MeasureFormat.Trimming = StringTrimming.None;
                    // MeasureTrailingSpaces makes trailing blanks count in measured widths. NoClip
                    // stops text from being cut at the layout bounds. Clearing LineLimit allows
                    // partial lines.
                    MeasureFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
                    MeasureFormat.FormatFlags &= ~StringFormatFlags.LineLimit;
                    // With Far line alignment, the y coordinate given to DrawString marks the
                    // bottom of the line box rather than its top.
                    MeasureFormat.LineAlignment = StringAlignment.Far;
                }
                catch
                {
                    // A half-configured clone is disposed and the field cleared before the
                    // exception propagates, so a bad format is never left behind.
                    MeasureFormat.Dispose(); MeasureFormat = null;
                    throw;
                }

                // The right-to-left format starts as a copy of every MeasureFormat setting and
                // adds only the direction flag.
                rtlFormat = (StringFormat)MeasureFormat.Clone();
                try
                {
                    rtlFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                catch
                {
                    rtlFormat.Dispose(); rtlFormat = null;
                    throw;
                }
			}
		}

		public void EnableMenuItem()
		{
			// Resources are released only when the count drops to zero or below. After that, later
			// calls find the fields null and dispose nothing.
			DisposeCalled--;
			if (DisposeCalled > 0) return;

			if (fForeBrush != null)
				fForeBrush.Dispose();
			fForeBrush = null;
			
			if (fBackBrush != null)
				fBackBrush.Dispose();
			fBackBrush = null;

			if (fPen != null)
				fPen.Dispose();
			fPen = null;

			if (MeasureFormat != null)
				MeasureFormat.Dispose();
			MeasureFormat = null;

            if (rtlFormat != null)
                rtlFormat.Dispose();
            rtlFormat = null;
		}

        /// <summary>
        /// The constructor creates no brushes or formats. Until RightBalance runs, the format
        /// fields and the People, SelectColumns and ExplainEndKey properties are null.
        /// </summary>
        internal ParserService(Graphics g)
		{
			this.g = g;
			this.gStateStack = new Stack<GraphicsState>();
		}


		public TUIRectangle NamingStyle
		{
			// The clip bounds are reported in the current world coordinates, so they reflect the
			// active transform.
			get {return (TUIRectangle)g.ClipBounds;}
		}

        private StringFormat UseStringFormat(TFlxReadingOrder ReadingOrder)
        {
			// Every reading order other than RightToLeft shares MeasureFormat.
			switch(ReadingOrder)
			{
				case TFlxReadingOrder.RightToLeft:
					return this.rtlFormat;

                default:
                    return this.MeasureFormat;
			}

            
        }

		public void AddCommand(double x, double y, double angle)
		{
			// A true result from TestQueryNotIn means the point should be ignored, and the
			// transform is then left untouched.
			if(HttpBeginSend.TestQueryNotIn(ref x, ref y)) return;

			// Graphics.Transform returns a copy, so the modified matrix must be assigned back for
			// it to take effect.
			using (Matrix m = g.Transform)
			{
				// The rotation is by -angle degrees about (x, y) and is prepended, so it applies
				// in the current local coordinates before the existing transform.
				m.RotateAt((float)-angle, new PointF((float) x, (float) y), MatrixOrder.Prepend);
				g.Transform = m;
			}
		}


		public TPointF AddArgs(TPointF p)
		{
			HttpBeginSend.BeginObject(ref p);
            using (Matrix m = this.g.Transform)
            {
            	float[] e = m.Elements;
            	// Applies the affine matrix by hand. Example: elements [2,0,0,2,10,5] map p =
            	// (1,1) to (12,7).
            	return new TPointF(e[0] * p.X + e[2] * p.Y + e[4], e[1] * p.X + e[3] * p.Y + e[5]);
            }
		}

		public double[] LiftExpression()
		{
			using (Matrix m = this.g.Transform)
			{
				return LeafPreComp.AtHourOfDay(m.Elements);
			}
		}

		public void TestPrecision(double x, double y)
		{
			using (Matrix m = this.g.Transform)
			{
				// The scale is prepended, so it affects later drawing in local coordinates, and
				// the assignment on the next line commits the copy.
				m.Scale((float)x, (float)y, MatrixOrder.Prepend);
				this.g.Transform = m;
			}
		}

        public void BlockCreate()
        {
            AppendMethod();
        }

        public void GenerateMethod()
        {
            StringLength();
        }

        public void AppendMethod()
        {
        	// Saves transform, clip and other settings. StringLength restores the most recent
        	// save.
        	gStateStack.Push(g.Save());
        }

		public void StringLength()
		{
			GraphicsState s = gStateStack.Pop();
			// Restoring a state also discards any states saved after it in Graphics, so the pushes
			// and pops must stay nested.
			g.Restore(s);    
		}

		public void GoToDefinition(string s, TUIFont Font, TUIBrush Brush, double x, double y, TFlxReadingOrder ReadingOrder)
		{
			if (HttpBeginSend.TestQueryNotIn(ref x, ref y)) return;
			// Each newline becomes a NUL character so that DrawString keeps the text on one line
			// instead of wrapping at it.
			s = s.Replace('\n', (char)0);
			g.DrawString(s, ((TGdipUIFont)Font).Handle, ((IGdipUIBrush)Brush).Handle, (float)x, (float)y, UseStringFormat(ReadingOrder));
		}

        /// <summary>
        /// Fills the glyphs with Brush and outlines them with Pen; either one may be null, and that
        /// step is then skipped.
        /// </summary>
        public void FilterInput(string s, TUIFont Font, TUIPen Pen, TUIBrush Brush, double x, double y, TFlxReadingOrder ReadingOrder)
		{
			if (HttpBeginSend.TestQueryNotIn(ref x, ref y)) return;
			s = s.Replace('\n', (char)0);

			if (Brush != null)
				g.DrawString(s, ((TGdipUIFont)Font).Handle, ((IGdipUIBrush)Brush).Handle, (float)x, (float)y, UseStringFormat(ReadingOrder));

            if (Pen != null)
                using (GraphicsPath gp = new GraphicsPath())
                {
                    // Font.Style is passed as an int to pick the FontStyle, and the size is given
                    // as the path's em size.
                    gp.AddString(s, ((TGdipUIFont)Font).FontFamily, (int)Font.Style, (float)Font.SizeInPoints, new PointF((float)x, (float)y), UseStringFormat(ReadingOrder));
                    g.DrawPath(((TGdipUIPen)Pen).Handle, gp);
                }
		}

        public TUISize NoGrouping(string s, TUIFont f, TPointF rfPoint)
		{
			// The reference point is adjusted by BeginObject before it is used as the measuring
			// origin.
			HttpBeginSend.BeginObject(ref rfPoint);
			return (TUISize)g.MeasureString(s, ((TGdipUIFont)f).Handle, new PointF((float)rfPoint.X, (float)rfPoint.Y), MeasureFormat);
		}


        public TUISize PossibleNames(string s, TUIFont f)
        {
            // An empty or null string is measured as "Mg" and its width then set to 0, so empty
            // text still reports a full line height.
            if (s == null || s.Length == 0)
            {
                TUISize size = this.SetTags("Mg", f);
                size.Width = 0;
                return size;
            }

            return this.SetTags(s, f);
        }
		public TUISize SetTags(string s, TUIFont f)
		{
			return (TUISize)g.MeasureString(s, ((TGdipUIFont)f).Handle, new PointF(0, 0), MeasureFormat);
		}

        public double CreateManager(TUIFont TestFont)
        {
            return TestFont.FontDescent();
        }

        public double NotNullSubtype(TUIFont TestFont)
        {
            return TestFont.FontLinespacing();
        }

        public void AddRouteInput(TUIPen Pen, TPointF[] points)
        {
            // At least two points are needed to draw a line.
            if (Pen == null || points == null || points.Length <= 1) return;

            // A null result from the conversion means the points cannot be drawn.
            PointF[] pf = LeafPreComp.MultiQualifier(points);
            if (pf == null) return;
            
            g.DrawLines(((TGdipUIPen)Pen).Handle, pf);
        }

		/// <summary>
		/// Normalizes negative extents. Callers pass (X, Y, width, height), so the second parameter
		/// receives Y. Example: X = 10 with width -4 becomes X = 6 with width 4.
		/// </summary>
		internal static void AsReadCommand(ref double X, ref double W, ref double CX, ref double CY)
		{
			if(CX < 0)
			{
				CX = -CX;
				X -= CX;
			}

			if(CY < 0)
			{
				CY = -CY;
				W -= CY;
			}
		}

		public void BeginCreate(TUIBrush FillBrush, TUIRectangle R)
		{
            // The rectangle is made positive before clipping, so the HttpBeginSend check always
            // sees a normalized rectangle.
            R.MakePositive();
			if(HttpBeginSend.GetArgument (ref R)) return;
			if (FillBrush == null) return;
			g.FillRectangle(((IGdipUIBrush)FillBrush).Handle, (RectangleF)R);
		}

        /// <summary>
        /// With Exclude or Include, the rectangle changes the clip region instead of being filled.
        /// A null brush skips the clip change too.
        /// </summary>
        public void InitCollection(TUIBrush FillBrush, TUIRectangle R, TClippingStyle ClipStyle)
        {
            R.MakePositive();
            if (HttpBeginSend.GetArgument(ref R)) return;
            if (FillBrush == null) return;

            switch (ClipStyle)
            {
                case TClippingStyle.None:
                    g.FillRectangle(((IGdipUIBrush)FillBrush).Handle, (RectangleF)R);
                    break;
                case TClippingStyle.Exclude:
                    using (GraphicsPath gp = new GraphicsPath())
                    {
                        gp.AddRectangle((RectangleF)R);
                        g.SetClip(gp, CombineMode.Exclude);
                    }
                    break;
                case TClippingStyle.Include:
                    using (GraphicsPath gp = new GraphicsPath())
                    {
                        gp.AddRectangle((RectangleF)R);
                        g.SetClip(gp, CombineMode.Intersect);
                    }
                    break;
            }
        }
        
		public void BuildQuery(TUIBrush FillBrush, double X, double Y, double W, double H)
		{
			// Extents are normalized first, then ProcessLogin may adjust the rectangle or report
			// that nothing should be drawn.
			AsReadCommand(ref X, ref Y, ref W, ref H);
			if(HttpBeginSend.ProcessLogin (ref X, ref Y, ref W, ref H)) return;
			if(FillBrush == null) return;
			g.FillRectangle(((IGdipUIBrush)FillBrush).Handle, (float)X, (float)Y, (float)W, (float)H);
		}

		public void TryReadBoolean(TUIPen pen, double X, double Y, double W, double H)
		{
			AsReadCommand(ref X, ref Y, ref W, ref H);
			if(HttpBeginSend.ProcessLogin (ref X, ref Y, ref W, ref H)) return;
			if(pen == null) return;
			g.DrawRectangle(((TGdipUIPen)pen).Handle, (float)X, (float)Y, (float)W, (float)H);
		}

		/// <summary>
		/// The fill happens before the outline, so the border stays visible on top.
		/// </summary>
		public void CopyToEvents(TUIPen pen, TUIBrush FillBrush, double X, double Y, double W, double H)
		{
			AsReadCommand(ref X, ref Y, ref W, ref H);
			if(HttpBeginSend.ProcessLogin (ref X, ref Y, ref W, ref H)) return;

			if(FillBrush != null)
				g.FillRectangle(((IGdipUIBrush)FillBrush).Handle, (float)X, (float)Y, (float)W, (float)H);

			if (pen != null)
				g.DrawRectangle(((TGdipUIPen)pen).Handle, (float)X, (float)Y, (float)W, (float)H);
		}

        public void ParseDateTime(TUIPen PathPen, TUIBrush FillBrush, TPointF[] OriArr)
        {
            GetParameter(PathPen, FillBrush, OriArr, TClippingStyle.None);
        }
		public void GetParameter(TUIPen PathPen, TUIBrush FillBrush, TPointF[] OriArr, TClippingStyle ClipStyle)
		{
            int multiple;
            // DrawBeziers needs 4 + 3k points. The array is padded with its last point. Example: 6
            // points give 7 + (1/3)*3 = 7, and 8 points give 7 + 3 = 10.
            if (OriArr.Length < 4 || (OriArr.Length - 4) % 3 != 0)
            {
                multiple = 4;
                if (OriArr.Length > multiple)
                {
                    multiple = 7 + (OriArr.Length - 5)/3*3;
                }

                TPointF[] newOriArr ;
                newOriArr = new TPointF[multiple];
                Array.Copy(OriArr, newOriArr, OriArr.Length);

                for (int i = OriArr.Length; i < multiple; i++)
                {
                    // Repeating the final point makes the extra segments collapse to that point,
                    // so the visible curve does not change.
                    newOriArr[i] = OriArr[OriArr.Length - 1];
                }
                OriArr = newOriArr;
            }

			PointF[] pf = LeafPreComp.MultiQualifier(OriArr);
			if(pf == null) return;

			if(FillBrush != null)
			{
				using (GraphicsPath gpFill = new GraphicsPath())
				{
					gpFill.AddBeziers(pf);
                    // An unknown clip style is treated like None and fills the path.
                    switch (ClipStyle)
                    {
                        case TClippingStyle.None:
                        default:
                            g.FillPath(((IGdipUIBrush)FillBrush).Handle, gpFill);
                            break;
                        case TClippingStyle.Exclude:
                            g.SetClip(gpFill, CombineMode.Exclude);
                            break;
                        case TClippingStyle.Include:
                            g.SetClip(gpFill, CombineMode.Intersect);
                            break;
                    }
				}
			}

			// The outline is drawn only for None, because the clip modes only change the clip
			// region.
			if (PathPen != null && ClipStyle == TClippingStyle.None)
				g.DrawBeziers(((TGdipUIPen)PathPen).Handle, pf);
		}

		public void JobWasExecuted(TUIPen PathPen, TUIBrush FillBrush, TPointF[] OriArr)
		{
			IListCount(PathPen, FillBrush, OriArr, TClippingStyle.None);
		}
		public void IListCount(TUIPen PathPen, TUIBrush FillBrush, TPointF[] OriArr, TClippingStyle ClipStyle)
		{
			PointF[] pf = LeafPreComp.MultiQualifier(OriArr);
			if(pf == null) return;

			if(FillBrush != null)
			{
                // For None the polygon is filled directly. The other styles build a line path,
                // because SetClip takes a path.
                switch (ClipStyle)
                {
                    case TClippingStyle.None:
                        g.FillPolygon(((IGdipUIBrush)FillBrush).Handle, pf);
                        break;
                    default:
                        using (GraphicsPath gpFill = new GraphicsPath())
                        {
                            gpFill.AddLines(pf);
                            switch (ClipStyle)
                            {
                                case TClippingStyle.Exclude:
                                    g.SetClip(gpFill, CombineMode.Exclude);
                                    break;
                                case TClippingStyle.Include:
                                    g.SetClip(gpFill, CombineMode.Intersect);
                                    break;
                            }
                        }
                        break;
                }
				
			}

			if (PathPen != null && ClipStyle == TClippingStyle.None)
				g.DrawPolygon(((TGdipUIPen)PathPen).Handle, pf);
		}

        /// <summary>
        /// Unlike GetParameter, this method does not pad the points. Their count must already be 4,
        /// 7, 10 and so on for DrawBeziers.
        /// </summary>
        public void AddChain(TUIPen PathPen, TPointF[] Points)
        {
            if (PathPen == null) return;
            PointF[] pf = LeafPreComp.MultiQualifier(Points);
            if (pf == null) return;
            g.DrawBeziers(((TGdipUIPen)PathPen).Handle, pf);
        }

        public void LockingTest(TUIImage img, TUIRectangle Dest, TUIRectangle Src, long TransparentColor, int ContrastCorrection, int BrightnessCorrection, int gamma, TUIColor GrayColor, Stream WmfRenaming)
        {
            if(HttpBeginSend.GetArgument(ref Src)) return;
			if(HttpBeginSend.GetArgument (ref Dest)) return;
            if (img.Height <= 0 || img.Width <= 0) return;

            // A contrast of 0, a brightness of 0x10000, a gamma of 0 and an empty gray colour all
            // count as no adjustment.
            bool AdjustImageData = (ContrastCorrection != 0 || BrightnessCorrection != 0x10000 || gamma != 0 || GrayColor != TUIColor.Empty);
            ImageAttributes ia = null;
            try
            {
                if (TransparentColor != -1)
                {
                    long color = TransparentColor;
                    // The colour is stored as 0x00BBGGRR, so the low byte is red. Example:
                    // 0x0000FF becomes pure red.
                    Color transparent = Color.FromArgb((int)(color & 0xFF), (int)((color & 0xFF00) >> 8), (int)((color & 0xFF0000) >> 16));
                    ia = new ImageAttributes();
                    // The same low and high key makes only that exact colour transparent.
                    ia.SetColorKey(transparent, transparent);
                }
                if (gamma != 0)
                {
                    if (ia == null) ia = new ImageAttributes();
                    // Gamma is a 16.16 fixed-point value. Example: 0x18000 gives 1.5.
                    ia.SetGamma((float)(uint)gamma / 0x10000);
                }


                // The fast path draws the whole image as it is, with no attributes.
                if (!AdjustImageData && Src.Top == 0 && Src.Left == 0 && Src.Width == img.Width && Src.Height == img.Height && ia == null)
                {
                    //Does not use GDI Plus to adjust the image or anything for performance reasons.
                    //Also for unknown reasons GDI+ is unable to call directly to GetTextExtentPoint32W on supported fonts. (Arabic Typesetting for instance).
                    //See: http://support.microsoft.com/kb/908501/en-us
                    bool DirectWmfFailed = false;
                    try
                    {
                        g.DrawImage(((TGdipUIImage)img).Handle, (RectangleF)Dest); //on errors, this can fail, but it is less likely to fail than gdib api.
                    }
                    catch (System.Runtime.InteropServices.ExternalException ex)
                    {
                        if (FlexCelTrace.Cached)
                            FlexCelTrace.StoreDurably(new TRenderMetafileError(ex.Message));
                        DirectWmfFailed = true;
                    }
                    // If direct drawing threw, the image is rasterized and drawn instead. The
                    // error is recorded only when tracing is active.
                    if (DirectWmfFailed)
                    using (Image RasterImage = TGdipUIImage.RasterizeWMF(((TGdipUIImage)img).Handle))
                            g.DrawImage(RasterImage, (RectangleF)Dest);
                }
                else
                {     
                    Image Image = ((TGdipUIImage)img).Handle;
                    try
                    {
                        // WMF images, and images with no known format, are rasterized before being
                        // drawn with attributes.
                        if (img.RawFormat == TXlsImgType.Wmf || img.RawFormat == TXlsImgType.None)
                            Image = TGdipUIImage.RasterizeWMF(((TGdipUIImage)img).Handle);

                        if (AdjustImageData)
                        {
                            // Render using the attributes
                            if (GrayColor != TUIColor.Empty)
                            {
                                // A gray colour takes priority, and contrast and brightness are
                                // then ignored.
                                TGdipUIImage.MakeImageGray(ref ia, GrayColor);
                            }
                            else
                            {
                                TGdipUIImage.AdjustImage(ref ia, ContrastCorrection, BrightnessCorrection);
                            }
                        }
                       
                        // The three points are the upper-left, upper-right and lower-left corners
                        // of the destination, which is the form DrawImage expects.
                        PointF[] destArray = new PointF[] { new PointF((float)Dest.Left, (float)Dest.Top), new PointF((float)Dest.Right, (float)Dest.Top), new PointF((float)Dest.Left, (float)Dest.Bottom) };
                        g.DrawImage(Image, destArray, (RectangleF)Src, GraphicsUnit.Pixel, ia);
                    }
                    finally
                    {
                        // Only a rasterized copy is disposed here. The caller's image handle is
                        // left alone.
                        if ((object)Image != (object)((TGdipUIImage)img).Handle) Image.Dispose();
                    }
                }
            }
            finally
            {
                if (ia != null)
                    ia.Dispose();
            }

        }

		public void TestOneNull(TUIPen pen, double x1, double y1, double x2, double y2)
		{
			// The adjusted coordinates are used, but unlike the other draw methods the line is
			// never skipped because of them.
			HttpBeginSend.TestQueryNotIn(ref x1, ref y1);
			HttpBeginSend.TestQueryNotIn(ref x2, ref y2);
			if(pen == null) return;
			g.DrawLine(((TGdipUIPen)pen).Handle, (float)x1, (float)y1, (float)x2, (float)y2);
		}

        public void PrecededBy(TUIRectangle NewClip)
        {
            HttpBeginSend.GetArgument(ref NewClip);
            // Intersect narrows the current clip region, while MergeOrigins replaces it entirely.
            g.SetClip((RectangleF)NewClip, CombineMode.Intersect);
        }

        public void MergeOrigins(TUIRectangle NewClip)
        {
			HttpBeginSend.GetArgument(ref NewClip);
            g.SetClip((RectangleF)NewClip, CombineMode.Replace);
        }

        public void MultipleDots()
        {
            g.ResetClip();
        }

        #region Dummy functions
        /// <summary>
        /// The members from here on have no effect on this surface, apart from the brush and pen
        /// getters.
        /// </summary>
        public void PushBack(double x1, double y1, double x2, double y2, string text)
        {
        }


        public void AtomHexDigit(double x1, double y1, double x2, double y2, int kind, double value1, double value2)
        {
        }

        public void BuildFrom(double x1, double y1, double x2, double y2, string text)
        {
        }

        public void ConvertText(HttpFile file, string text)
        {
        }
                
        public void IsNamedAssign(int value1, int value2)
        {
        }

        public void UnmapField()
        {
        }

        public void MarkReachable()
        {
        }

        public void SetServiceName(int value1, int value2)
        {
        }

        public int Manufacture
        {
        	get {return 0;}
        }

        /// <summary>
        /// Returns the default brushes and pen from RightBalance, which are null outside a
        /// RightBalance/EnableMenuItem pair.
        /// </summary>
        public TUIBrush People
        {
        	get { return fForeBrush; }
        }
        public TUIBrush SelectColumns
        {
        	get { return fBackBrush; }
        }
        public TUIPen ExplainEndKey
        {
        	get { return fPen; }
        }

		#endregion
		#endregion
	}
}
