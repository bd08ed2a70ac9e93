/*
 * Implements canvas drawing for PDF output by forwarding text, measurement, line, shape, image,
 * hyperlink and comment calls to one PdfWriter. Clipping is tracked in HasClip and LastClipRect. A
 * clip is removed by restoring the PDF graphics state and saving it again, so callers must have
 * saved a state before clipping. Tagged content uses a running _localIndex that numbers content
 * items until CleanName resets it; every begin call must be matched by EndpointForNew. AboutPage
 * only keeps its constructor arguments in protected fields.
 */
using System;
using FlexCel.Core;
using FlexCel.Pdf;
using System.IO;



namespace FlexCel.Render
{
    internal class RedVal: FlexCel.Core.OAuthPrincipal
    {
        private readonly PdfWriter Pdf;
        private readonly TTagMode TagMode;

        /// <summary>
        /// tagTree may be null; the tagging methods check it before recording anything.
        /// </summary>
        internal RedVal(PdfWriter pdfWriter, TTagMode tagMode, IsNotPartial tagTree)
            : base()
        {
            Pdf = pdfWriter;

            TagMode = tagMode;
            TagTree = tagTree;
        }

        /// <summary>
        /// LastClipRect is non-empty only after ToPercent, which lets ToPercent skip re-clipping to
        /// the same rectangle.
        /// </summary>
        bool HasClip;
        TUIRectangle LastClipRect = TUIRectangle.Empty;
        Router3 ParentTags = new Router3();

        TUIBrush BlackBrush;
        /// <summary>
        /// TargetForm, ScanAndOrder and IsComImport return null until this method has been called.
        /// </summary>
        public void ArrayOrder()
        {
            BlackBrush = TUISolidBrush.Create(Colors.Black);
            WhiteBrush = TUISolidBrush.Create(Colors.White);
            BlackPen = TUIPen.Create(Colors.Black);
        }

        /// <summary>
        /// The null checks let this run more than once without error, and the properties return
        /// null afterwards.
        /// </summary>
        public void RemoveApiKey()
        {
            if (BlackBrush != null) BlackBrush.Dispose();
            BlackBrush = null;
            if (WhiteBrush != null) WhiteBrush.Dispose();
            WhiteBrush = null;
            if (BlackPen != null) BlackPen.Dispose();
            BlackPen = null;
        }

        /// <summary>
        /// The scale is fixed at 1, so the result is the paper size placed at the origin: 600x800
        /// gives (0,0,600,800).
        /// </summary>
        public static TUIRectangle ColorizeLine(TPaperDimensions paperSize)
        {
            double scaleX = 1; double scaleY = scaleX;
            return new TUIRectangle(0,0, paperSize.Width*scaleX, paperSize.Height*scaleY);
        }

        public TUIRectangle AnyElement
        {
            // Recomputed on every read from the writer's current page size.
            get { return ColorizeLine(Pdf.PageSize); }
        }

        public void AfterTestRun(double angleInRadial, double cx, double cy)
        {
            Pdf.Rotate(angleInRadial, cx, cy);
        }

        public void InitNew(double sx, double sy)
        {
            Pdf.ScaleBy(sx, sy);
        }

        public TPointF FindView(TPointF p)
        {
            return Pdf.Transform(p);
        }

        public void IsEndToken()
        {
            Pdf.SaveState();
        }

        public void AddDependency()
        {
            Pdf.RestoreState();
        }

        public double[] RecordEvents()
        {
            return Pdf.GetMatrix();
        }

        public void GetRequestId(string s, TUIFont f, TUIBrush b, double x, double y, TFlxReadingOrder readingOrder)
        {
            Pdf.DrawString(s, f, b, x, y);
        }

        public void ResolveOrThrow(string s, TUIFont f, TUIPen p, TUIBrush b, double x, double y, TFlxReadingOrder readingOrder)
        {
            Pdf.DrawString(s, f, p, b, x, y);
        }

        public TUISize GetLanguage(string s, TUIFont f, TPointF location)
        {
            return Pdf.MeasureString(s, f);
        }

        /// <summary>
        /// Null or empty text is measured as "Mg" with the width set to 0, so an empty line still
        /// reports a real line height.
        /// </summary>
        public TUISize LoadSession(string s, TUIFont f)
        {
            if (s == null || s.Length == 0)
            {
                TUISize ret = ToLongString("Mg", f);
                ret.Width = 0;
                return ret;
            }

            return ToLongString(s, f);
        }

        public TUISize ToLongString(string s, TUIFont f)
        {
            return Pdf.MeasureString(s, f);
        }

        public double NewDate(TUIFont font)
        {
            return Pdf.FontDescent(font);
        }

        public double GetJMCStatus(TUIFont font)
        {
            return Pdf.FontLinespacing(font);
        }

        /// <summary>
        /// A null pen draws nothing. The same guard on the pen or brush appears in the other
        /// single-operation draw and fill methods.
        /// </summary>
        public void NestedParens(TUIPen p, TPointF[] points)
        {
            if (p == null) return;
            Pdf.DrawLines(p, points);
        }

        public void CreateModel(TUIBrush b, TUIRectangle rect)
        {
            if (b == null) return;
            Pdf.FillRectangle(b, rect.X, rect.Y, rect.Width, rect.Height);
        }

        private readonly IsNotPartial TagTree;
        private TUIBrush WhiteBrush;
        private TUIPen BlackPen;

        /// <summary>
        /// With no clipping style the rectangle is filled. Any other style turns the rectangle into
        /// a clip, and Exclude is passed as true.
        /// </summary>
        public void ToMont(TUIBrush b, TUIRectangle rect, TClippingStyle clippingStyle)
        {
            if (b == null) return;

            switch (clippingStyle)
            {
                case TClippingStyle.None:
                    Pdf.FillRectangle(b, rect.X, rect.Y, rect.Width, rect.Height);
                    break;

                default:
                    if (b != null)
                    {
                        Pdf.ClipRectangle(rect.X, rect.Y, rect.Width, rect.Height, clippingStyle == TClippingStyle.Exclude);
                        // Marks a clip as active but clears LastClipRect, so a later ToPercent
                        // cannot skip its restore-and-save step.
                        SetClip(true, TUIRectangle.Empty);
                    }
                    break;
            }
        }

        public void ResumeJob(TUIBrush b, double x, double y, double width, double height)
        {
            if (b == null) return;
            Pdf.FillRectangle(b, x, y, width, height);
        }

        public void TryReadNull(TUIPen p, double x, double y, double width, double height)
        {
            if (p == null) return;
            Pdf.DrawRectangle(p, x, y, width, height);
        }

        public void StripQuotes(TUIPen p, TUIBrush b, double x, double y, double width, double height)
        {
            Pdf.DrawAndFillRectangle(p, b, x, y, width, height);
        }


        /// <summary>
        /// Forwards with TClippingStyle.None, so the curves are drawn and filled rather than used
        /// as a clip.
        /// </summary>
        public void MakeArray(TUIPen p, TUIBrush b, TPointF[] bezierPoints)
        {
            BetterFunction(p, b, bezierPoints, TClippingStyle.None);
        }

        /// <summary>
        /// In the clip branch the pen is not used, and no clip is set when the brush is null.
        /// </summary>
        public void BetterFunction(TUIPen p, TUIBrush b, TPointF[] bezierPoints, TClippingStyle clippingStyle)
        {
            switch (clippingStyle)
            {
                case TClippingStyle.None:
                    Pdf.DrawAndFillBeziers(p, b, bezierPoints);
                    break;

                default:
                    if (b != null)
                    {
                        Pdf.ClipBeziers(bezierPoints, clippingStyle == TClippingStyle.Exclude);
                        SetClip(true, TUIRectangle.Empty);
                    }
                    break;
            }
        }

        public void ReallyFindType(TUIPen p, TUIBrush b, TPointF[] points)
        {
            TestUnsetTwice(p, b, points, TClippingStyle.None);
        }

        public void TestUnsetTwice(TUIPen p, TUIBrush b, TPointF[] points, TClippingStyle clippingStyle)
        {
            switch (clippingStyle)
            {
                case TClippingStyle.None:
                    Pdf.DrawAndFillPolygon(p, b, points);
                    break;

                default:
                    if (b != null)
                    {
                        Pdf.ClipPolygon(points, clippingStyle == TClippingStyle.Exclude);
                        SetClip(true, TUIRectangle.Empty);
                    }
                    break;
            }
        }

        public void Throws(TUIImage image, TUIRectangle r, TUIRectangle imageCropping, long transparentColor, int brightness, int contrast, int gamma, TUIColor colorBalance, Stream jpgStreamAlternative)
        {
            // Convert.ToInt32 rounds, so a crop width or height below 0.5 counts as zero and
            // nothing is drawn.
            if (Convert.ToInt32(imageCropping.Width) <= 0 || Convert.ToInt32(imageCropping.Height) <= 0) return;

            // mix becomes true when brightness, contrast or gamma differ from 0, 65536 and 0, or a
            // color balance is set. It is also true for a non-JPEG image with a transparent color
            // other than -1.
            bool mix = (brightness != 0 || contrast != 65536 || gamma != 0 || colorBalance != TUIColor.Empty);
            mix |= (image.RawFormat != TXlsImgType.Jpeg && transparentColor != -1);

            // An unmixed image shown whole is drawn directly, together with the alternative JPEG
            // stream and the transparent color.
            if (!mix && imageCropping.Top == 0 && imageCropping.Left == 0 && imageCropping.Width == image.Width && imageCropping.Height == image.Height)
            {
                Pdf.DrawImage(image, r, jpgStreamAlternative, transparentColor, image.RawFormat == TXlsImgType.Jpeg);
            }
            else
            {
                // Otherwise a cropped or adjusted copy is drawn with no alternative stream and -1
                // as the transparent color. The copy is disposed right after drawing.
                using (TUIImage im = image.TestMix(imageCropping, transparentColor, brightness, contrast, gamma, colorBalance, mix))
                {
                    bool useJpg = (image.RawFormat == TXlsImgType.Jpeg); //Keep original image if posible...
                    Pdf.DrawImage(im, r, null, -1, useJpg);
                }
            }
        }

        public void WindowClosing(TUIPen p, double x1, double y1, double x2, double y2)
        {
            if (p == null) return;
            Pdf.DrawLine(p, x1, y1, x2, y2);
        }

        private void SetClip(bool hasClip, TUIRectangle clipRect)
        {
            HasClip = hasClip;
            LastClipRect = clipRect;
        }

        /// <summary>
        /// Narrows the clip without saving state first and clears LastClipRect, so the next
        /// ToPercent or SortBundles resets it through restore-and-save.
        /// </summary>
        public void GetExtent(TUIRectangle rect)
        {
            Pdf.IntersectClipRegion(rect);
            SetClip(true, TUIRectangle.Empty);
        }

        /// <summary>
        /// Example: ToPercent(A) intersects A; a second ToPercent(A) returns at once; then
        /// ToPercent(B) restores, saves again and intersects B. PDF clips can only shrink within a
        /// graphics state, so restoring is the only way to widen them.
        /// </summary>
        public void ToPercent(TUIRectangle rectIn)
        {
            if (LastClipRect != TUIRectangle.Empty && LastClipRect == rectIn) return;

            if (HasClip)
            {
                Pdf.RestoreState();
                Pdf.SaveState();
            }

            Pdf.IntersectClipRegion(rectIn);

            SetClip(true, rectIn);
        }

        /// <summary>
        /// Restoring also drops any rotation or scaling applied since the last save, not just the
        /// clip.
        /// </summary>
        public void SortBundles() //Remove clip - Remove Intersect.
        {
            if (!HasClip) return;

            Pdf.RestoreState();
            Pdf.SaveState();

            SetClip(false, TUIRectangle.Empty);
        }

        public void CountedWrap() //Save State
        {
            Pdf.SaveState();
        }

        public void CreateRegex() //Restore State
        {
            Pdf.RestoreState();
        }

        /// <summary>
        /// Only FormatException is caught, and it is traced just when tracing is enabled; any other
        /// exception from the writer propagates.
        /// </summary>
        public void ClearBackStack(double destinationLeft, double destinationTop, double destinationWidth,
            double destinationHeight, string destinationUrl)
        {
            try
            {
                Pdf.Hyperlink(destinationLeft, destinationTop, destinationWidth, destinationHeight, destinationUrl);
            }
            catch (FormatException ex) //An invalid uri is traced and otherwise ignored.
            {
                if (FlexCelTrace.VarianceToken) FlexCelTrace.RebuildBundles(new TMalformedUrlError(ex.Message, destinationUrl));
            }
        }

        public void ReadEventAsync(double rectLeft, double rectTop, double rectWidth,
            double rectHeight, int contextType, double NEstimatedFrames, double MaximumUserInput)
        {
            Pdf.Hyperlink(rectLeft, rectTop, rectWidth,
            rectHeight, contextType, NEstimatedFrames, MaximumUserInput);
        }

        public void FailMismatch(double noRectLeft, double noRectTop, double noRectWidth,
            double noRectHeight, string nocomment)
        {
            Pdf.Comment(noRectLeft, noRectTop, noRectWidth,
                noRectHeight, nocomment, CommentProperties);
        }

        /// <summary>
        /// Begins a "P" content item numbered with the current _localIndex, records it in the tag
        /// tree when there is one, then advances the index.
        /// </summary>
        public void OnViewCreate(int parentContext, int index)
        {
            // Tagging is only done when TagMode is not 0; mode 0 makes the tag methods do
            // nothing.
            if (TagMode == 0) return;

            Pdf.TagContentBegin("P", _localIndex, null);
            if (TagTree != null) TagTree.ArrayConstant(parentContext, index, _localIndex);
            _localIndex++;
        }

        public void ToCookie(ScopeFixture tagType, string text)
        {
            if (TagMode == 0) return;

            switch (tagType)
            {
                // The Emit1StreamId and MinValue cases take their tag name from BuildRoute and
                // record the item in the tree. The ValueSize and TableNotFound cases open
                // artifacts with -1 and leave _localIndex unchanged. Filename opens an unrecorded
                // "P", and any other value opens nothing.
                case ScopeFixture.Emit1StreamId:
                    Pdf.TagContentBegin(LeafFriendCls.BuildRoute(tagType), _localIndex, null);
                    if (TagTree != null) TagTree.MoveCaret(_localIndex, text, tagType);
                    _localIndex++;
                    break;

                case ScopeFixture.ValueSize:
                    Pdf.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
                    break;

                case ScopeFixture.TableNotFound:
                    Pdf.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
                    break;

                case ScopeFixture.Filename:
                    Pdf.TagContentBegin("P", _localIndex, null);
                    _localIndex++;
                    break;

                case ScopeFixture.MinValue:
                    Pdf.TagContentBegin(LeafFriendCls.BuildRoute(tagType), _localIndex, null);
                    if (TagTree != null) TagTree.MoveCaret(_localIndex, text, tagType);
                    _localIndex++;
                    break;
            }

        }

        public void EndpointForNew()
        {
            if (TagMode == 0) return;
            Pdf.TagContentEnd();
        }

        public void CleanName()
        {
            _localIndex = 0;
        }

        /// <summary>
        /// Stores how many items were numbered after tagToCreate: _localIndex 12 and tagToCreate 5
        /// store 7. A parentControl of 0 also stores tagToCreate in Flickr.
        /// </summary>
        public void SetFontStyle(int parentControl, int tagToCreate)
        {
            if (TagMode == 0) return;

            if (parentControl == 0) ParentTags.Flickr = tagToCreate;
            ParentTags[parentControl] = (_localIndex - tagToCreate);
        }

        /// <summary>
        /// Returns the number the next tagged content item will receive.
        /// </summary>
        public int Version1
        {
            get { return _localIndex; }
        }

        private int _localIndex;
        public TUIBrush TargetForm
        {
            get { return BlackBrush; }
        }
        public TUIBrush ScanAndOrder
        {
            get { return WhiteBrush; }
        }
        public TUIPen IsComImport
        {
            get { return BlackPen; }
        }

        static readonly TPdfCommentProperties CommentProperties = new TPdfCommentProperties(TPdfCommentType.Square, TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);
    }
    /// <summary>
    /// Keeps its constructor arguments for subclasses. outerRect goes to ClickPoint, innerRect to
    /// NamedEnum and scale to NextLocalIndex.
    /// </summary>
    internal class AboutPage
    {
        protected ExcelFile NullCoalescing;
        protected OAuthPrincipal CursorIds;
        protected ExcelChart ABSTRACT;
        protected TUIRectangle NamedEnum;
        protected TUIRectangle ClickPoint;
        protected NodeSeq AutoHide;
        protected TChartOptions[] RequestRefuse;
        protected FindsEntity DoRTBootstrap;
        protected double NextLocalIndex;
        internal AboutPage(NodeSeq owner, ExcelFile workbook, OAuthPrincipal canvas, ExcelChart chart, TUIRectangle outerRect, TUIRectangle innerRect, FindsEntity drawer, double scale, TChartOptions[] options)
        {
            AutoHide = owner;
            CursorIds = canvas;
            ABSTRACT = chart;
            NamedEnum = innerRect;
            ClickPoint = outerRect;
            NullCoalescing = workbook;
            DoRTBootstrap = drawer;
            NextLocalIndex = scale;
            RequestRefuse = options;
        }  
    }
}
