/*
 * Draws text, lines, rectangles, polygons, Bézier shapes and images onto the GDI+ Graphics given
 * to the constructor. It converts the program's point and color types with BazViewModel and runs
 * coordinates through FakeRequest checks, and a true result from those checks cancels a draw.
 * Shared brushes, a pen and string formats are reference-counted: the first AddUrl creates them,
 * and the Exception2 call that brings the count back to zero disposes them. Text drawing and the
 * brush and pen properties therefore need an AddUrl in effect. Transform changes are prepended to
 * the current matrix and written back. EnableMenuItem and SetAttributes save and restore the whole
 * graphics state on a stack, and several fill methods can set the clip region instead of painting.
 */
using System;

using System.Collections.Generic;


using System.Drawing;

using System.Drawing.Imaging;

using System.Drawing.Drawing2D;

using System.Runtime.InteropServices;



using FlexCel.Core;



namespace FlexCel.Draw

{
    /// <summary>

    /// Wrapper around a GDI+ Graphics object.

    /// </summary>

    internal class ColorPoint : HttpRoute

    {

        #region Private members

        /// <summary>
        /// Target surface for every draw; no method here disposes it.
        /// </summary>
        private Graphics g;

        /// <summary>
        /// Left-to-right text format; it exists only while an AddUrl call is in effect, and is null
        /// before the first one and after the last Exception2.
        /// </summary>
        private StringFormat sf;

        /// <summary>
        /// Right-to-left variant of sf, with the same lifetime.
        /// </summary>
        private StringFormat sfRtl;



        /// <summary>
        /// Graphics states saved by EnableMenuItem and restored last-in first-out by SetAttributes.
        /// </summary>
        private Stack<GraphicsState> gs;

        #endregion



        #region Constructors & Destructors

        /// <summary>
        /// The state stack starts empty; string formats, brushes and the pen are not created until
        /// AddUrl.
        /// </summary>
        internal ColorPoint(Graphics g)

        {

            this.g = g;

            gs = new Stack<GraphicsState>();

        }



        #endregion



        #region Private & Protected Methods





        /// <summary>
        /// Context and LeftToRight both use sf, and every other reading order uses sfRtl; the
        /// result is null when no AddUrl is in effect.
        /// </summary>
        private StringFormat FixSf(TFlxReadingOrder readingorder)

        {

            switch (readingorder)

            {

                case TFlxReadingOrder.Context:

                    return sf;



                case TFlxReadingOrder.LeftToRight:

                    return sf;



                default:

                    return sfRtl;

            }

        }

        #endregion



        #region IDisposable Members

        private TUIBrush whiteBack;

        private TUIBrush blackBack;

        private TUIPen blackPen;
        /// <summary>
        /// Number of AddUrl calls not yet matched by Exception2; the shared resources exist while
        /// it is positive.
        /// </summary>
        private int counter;



        /// <summary>
        /// Only the call that takes counter from 0 to 1 builds the resources; nested calls just
        /// count, so two AddUrl calls need two Exception2 calls before anything is disposed.
        /// </summary>
        public void AddUrl()

        {

            counter++;

            if (counter > 1) return;

            blackBack = TUISolidBrush.Create(Colors.Black);

            whiteBack = TUISolidBrush.Create(Colors.White);

            blackPen = TUIPen.Create(Colors.Black);



            // The using block disposes the generic format once it has been cloned into sf.
            using (StringFormat sfBasic = StringFormat.GenericTypographic)

            {

                sf = (StringFormat)sfBasic.Clone();

            try

            {

                sf.Alignment = StringAlignment.Near;

                sf.Trimming = StringTrimming.None;

                // Trailing spaces are counted in measured widths and text is not clipped to a
                // layout box; FitBlackBox is then cleared.
                sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;

                sf.FormatFlags &= ~StringFormatFlags.FitBlackBox;

                // With Far line alignment, the y passed to DrawString, AddString and MeasureString
                // anchors the far edge of the line rather than the near one.
                sf.LineAlignment = StringAlignment.Far;

            }

            catch

            {

                // The half-built format is disposed and the field cleared before rethrowing, so a
                // later Exception2 does not dispose it a second time.
                sf.Dispose();

                sf = null;

                throw;

            }



            // sfRtl is cloned from sf, so it gets the alignment and flags
            // set on sf above.
            sfRtl = (StringFormat)sf.Clone();

            try

            {

                sfRtl.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

            }

            catch

            {

                sfRtl.Dispose();

                sfRtl = null;

                throw;

            }

            }// using

        }



        /// <summary>
        /// Resources are released only when counter drops to zero or below. Each field is disposed
        /// if set and then nulled, so the getters below return null afterwards.
        /// </summary>
        public void Exception2()

        {

            counter--;

            if (counter > 0) return;



            if (blackBack != null) blackBack.Dispose();

            blackBack = null;



            if (whiteBack != null) whiteBack.Dispose();

            whiteBack = null;



            if (blackPen != null) blackPen.Dispose();

            blackPen = null;



            if (sf != null) sf.Dispose();

            sf = null;



            if (sfRtl != null) sfRtl.Dispose();

            sfRtl = null;

        }

        #endregion



        #region public methods & properties

        /// <summary>
        /// Bounding rectangle of the current clip region, as GDI+ reports it.
        /// </summary>
        public TUIRectangle RegisterUrl => g.ClipBounds;

        /// <summary>
        /// Rotates later drawing around (x, y) by the negated angle; nothing changes when
        /// FillPolygonal returns true for the point.
        /// </summary>
        public void GetXrdElements(double x, double y, double angle)

        {

            if (FakeRequest.FillPolygonal(ref x, ref y)) return;

            using(Matrix m = g.Transform)

            {

                // Prepend applies the rotation in current local coordinates, before the existing
                // transform. The Transform getter returns a copy, so the changed matrix must be
                // assigned back.
                m.RotateAt((float)-angle, new PointF((float)x, (float)y), MatrixOrder.Prepend);

                g.Transform=m;

            }

        }

        /// <summary>
        /// Maps a point through the current transform by hand. Elements holds m11, m12, m21, m22,
        /// dx, dy, so with elements 2, 0, 0, 2, 10, 5 the point (3, 4) becomes (2·3 + 10, 2·4 + 5)
        /// = (16, 13). The result of CreateElement is not checked here.
        /// </summary>
        public TPointF GetContentNode(TPointF p)

        {

            FakeRequest.CreateElement(ref p);

            using(Matrix m = g.Transform)

            {

                Single[] t = m.Elements;

                return new TPointF(t[0] * p.X + t[2] * p.Y + t[4], t[1] * p.X + t[3] * p.Y + t[5]);

            }

        }



        /// <summary>
        /// Returns the six transform elements as doubles, in the order GetContentNode reads them.
        /// </summary>
        public double[] ClearLog()

        {

            using (Matrix m = g.Transform)

                return BazViewModel.AddResult(m.Elements);

        }



        public void SetOffset(double sx, double sy)

        {

            using (Matrix m = g.Transform)

            {

                // Prepend scales in current local coordinates; as with rotation, the copy must be
                // written back to g.Transform.
                m.Scale((Single)sx, (Single)sy, MatrixOrder.Prepend);

                g.Transform = m;

            }

        }



        /// <summary>
        /// CachedVarName and CookieCulture only forward to EnableMenuItem and SetAttributes.
        /// </summary>
        public void CachedVarName()

        {

            EnableMenuItem();

        }



        public void CookieCulture()

        {

            SetAttributes();

        }



        /// <summary>
        /// Saves the whole graphics state, including transform and clip. Each call must be matched
        /// by SetAttributes, which pops the newest state; a Pop on an empty stack throws
        /// InvalidOperationException.
        /// </summary>
        public void EnableMenuItem()

        {

            gs.Push(g.Save());

        }



        public void SetAttributes()

        {

            g.Restore(gs.Pop());

        }



        /// <summary>
        /// Draws text with its origin at (x, y) in the format chosen for the reading order, so an
        /// AddUrl call must be in effect; FillPolygonal returning true cancels the draw.
        /// </summary>
        public void CanConvertFrom(string s, TUIFont f, TUIBrush b, double x, double y, TFlxReadingOrder readingorder)

        {

            if (FakeRequest.FillPolygonal(ref x, ref y)) return;

            s = s.Replace('\n', '\0');

            g.DrawString(s, ((TGdipUIFont)f).Handle, ((IGdipUIBrush)b).Handle, (float)x, (float)y, FixSf(readingorder));

        }



        /// <summary>
        /// Fills the glyphs with b and outlines them with pen, and either may be null. The fill
        /// happens first, so the outline path is drawn on top of it.
        /// </summary>
        public void AddRef(string s, TUIFont f, TUIPen pen, TUIBrush b, double x, double y, TFlxReadingOrder readingorder)

        {

            if (FakeRequest.FillPolygonal(ref x, ref y)) return;

            s = s.Replace('\n', '\0');



            if (b != null) g.DrawString(s, ((TGdipUIFont)f).Handle, ((IGdipUIBrush)b).Handle, (float)x, (float)y, 

                FixSf(readingorder));



            if (pen != null)

            {

                using (GraphicsPath path = new GraphicsPath())

                {

                    path.AddString(s, ((TGdipUIFont)f).FontFamily, (int)f.Style, (float)f.SizeInPoints, new PointF((float)x, (float)y), FixSf(readingorder));



                    g.DrawPath(((TGdipUIPen)pen).Handle, path);



                }

            }

        }



        /// <summary>
        /// Measures with the left-to-right format whatever the reading order; the origin first goes
        /// through CreateElement.
        /// </summary>
        public TUISize WaitForFlush(string s, TUIFont f, TPointF layoutRect)

        {

            FakeRequest.CreateElement(ref layoutRect);

            return g.MeasureString(s, ((TGdipUIFont)f).Handle, new PointF((float)layoutRect.X, (float)layoutRect.Y), sf);

        }



        /// <summary>
        /// Null or empty text is measured as "Mg" and its width is forced to 0, so callers still
        /// get the height of one line in that font.
        /// </summary>
        public TUISize DoubleValue(string s, TUIFont f)

        {

            if (s == null || s.Length == 0) 

            {

                TUISize result = EvalException("Mg", f);

                result.Width = 0;

                return result;

            }



            return EvalException(s, f);

        }



        /// <summary>
        /// Measures from origin (0, 0) with sf, so an AddUrl call must be in effect.
        /// </summary>
        public TUISize EvalException(string s, TUIFont f)

        {

            return g.MeasureString(s, ((TGdipUIFont)f).Handle, new PointF(0, 0), sf);

        }



        /// <summary>
        /// LoggerTest and BackquotesWork only forward to the font's descent and line spacing.
        /// </summary>
        public double LoggerTest(TUIFont f) => f.FontDescent();



        public double BackquotesWork(TUIFont f) => f.FontLinespacing();



        /// <summary>
        /// A polyline needs at least two points. Nothing is drawn with a null pen, or when
        /// SetCapacity returns null because CreateElement returned true for every point.
        /// </summary>
        public void MakeLookupKey(TUIPen pen, TPointF[] p)

        {

            if (pen == null || p == null || p.Length <= 1 ) return;

            PointF[] gp = BazViewModel.SetCapacity(p);

            if (gp == null) return;

            g.DrawLines(((TGdipUIPen)pen).Handle, gp);

        }



        /// <summary>
        /// Makes width and height non-negative while covering the same area: x 50 with width −10
        /// becomes x 40 with width 10. The rectangle methods below pass x2 and y2 in the width and
        /// height slots, so they treat those as sizes, not as a second corner.
        /// </summary>
        internal static void SetAclImpl(ref double x, ref double y, ref double width, ref double height)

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
        /// Fills the rectangle after MakePositive; a true result from TestEqOperator, or a null
        /// brush, draws nothing.
        /// </summary>
        public void SerializeType(TUIBrush b, TUIRectangle Xrect)

        {

            Xrect.MakePositive();

            if (FakeRequest.TestEqOperator(ref Xrect)) return;

            if (b != null) 

                g.FillRectangle(((IGdipUIBrush)b).Handle, Xrect);

        }



        /// <summary>
        /// With None the rectangle is filled. With Exclude or Include it is not painted but
        /// combined into the clip region. A null brush returns before either, so the clip is not
        /// changed then.
        /// </summary>
        public void HandleDragOver(TUIBrush b, TUIRectangle Xrect, TClippingStyle clippingStyle)

        {

            Xrect.MakePositive();

            if (FakeRequest.TestEqOperator(ref Xrect)) return;

            if (b == null) return;



            if (clippingStyle == TClippingStyle.None) g.FillRectangle(((IGdipUIBrush)b).Handle, Xrect);

            else

            {

                using (GraphicsPath p = new GraphicsPath())

                {

                    p.AddRectangle(Xrect);



                    switch (clippingStyle)

                    {

                        case TClippingStyle.Exclude:

                            g.SetClip(p, CombineMode.Exclude);

                            break;



                        case TClippingStyle.Include:

                            g.SetClip(p, CombineMode.Intersect);

                            break;

                    }

                }

            }

        }



        public void AllChars2


        (
            TUIBrush b,
            double x1, double y1, double x2, double y2
        )

        {

            SetAclImpl(ref x1, ref y1, ref x2, ref y2);

            if (FakeRequest.TestCGuidEmpty(ref x1, ref y1, ref x2, ref y2)) return;

            if (b == null) return;



            // GDI+ FillRectangle takes x, y, width and height, which match the normalized values.
            g.FillRectangle(((IGdipUIBrush)b).Handle, (Single)x1, (Single)y1, (Single)x2, (Single)y2);

        }



        public void MakeCamelCase


        (
            TUIPen pen,
            double x1, double y1, double x2, double y2)

        {

            SetAclImpl(ref x1, ref y1, ref x2, ref y2);

            if (FakeRequest.TestCGuidEmpty(ref x1, ref y1, ref x2, ref y2)) return;



            if (pen == null) return;



            g.DrawRectangle(((TGdipUIPen)pen).Handle, (float)x1, (float)y1, (float)x2, (float)y2);

        }



        /// <summary>
        /// Fills before outlining, so the outline is drawn on top; pen and brush are each optional.
        /// </summary>
        public void PrintToken


        (
            TUIPen hasOutline,
            TUIBrush b,

            double x1, double y1, double x2, double y2)

        {

            SetAclImpl(ref x1, ref y1, ref x2, ref y2);

            if (FakeRequest.TestCGuidEmpty(ref x1, ref y1, ref x2, ref y2)) return;



            if (b != null) g.FillRectangle(((IGdipUIBrush)b).Handle, (Single)x1, (Single)y1, (Single)x2, (Single)y2);

            if (hasOutline != null) g.DrawRectangle(((TGdipUIPen)hasOutline).Handle, (Single)x1, (Single)y1, (Single)x2, (Single)y2);

        }



        public void LineDown(TUIPen pen, TUIBrush b, TPointF[] p)

        {

            ForUpdate(pen, b, p, TClippingStyle.None);

        }



        public void ForUpdate(TUIPen pen, TUIBrush b, TPointF[] p, TClippingStyle clippingStyle)

        {

            int len = 4;

            // Bézier lists need 3k+1 points, so len is the smallest such count that is at least 4
            // and not below p.Length: 5 or 6 points give 7, 8 gives 10, and 11 gives 13.
            if(p.Length > len) len = 7 + ((p.Length - 5)/ 3) * 3;

            if (p.Length != len)

            {

                TPointF[] p2 = new TPointF[len];

                Array.Copy(p, p2, p.Length);



                for (int i = p.Length; i < len; i++)

                {

                    // Missing points repeat the last given point, so the curve still ends there.
                    p2[i] = p[p.Length - 1];

                }

                p = p2;

            }



            PointF[] gp = BazViewModel.SetCapacity(p);

            if (gp == null) return;



            if (b != null) 

            {

                using (GraphicsPath path = new GraphicsPath())

                {

                    path.AddBeziers(gp);



                    // Exclude and Include only change the clip region, and the shape is painted
                    // only in the default case. Clipping also needs a non-null brush to happen.
                    switch (clippingStyle)

                    {

                        case TClippingStyle.Exclude:

                            g.SetClip(path, CombineMode.Exclude);

                            break;



                        case TClippingStyle.Include:

                            g.SetClip(path, CombineMode.Intersect);

                            break;



                        default:

                            g.FillPath(((IGdipUIBrush)b).Handle, path);

                            break;

                    }

                }

            }

            // The outline uses the padded points and is skipped whenever clipping was requested.
            if (pen != null && clippingStyle == TClippingStyle.None) g.DrawBeziers(((TGdipUIPen)pen).Handle, gp);

        }



        public void DoesFileExist(TUIPen pen, TUIBrush b, TPointF[] p)

        {

            InsertBatch(pen, b, p, TClippingStyle.None);

        }



        /// <summary>
        /// Follows the same pattern as ForUpdate for a straight-edged polygon: fill or clip when a
        /// brush is set, outline only without clipping. No padding is needed.
        /// </summary>
        public void InsertBatch(TUIPen pen, TUIBrush b, TPointF[] p, TClippingStyle clippingStyle)

        {

            PointF[] gp = BazViewModel.SetCapacity(p);

            if (gp == null) return;



            if (b != null) 

            {

                if (clippingStyle == TClippingStyle.None) g.FillPolygon(((IGdipUIBrush)b).Handle, gp);

                else

                    using (GraphicsPath path = new GraphicsPath())

                    {

                        path.AddLines(gp);



                        switch (clippingStyle)

                        {

                            case TClippingStyle.Exclude:

                                g.SetClip(path, CombineMode.Exclude);

                                break;



                            case TClippingStyle.Include:

                                g.SetClip(path, CombineMode.Intersect);

                                break;

                        }

                    }

            }

            if (pen != null && clippingStyle == TClippingStyle.None) g.DrawPolygon(((TGdipUIPen)pen).Handle, gp);

        }



        /// <summary>
        /// Unlike ForUpdate, the points are not padded here, so p must already hold a count
        /// DrawBeziers accepts (4, 7, 10 and so on).
        /// </summary>
        public void MaybeInit(TUIPen pen, TPointF[] p)

        {

            if (pen == null) return;

            PointF[] gp = BazViewModel.SetCapacity(p);

            if (gp == null) return;



            g.DrawBeziers(((TGdipUIPen)pen).Handle, gp);

        }



        /// <summary>
        /// Draws the src part of an image into dest, with an optional transparent color, gamma, and
        /// brightness and contrast or grayscale changes. An empty src or dest, or an image with no
        /// size, draws nothing.
        /// </summary>
        public void TryRequireSsl(TUIImage img, TUIRectangle dest, TUIRectangle src,
            long transparentColor,  int Brightness, int Contrast, int gamma, TUIColor grayscale, System.IO.Stream s)

        {

            if (FakeRequest.TestEqOperator(ref src)) return;

            if (FakeRequest.TestEqOperator(ref dest)) return;

            if (img.Height <= 0 || img.Width <= 0) return;

            // adjust is true when any color change is asked for; a Contrast of 65536 and a gamma
            // of 0 count as unchanged.
            bool adjust = Brightness != 0 || Contrast != 65536 || gamma != 0 || grayscale != TUIColor.Empty;

            ImageAttributes a = null;

            try

            {
                // A value of -1 means no transparent color. Otherwise the low byte is red, the
                // next byte green and the next blue, so 0x0000FF keys out pure red as the single
                // transparent color.
                if (transparentColor != -1)

                {

                    long tr = transparentColor;

                    Color tc = Color.FromArgb((int)(tr & 0xff), (int)((tr & 0xff00) >> 8), (int)((tr & 0xff0000) >> 16));

                    a = new ImageAttributes();

                    a.SetColorKey(tc, tc);

                }



                if (gamma != 0)

                {

                    if (a == null) a = new ImageAttributes();

                    // gamma is fixed point with 16 fractional bits: 65536 gives 1.0 and 131072
                    // gives 2.0.
                    a.SetGamma((Single)(uint)gamma / 65536f);

                }



                // The fast path is taken only when the whole image goes to dest with no attributes
                // and no color change.
                if(!adjust && src.Top == 0 && src.Left == 0 && src.Width == img.Width && src.Height == img.Height && a == null)

                {

                    //Code path when drawing an image at the right size.

                    bool wmfException = false;

                    try

                    {

                        g.DrawImage(((TGdipUIImage)img).Handle, dest);

                    }

                    catch (ExternalException ex)

                    {

                        // A GDI+ failure is reported to the trace when tracing is on. The image is
                        // then rasterized and drawn again instead of letting the exception
                        // propagate.
                        if (FlexCelTrace.AdapterType)FlexCelTrace.CronSchedule(new TRenderMetafileError(ex.Message));

                        wmfException = true;

                    }



                    if (wmfException)

                        using (Image i = TGdipUIImage.RasterizeWMF(((TGdipUIImage)img).Handle))

                        {

                            g.DrawImage(i, dest);

                        }

                }

                else

                {

                    Image i = ((TGdipUIImage)img).Handle;

                    try

                    {

                        // WMF and undefined formats are rasterized into a new image before
                        // drawing.
                        if (img.RawFormat == TXlsImgType.Wmf || img.RawFormat == TXlsImgType.Undefined) i = TGdipUIImage.RasterizeWMF(((TGdipUIImage)img).Handle);



                        // Grayscale takes precedence over brightness and contrast. Both helpers
                        // take a by ref and may create it.
                        if (adjust)

                        {

                            if (grayscale != TUIColor.Empty)

                            {

                                TGdipUIImage.MakeImageGray(ref a, grayscale);

                            }

                            else

                                TGdipUIImage.AdjustImage(ref a, Brightness, Contrast);

                        }



                        // GDI+ takes the upper-left, upper-right and lower-left corners of dest
                        // and derives the fourth, so src is stretched to fill dest.
                        PointF[] dp = new PointF[] {

                        new PointF((Single)dest.Left, (Single)dest.Top), 

                        new PointF((Single)dest.Right, (Single)dest.Top), 

                        new PointF((Single)dest.Left, (Single)dest.Bottom)};



                        g.DrawImage(i, dp, src, GraphicsUnit.Pixel, a);



                    }

                    finally

                    {

                        // Only a rasterized copy is disposed; the handle itself stays owned by
                        // img.
                        if (i != ((TGdipUIImage)img).Handle) i.Dispose();

                    }

                }

            }

            finally

            {

                // The attributes are disposed on every path, including failures.
                if (a != null) a.Dispose();

            }

        }



        /// <summary>
        /// Both endpoints pass through FillPolygonal, but its result does not cancel the line here;
        /// only a null pen does.
        /// </summary>
        public void Unicode(TUIPen pen, double x1, double y1, double x2, double y2)

        {

            FakeRequest.FillPolygonal(ref x1, ref y1);

            FakeRequest.FillPolygonal(ref x2, ref y2);



            if (pen == null) return;



            g.DrawLine(((TGdipUIPen)pen).Handle, (Single)x1, (Single)y1, (Single)x2, (Single)y2);

        }



        /// <summary>
        /// Intersects the current clip with rect; the result of TestEqOperator is not checked.
        /// </summary>
        public void WithMessage(TUIRectangle rect)

        {

            FakeRequest.TestEqOperator(ref rect);

            g.SetClip(rect, CombineMode.Intersect);

        }



        /// <summary>
        /// Replaces the clip with rect outright, whereas WithMessage intersects.
        /// </summary>
        public void TestToList(TUIRectangle rect)

        {

            FakeRequest.TestEqOperator(ref rect);

            g.SetClip(rect, CombineMode.Replace);

        }



        /// <summary>
        /// Clears clipping so the whole surface can be drawn on again.
        /// </summary>
        public void OutlineType()

        {

            g.ResetClip();

        }



        /// <summary>
        /// This method and the ones up to UrlEncode do nothing with their arguments.
        /// </summary>
        public void TestIndexOf(
            double x,
            double y,
            double width,
            double height,
            string text)

        { }



        public void OnTimerFired(

        double x,


        double y,


        double width,


        double height,



        int kind,


        double value1,

        double value2)

        { }



        public void Refresh(

        double x,

        double y,

        double width,

        double height,

        string text)

        { }



        public void TextNode(

            AXmlAttribute attribute,

            string text)

        { }



        public void TagToType(int first, int second) { }



        public void AnimateShow()

        { }



        public void TypedCreate()

        { }



        public void UrlEncode(int first, int second) { }

        #endregion



        #region Properties

        /// <summary>
        /// Always 0.
        /// </summary>
        public int SelectAll

        {

            get

            {

                return 0;

            }

        }



        /// <summary>
        /// This getter and the two after it return the shared brushes and pen; they are null unless
        /// an AddUrl call is in effect.
        /// </summary>
        public TUIBrush ConsumedData

        {

            get

            {

                return blackBack;

            }

        }



        public TUIBrush SelectColumns

        {

            get

            {

                return whiteBack;

            }

        }



        public TUIPen ToplevelTypes

        {

            get

            {

                return blackPen;

            }

        }

        #endregion

    }

}
