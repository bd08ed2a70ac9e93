/*
 * Carries out AlbumCase drawing calls by forwarding them to a PdfWriter, adding null pen and brush
 * checks, clip tracking and tagged-content marks. The black and white brushes and the black pen
 * exist only between CreateProvider and TryParseEnum. NewObject uses the saved and restored
 * graphics state so that each new clip replaces the previous one. Marked content is only emitted
 * when TagMode is UserOnly, and it is numbered with Mcid, which GetSizes resets.
 */
using System;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{ 
    /// <summary>
    /// Creates a wrapper over a Pdf Grapchis object to draw to the pdf file.
    /// </summary>
    internal class NormalState : AlbumCase
    {
        /// <summary>
        /// Every drawing call goes to this writer. The class receives it in the constructor and
        /// does not dispose it.
        /// </summary>
        private PdfWriter Canvas;

        /// <summary>
        /// Holds the rectangle last set by NewObject. Any other clip sets it back to Empty, so the
        /// next NewObject cannot skip.
        /// </summary>
        private TUIRectangle LastClip = TUIRectangle.Empty;
        /// <summary>
        /// True once a clip is active on the current saved state, which tells NewObject to restore
        /// before clipping again.
        /// </summary>
        private bool ClipChanged = false;

        private TUIBrush BlackBrush;
        private TUIBrush WhiteBrush;
        private TUIPen BlackPen;
        /// <summary>
        /// Static, so one instance is shared by every NormalState for all comments.
        /// </summary>
        private static readonly TPdfCommentProperties CommentProperties = new TPdfCommentProperties(TPdfCommentType.Square, TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);
        private LockStatement ListTags = new LockStatement();
        /// <summary>
        /// Id for the next numbered marked-content tag. It rises by one for each numbered tag and
        /// returns to 0 in GetSizes.
        /// </summary>
        private int Mcid = 0;
        private readonly TTagMode TagMode;
        private MessageHandler TagHandler;

		#region Ctor
        internal NormalState(PdfWriter pdfCanvas, TTagMode tagMode, MessageHandler tagHandler)
		{
			Canvas = pdfCanvas;
			TagMode = tagMode;
			TagHandler = tagHandler;
		}
		#endregion Ctor

        #region Virtual Members

        /// <summary>
        /// Must be called before Street, TotalBytes or Boolean2 are read, and must be paired with
        /// TryParseEnum.
        /// </summary>
        public void CreateProvider() 
        {
            BlackBrush = TUISolidBrush.Create(Colors.Black);
            WhiteBrush = TUISolidBrush.Create(Colors.White);
            BlackPen = TUIPen.Create(Colors.Black);
        }

        public void TryParseEnum() 
        { 
            // Each object is set to null after disposal, so calling this twice, or before
            // CreateProvider, does nothing.
            if (BlackBrush != null) BlackBrush.Dispose();
            BlackBrush = null;

            if (WhiteBrush != null) WhiteBrush.Dispose();
            WhiteBrush = null;

            if (BlackPen != null) BlackPen.Dispose();
            BlackPen = null;
        }

        public static 
            TUIRectangle
            MatchString(TPaperDimensions RawDocuments) { return new TUIRectangle(0, 0, RawDocuments.Width* 1, RawDocuments.Height* 1); }

        public 
            TUIRectangle
            RequiredInput { get { return MatchString(Canvas.PageSize); } }

        public
            void
            TestNoLock(double x, double y, double scale) { Canvas.Rotate(x, y, scale); }

        public
            void
            FontFaceMixin(double x, double y) { Canvas.ScaleBy(x, y); }

        public
            TPointF
            KeyIsValid(TPointF p) { return Canvas.Transform(p); }

        public 
            void
            AddJoin() { Canvas.SaveState(); }

        public 
            void
            UrlRequired() { Canvas.RestoreState(); }

        public 
            double[] 
            CreateHash() { return Canvas.GetMatrix(); }

        public
            void
            Generic(string s, TUIFont font, TUIBrush brush, double x, double y, TFlxReadingOrder readingOrder) 
        {
            Canvas.DrawString(s, font, brush, x, y); 
        }

        public
            void
            GetFilledData(string s, TUIFont font, TUIPen pen, TUIBrush brush, double x, double y, TFlxReadingOrder readingOrder) { Canvas.DrawString(s, font, pen, brush, x, y); }

        /// <summary>
        /// layoutRectangle is ignored, so the string is measured without any width limit.
        /// </summary>
        public 
            TUISize  
            GetStructField(string s, TUIFont font, TPointF layoutRectangle) { return Canvas.MeasureString(s, font); }

        public
            TUISize
            HasElementType(string s, TUIFont font) 
            {
                // Null or empty text still takes up a line: "Mg" is measured to get a real height
                // and the width is set to 0.
                if (s == null || s.Length == 0) 
                {
                    TUISize ret = DelayBind("Mg", font);
                    ret.Width = 0;
                    return ret; 
                } 
                return DelayBind(s, font);  
            }

        public
            TUISize
            DelayBind(string s, TUIFont font) { return Canvas.MeasureString(s, font); }

        public 
            double
            DeliverEvent(TUIFont font) { return Canvas.FontDescent(font); }

        public
            double 
            IsBaseMethod(TUIFont font) { return Canvas.FontLinespacing(font); }

        /// <summary>
        /// A null pen draws nothing.
        /// </summary>
        public
            void
            InheritsFrom(TUIPen pen, TPointF[] points) { if (pen == null) return; Canvas.DrawLines(pen, points); }

        public
            void
            GetFakeUrl(TUIBrush brush, TUIRectangle rect) 
        {
            if (brush == null) return;

            Canvas.FillRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height); 
        }

        public
            void
            TestLightness(TUIBrush brush, TUIRectangle rect, TClippingStyle enabled)
        {
            // A null brush skips both filling and clipping.
            if (brush == null) return;

            if (enabled == TClippingStyle.None) Canvas.FillRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height);
            else
            {
                if (brush != null)
                {

                    // With Exclude the area is cut out rather than kept. Setting LastClip to Empty
                    // makes the next NewObject restore the state instead of skipping.
                    Canvas.ClipRectangle(rect.X, rect.Y, rect.Width, rect.Height, (enabled == TClippingStyle.Exclude));
                    SetClipState(true, TUIRectangle.Empty);
                }
            }
        }

        public 
            void
            MakePinnedType(TUIBrush brush, double x, double y, double width, double height)
        { 
            if (brush == null) return;
            Canvas.FillRectangle(brush, x, y, width, height); 
        }

        public 
            void
            GetRope(TUIPen pen, double x, double y, double width, double height) 
        { 
            if (pen == null) return;
            Canvas.DrawRectangle(pen, x, y, width, height); 
        }

        public
            void
            GetResource(TUIPen pen, TUIBrush fillBrush, double x, double y, double width, double height)
        { Canvas.DrawAndFillRectangle(pen, fillBrush, x, y, width, height); }

        public 
            void
            AddBoxing(TUIPen pen, TUIBrush brush, TPointF[] points) { TestAccess(pen, brush, points, TClippingStyle.None); }  

        public 
            void
            TestAccess(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle enabled)
        {
            // Without clipping, the path is handed to the writer whatever the brush is. A clip is
            // only set when the brush is not null.
            if (enabled == TClippingStyle.None) Canvas.DrawAndFillBeziers(pen, brush, points);
            else
            {
                if (brush != null)
                {
                    Canvas.ClipBeziers(points, (enabled == TClippingStyle.Exclude));
                    SetClipState(true, TUIRectangle.Empty);
                }
            }
        }

        public
            void
            ReadAcceptType(TUIPen pen, TUIBrush brush, TPointF[] points) { FindFunction(pen, brush, points, TClippingStyle.None); }

        public
            void
            FindFunction(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle enabled)
        {
            // Same rules as TestAccess, but for a polygon.
            if (enabled == TClippingStyle.None) Canvas.DrawAndFillPolygon(pen, brush, points);
            else
            {
                if (brush != null)
                {
                    Canvas.ClipPolygon(points, (enabled == TClippingStyle.Exclude));
                    SetClipState(true, TUIRectangle.Empty);
                }
            }
        }

        public
            void
            CreateSpecs(TUIImage image, TUIRectangle r, TUIRectangle imageRect, long originalFileLength, int brightness, int contrast, int crop, TUIColor imagemsk, Stream imageStream)
        {
            // Convert.ToInt32 rounds, so a source width of 0.4 becomes 0 and nothing is drawn.
            if (Convert.ToInt32(imageRect.Width) <= 0 || Convert.ToInt32(imageRect.Height) <= 0) return;

            // Any brightness, crop or mask, a contrast other than 65536, or a non-JPEG image with
            // a known original length means the pixels must be rebuilt.
            bool needsChanges = brightness !=0 || contrast !=65536  || crop !=0 || imagemsk != TUIColor.Empty;
            needsChanges = needsChanges || ( image.RawFormat != TXlsImgType.Jpeg && originalFileLength != -1);
            // If nothing changes and the whole image is used, the original stream and length go
            // straight to the writer, together with a JPEG flag.
            if (!needsChanges &&
                imageRect.Top == 0 &&
                imageRect.Left == 0 &&
                imageRect.Width == image.Width &&
                imageRect.Height == image.Height)
            {
                Canvas.DrawImage(image, r, imageStream, originalFileLength, image.RawFormat == TXlsImgType.Jpeg);
            }
            else
            {
                // Otherwise an adjusted or cropped copy is drawn with no stream and a length of
                // -1. The using block disposes the copy after drawing.
                using (TUIImage clippedImage = image.MatchLdloca(imageRect, originalFileLength, brightness, contrast, crop, imagemsk, needsChanges))
                {
                    bool asjpeg = image.RawFormat == TXlsImgType.Jpeg;
                    Canvas.DrawImage(clippedImage, r, null, -1, asjpeg);
                }
            }
        }

        public 
            void
            CreateTableOk(TUIPen pen, double x0, double y0, double x1, double y1) { if (pen == null) return; Canvas.DrawLine(pen, x0, y0, x1, y1); }
        #endregion

        #region Helper
        private void SetClipState(bool changed, TUIRectangle clipBounds)
		{
            ClipChanged = changed;
            LastClip = clipBounds;
		}
        #endregion

        #region IGraphicSE Members

        public void EndReply(TUIRectangle newClip)
        {
            // Narrows the current clip without saving state. LastClip becomes Empty so the next
            // NewObject does not skip.
            Canvas.IntersectClipRegion(newClip);
            SetClipState(true, TUIRectangle.Empty);
        }

        public void NewObject(TUIRectangle newClip)
        {
            // Returns early only for the same non-empty rectangle. An Empty clip is always applied
            // again.
            if (LastClip != TUIRectangle.Empty && LastClip == newClip) return;

            // Restoring and then saving again removes the previous clip and pushes a fresh state.
            // This relies on a SaveState having been made before the first clip, for example by
            // TestCase.
            if (ClipChanged)
            {
                Canvas.RestoreState();
                Canvas.SaveState();
            }

            Canvas.IntersectClipRegion(newClip);
            SetClipState(true, newClip);
        }

        public void TestCase()
        {
            Canvas.SaveState();
        }

        public void ParseMetadata()
        {
            Canvas.RestoreState();
        }

        public void TestElemMatch(double x, double y, double w, double h, string url, string descr)
        {
            // Only a FormatException is caught: the link is left out and the error goes to
            // FlexCelTrace when DeletedSize is set. Any other exception propagates.
            try
            {
                Canvas.Hyperlink(x, y, w, h, url);
            }
            catch (FormatException ex)
            {
                if (FlexCelTrace.DeletedSize) FlexCelTrace.TestSkipWhile(new TMalformedUrlError(ex.Message, url));
            }
        }

        public void GetSessions(double x, double y, double w, double h, string content)
        {
            Canvas.Comment(x, y, w, h, content, CommentProperties);
        }

        public void MediaMixin2(int mcid, int structParent)
        {
            if (TagMode != TTagMode.UserOnly) return;

            // Opens a "P" tag with the current Mcid and tells the handler how mcid and
            // structParent map to it, then moves Mcid forward.
            Canvas.TagContentBegin("P", Mcid, null);
            if (TagHandler != null) TagHandler.RemoveListener(mcid, structParent, Mcid); 
            Mcid++;
        }

        public void Multiplication(LoadedAssembly tagId, string role)
        {
            if (TagMode != TTagMode.UserOnly) return;

            // TheRawUrl and SomeProp open a numbered tag named by SlotSym32 and report the role.
            // Converted and Filter4 open header and footer artifacts with id -1 and do not use an
            // Mcid. Tvals opens a numbered "P" without calling the handler. Any other value opens
            // nothing.
            switch (tagId)
            {
                case LoadedAssembly.TheRawUrl:
                    Canvas.TagContentBegin(SlotSym32.InitCompleted(tagId), Mcid, null);
                    if (TagHandler != null) TagHandler.ReadCss(Mcid, role, tagId);
                    Mcid++;
                    break;

                case LoadedAssembly.Converted:
                    Canvas.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
                    break;

                case LoadedAssembly.Filter4:
                    Canvas.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
                    break;

                case LoadedAssembly.Tvals:
                    Canvas.TagContentBegin("P", Mcid, null);
                    Mcid++;
                    break;

                case LoadedAssembly.SomeProp:
                    Canvas.TagContentBegin(SlotSym32.InitCompleted(tagId), Mcid, null);
                    if (TagHandler != null) TagHandler.ReadCss(Mcid, role, tagId);
                    Mcid++;
                    break;
            }
        }

        public void GenArgArray()
        {
            if (TagMode != TTagMode.UserOnly) return;

            // Closes the tag opened most recently, so it has to balance the begin calls made in
            // UserOnly mode.
            Canvas.TagContentEnd();
        }

        public void GetSizes()
        {
            Mcid = 0;
        }

        public void AwaitWithStack(int listPosition, int firstMCID)
        {
            if (TagMode != TTagMode.UserOnly) return;

            // Position 0 also stores the first id. Each position records how many ids were used
            // since then, e.g. firstMCID 4 and Mcid 7 gives 3.
            if (listPosition == 0) ListTags.BackButton = firstMCID;
            ListTags[listPosition] = Mcid - firstMCID;
        }

        public int InMainThread
        {
            get { return Mcid; }
        }

        public TUIBrush Street
        {
            // Returns null before CreateProvider and after TryParseEnum, and the same holds for
            // TotalBytes and Boolean2.
            get { return BlackBrush; }
        }
        public TUIBrush TotalBytes
        {
            get { return WhiteBrush; }
        }
        public TUIPen Boolean2
        {
            get { return BlackPen; }
        }

        #endregion
    }
}
