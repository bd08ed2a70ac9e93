/*
 * Keeps the per-page records of a PDF being written and writes the page tree object, each page's
 * data and the annotations attached to pages. SqlDbTypeEx owns the page list and one shared
 * ColorBgra resource object. Pages are added through GetDataForSpan, and later drawing and
 * annotation calls go to the last page added. GetCaller writes the tree, the shared resources,
 * every page, and then each page's annotations. Program is the base for annotation objects, and
 * MyThing writes comment annotations. FakeEndpoint and EnumClass are small value holders for
 * attachment data and for font fallback settings.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// One page: its id from the constructor, a PaintBrushTool with index and paper size, a
    /// DockItem that collects the page's annotations, and a CommandLine that is registered with the
    /// shared resources.
    /// </summary>
    internal class AudienceScope
    {
        internal PaintBrushTool NextMsgId;
        internal DockItem LoopLabelVar;
        internal CommandLine PipelineCount;
        private int LineNo;
        /// <summary>
        /// -1 means not yet assigned. CreateDelegate sets it at most once, from
        /// SqlDbTypeEx.ScrollOwner.
        /// </summary>
        internal int ElseExpr = -1;
		/// <summary>
		/// Stays -1 until CreateTextRun stores a value for the last page.
		/// </summary>
		internal int NoSuchClient = -1;
		
        internal AudienceScope(int noIndex, PaintBrushTool tool, DockItem dockI)
        { 
            LineNo = noIndex;
            NextMsgId = tool;
            LoopLabelVar = dockI;
            PipelineCount = new CommandLine();
        }

        /// <summary>
        /// Returns the noIndex passed at construction. It is the number OnToggle lists for the page
        /// and the value IsSendBlocked returns.
        /// </summary>
        internal int LinkedId { 
            get
            {
                return LineNo;
            }
        }
    }

    /// <summary>
    /// Pairs an index with the paper dimensions of a page.
    /// </summary>
    internal class PaintBrushTool
    {
        internal int MaxPoolSize;
        internal FlexCel.Core.TPaperDimensions OnStarted;

        internal PaintBrushTool (int index, FlexCel.Core.TPaperDimensions paperDimensions)
        { 
            MaxPoolSize = index;
            OnStarted = paperDimensions;
        }
    }

    /// <summary>
    /// Collection of pages plus one resource object shared by every page. LiteralString is the id
    /// under which GetCaller writes the page tree.
    /// </summary>
    internal class SqlDbTypeEx : SetValueReport
    {
        /// <summary>
        /// Zero-based, in the order GetDataForSpan was called. Page number n lives at index n - 1.
        /// </summary>
        private List<AudienceScope> PageList;
        internal int LiteralString;
        /// <summary>
        /// Shared by all pages. It receives each page's CommandLine and the font, image, brush and
        /// transparency requests, and GetCaller writes it once for the whole tree.
        /// </summary>
        private ColorBgra PageResources;
        /// <summary>
        /// Next value handed out by CreateDelegate. Each page that gets one increments it.
        /// </summary>
        internal int ScrollOwner;

        internal SqlDbTypeEx(int first, string freezepane, bool freezeforce, CalendarEvent freezevisible)
        {
            PageList = new List<AudienceScope>();
            PageResources = new ColorBgra(freezepane, freezeforce, freezevisible);
            LiteralString = first;
        }

        /// <summary>
        /// Appends a new page with id noOfColumns and a fresh DockItem, then registers the page's
        /// CommandLine with the shared resources. Later annotation calls target this page until
        /// another one is added.
        /// </summary>
        internal void GetDataForSpan(int noOfColumns, int newIndex, FlexCel.Core.TPaperDimensions span)
        {
            AudienceScope page = new AudienceScope(noOfColumns, new PaintBrushTool (newIndex, span), new DockItem());
            PageList.Add(page);
            PageResources.ShouldEqual(page.PipelineCount);
        }

		/// <summary>
		/// True when a one-based page number is outside the list. With 3 pages, 0 and 4 return true
		/// and 1 to 3 return false.
		/// </summary>
		internal bool AttackOnKey(int pageNo)
		{
			if (pageNo < 1 || pageNo > PageList.Count)
				return true;

			return false;
		}

        /// <summary>
        /// Takes a one-based page number. Out-of-range numbers raise ErrInvalidPageNumber with the
        /// number and the page count. Otherwise it returns that page's LinkedId.
        /// </summary>
        internal int IsSendBlocked(int nPagina)
        {
            if (AttackOnKey(nPagina))
            {
            	PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, nPagina, PageList.Count);
            }

            return PageList[nPagina - 1].LinkedId;
        }

        /// <summary>
        /// Zero-based and unchecked. An index outside the list throws the List's
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal AudienceScope this[int index]
        {
            get
            { 
                return PageList[index];
            }
        }

        /// <summary>
        /// Writes the page tree object under LiteralString: Type Pages, the Kids list, the page
        /// Count and the Resources dictionary, then closes it. It then writes every page, followed
        /// by that page's annotations, and ends with PageResources.GetAvatar.
        /// </summary>
        internal void GetCaller(ValueMapping writer, MetroImage document, GreenFoo pdfR)
        {
            QueryCommand.GetString(document, writer, LiteralString);
            SetValueReport.Display(writer);
            SetValueReport.KeepTemp(writer, TPdfToken.TypeName, TPdfToken.PagesName);
            OnToggle(writer, document);
            SetValueReport.GetSpanStack(writer, TPdfToken.CountName, PageList.Count);
			// Only the Resources key name is written here. KeyFrameBlock writes its value from the
			// shared resources.
			DataElement.IsRunningOnMac(writer, AfterPipeline.DeleteObject(TPdfToken.ResourcesName));

            PageResources.KeyFrameBlock(writer, document, true);
				
            SetValueReport.FromEvent(writer);
            QueryCommand.GetUsername(writer);

            int nCountPages = PageList.Count;
            // Each page gets its zero-based index and the total count. SwitchPart is passed by
            // ref, so a value one page changes is seen by the next page.
            for (int nPage = 0; nPage < nCountPages; nPage++)
            {
                AudienceScope page = PageList[nPage];
                GacInterop.GetTimeout(writer, LiteralString, page, pdfR, document, nPage, nCountPages, ref PageResources.SwitchPart);
                // The annotations collected in this page's DockItem are written right after the
                // page itself.
                page.LoopLabelVar.MediaMixin2(writer, document, this);
            }

            PageResources.GetAvatar(writer, document);
        }

        /// <summary>
        /// Writes the Kids key and an opening bracket, one LinkedId per page in list order, then a
        /// closing bracket. Pages with ids 5, 9 and 12 give a Kids array of those three ids.
        /// </summary>
        private void OnToggle(ValueMapping writer, MetroImage document)
        {
			DataElement.IsRunningOnMac(writer, AfterPipeline.DeleteObject(TPdfToken.KidsName) + " " + AfterPipeline.DeleteObject(TPdfToken.OpenArray));

            int nCountPaginas = PageList.Count;
            for (int pagina = 0; pagina < nCountPaginas; pagina++)
            {
                QueryCommand.Logical3(writer, PageList[pagina].LinkedId);
            }

			DataElement.IsRunningOnMac(writer, AfterPipeline.DeleteObject(TPdfToken.CloseArray));
        }

        /// <summary>
        /// Forwards to PageResources. key is passed by ref, so the shared resources can set it for
        /// the caller.
        /// </summary>
        internal CodeWScope PlusTest(ValueMapping py, TFontMapping ff, FlexCel.Core.TUIFont gf, bool embed, TFontEmbed embedMap, TFontSubset subMap, bool subset, TPdfType pdfType, EnumClass gsSub, ref string key)
        {
            return PageResources.TestInnerEnums(py, ff, gf, embed, embedMap, subMap, subset, pdfType, gsSub, ref key);
        }

        internal CodeWScope IncludeType(TFontMapping ff, FlexCel.Core.TUIFont gf, bool embed, TFontEmbed embedMap, TFontSubset subMap, bool subset, TPdfType pdfType, EnumClass gsSub)
        {
            return PageResources.SaveModule(ff, gf, embed, embedMap, subMap, subset, pdfType, gsSub);
        }

        /// <summary>
        /// Image, mask stream and target rectangle go to the shared resources unchanged.
        /// </summary>
        internal void MatchSingle(ValueMapping py, FlexCel.Core.TUIImage img, System.IO.Stream strmSMask, long strmSMaskLength, bool colorPresent, FlexCel.Core.TUIRectangle draw)
        {
            PageResources.AsOperator(py, img, strmSMask, strmSMaskLength, colorPresent, draw);
        }

        /// <summary>
        /// Only the hatch style and foreground color of the brush are forwarded.
        /// </summary>
        internal void StopEditing(ValueMapping py, FlexCel.Core.TUIHatchBrush brush)
        {
            PageResources.EscapesSpaces(py, brush.HatchStyle, brush.ForegroundColor);
        }

        internal void HandleSubCount(ValueMapping py, FlexCel.Core.TUITextureBrush brush, double[] devicePoints)
        {
            PageResources.Filtered(py, brush.Image, devicePoints);
        }
		
        /// <summary>
        /// Writes any alpha handling for the gradient stops first, via Input6, and then the color
        /// gradient itself, which starts at rect.Location.
        /// </summary>
        internal void IsNotSet(ValueMapping py, FlexCel.Core.TUILinearGradientBrush brush, FlexCel.Core.TUIRectangle rect, FlexCel.Core.TUIRectangle rectDv, string keyColor)
        {
            FlexCel.Core.TUIColorBlend interpolationColors = brush.InterpolationColors;
            Input6(py, rect, rectDv, keyColor, interpolationColors);
            PageResources.SameMag(py, MvxCoordinates.WindCnt2, interpolationColors, rect, rect.Location, rectDv, keyColor);
        }

        /// <summary>
        /// Adds transparency for a gradient when its stops are not all fully opaque. It does
        /// nothing when there are no stops or py.LocalFileName is false.
        /// </summary>
        private void Input6(ValueMapping py, FlexCel.Core.TUIRectangle rect, FlexCel.Core.TUIRectangle rectDv, string keyColor, FlexCel.Core.TUIColorBlend colorBlend)
        {
            int count = colorBlend.Count;
            if (count > 0 && py.LocalFileName)
            {
                int alpha = colorBlend[0].Color.A;
                // A constant alpha only needs handling when it is below full opacity (not 255).
                bool isConstant = alpha != 255;

                for (int i = 1; i < count; i++)
                {
                    if (colorBlend[i].Color.A != alpha)
                    {
                        alpha = -1; //either alpha, or 255 opaqued.
                        isConstant = true;
                        break;
                    }
                }

                if (isConstant)
                {
                    int opacity;
                    StubNode softMask;
                    // Alphas differ, so opacity stays 255 and a soft mask is built from a second
                    // gradient. Stops with alphas 255 and 100 become gray stops 255 and 100 at the
                    // same positions.
                    if (alpha == -1)
                    {
                        opacity = 255;
                        FlexCel.Core.TUIColorBlend alphaBlend = new FlexCel.Core.TUIColorBlend(colorBlend.Count);
                        for (int nPos = 0; nPos < colorBlend.Count; nPos++)
                        {
                            alphaBlend[nPos] = new FlexCel.Core.TUIGradientStop(colorBlend[nPos].Position, FlexCel.Core.TUIColor.FromArgb(colorBlend[nPos].Color.A, colorBlend[nPos].Color.A, colorBlend[nPos].Color.A));
                        }

                        softMask = PageResources.GivenAssetPath(MvxCoordinates.WindCnt2, alphaBlend, rect, rect.Location, rectDv, keyColor, false).OnMoveCaret();
                    }
                    else
                    {
                        // Constant alpha, such as every stop at 128. That alpha becomes the
                        // opacity and no soft mask is used.
                        opacity = alpha;
                        softMask = new StubNode(null, null);
                    }

                    // Both cases end here with the alpha brush command and a key built from rect.
                    CheckBadFlags(py, opacity, TPdfToken.CommandSetAlphaBrush, softMask, MemberRefTable.GetCecilObject(rect, true));
                }
            }
        }

        /// <summary>
        /// Same flow as IsNotSet, but it passes LoggerType instead of WindCnt2 and starts the
        /// gradient at the given focus point instead of rect.Location.
        /// </summary>
        internal void LoadArgs(ValueMapping py, FlexCel.Core.TUIPathGradientBrush brush, FlexCel.Core.TUIRectangle rect, FlexCel.Core.TUIRectangle rectDv, FlexCel.Core.TPointF focus, string keyColor)
        {
            FlexCel.Core.TUIColorBlend interpolationColors = brush.InterpolationColors;
            Input6(py, rect, rectDv, keyColor, interpolationColors);
            PageResources.SameMag(py, MvxCoordinates.LoggerType, interpolationColors, rect, focus, rectDv, keyColor);
        }

        /// <summary>
        /// Forwards opacity, soft-mask command, soft mask and key to the shared resources.
        /// </summary>
        internal void CheckBadFlags(ValueMapping py, int colorOpacity, TPdfToken sMask, StubNode border, string key)
        {
            PageResources.WhatNext(py, colorOpacity, sMask, border, key);
        }

        /// <summary>
        /// This method and the next two attach an annotation to the most recently added page. They
        /// are ignored when no page exists yet.
        /// </summary>
        internal void ReadLeb128(double left, double top, double right, double bottom, string text)
        {
            if (PageList.Count <= 0) return;
            PageList[PageList.Count - 1].LoopLabelVar.Supervise(new UnassignSeat(left, top, right, bottom, text));
        }

        internal void IsTimeIncluded(double left, double top, double width, double height, int curveType, double cpX, double cpY)
        {
            if (PageList.Count <= 0) return;
            PageList[PageList.Count - 1].LoopLabelVar.Supervise(new CastType(left, top, width, height, curveType, cpX, cpY));
        }

        internal void LoadSession(double left, double top, double width, double height, string text, TPdfCommentProperties comment)
        {
            if (PageList.Count <= 0) return;
            PageList[PageList.Count - 1].LoopLabelVar.Supervise(new MyThing(left, top, width, height, text, comment));
        }

        /// <summary>
        /// The index comes from GreenFoo.CreateField and is used as a zero-based list index without
        /// a check.
        /// </summary>
        internal AudienceScope NoData(TPdfSignature sigProp)
        {
            int pageIndex = GreenFoo.CreateField(sigProp, PageList.Count);
            return PageList[pageIndex];
        }

        /// <summary>
        /// Needs at least one page, or the indexing throws. A page that already has a value keeps
        /// it. With ScrollOwner at 2, an unassigned last page gets 2 and the counter moves to 3.
        /// </summary>
        internal void CreateDelegate()
        {
            if (PageList[PageList.Count - 1].ElseExpr >= 0) return;
            PageList[PageList.Count - 1].ElseExpr = ScrollOwner;
            ScrollOwner++;
        }

        /// <summary>
        /// The number of pages added so far.
        /// </summary>
        public int DelaySign
        {
            get
            { 
                return PageList.Count;
            }
        }

        /// <summary>
        /// Needs at least one page. It overwrites NoSuchClient on the last page every time it is
        /// called.
        /// </summary>
        internal void CreateTextRun(int textRun)
        {
            PageList[PageList.Count - 1].NoSuchClient = textRun;
        }

    }

    internal class HttpCookie
    {
        public string Biography;
        internal LevelsData OldAdapter;
        internal System.Text.StringBuilder Floatpkg;
    }

    /// <summary>
    /// Base of annotations placed on a page. It stores the rectangle and two object ids:
    /// MaxRevision for the annotation and SaveId for its appearance object.
    /// </summary>
    internal abstract class Program : SetValueReport
    {
		internal int MaxRevision;
        internal int SaveId;
        internal double ShuttingDown;
        internal double TargetHost;
        internal double MouseDevice;
        internal double Subtype;

        /// <summary>
        /// Implementations call TryReadName first, add their own entries, then call GetFromCache.
        /// SaveId is set inside TryReadName and used by GetFromCache.
        /// </summary>
        internal abstract void BindParameter(ValueMapping cb, MetroImage document, SqlDbTypeEx cellEx);

        protected Program(double left, double top, double width, double height)
        { 
            ShuttingDown = left;
            TargetHost = top;
            MouseDevice = width;
            Subtype = height;
        }

        /// <summary>
        /// Stores the id from document.GetAccessors in MaxRevision and returns it.
        /// </summary>
        internal virtual int PageRight(MetroImage document)
        {
            return MaxRevision = document.GetAccessors();
        }

        /// <summary>
        /// Opens the annotation object MaxRevision and writes Type Annot, Rect, F, Border and an M
        /// entry built from the current time. It leaves the dictionary open so subclasses can add
        /// entries.
        /// </summary>
        protected void TryReadName(ValueMapping py, MetroImage document)
        {
            QueryCommand.GetString(document, py, MaxRevision);
            SetValueReport.Display(py);
            SetValueReport.KeepTemp(py, TPdfToken.TypeName, TPdfToken.AnnotName);
            SetValueReport.HasDefinition(py, TPdfToken.RectName, MemberRefTable.GetCecilObject(new FlexCel.Core.TUIRectangle(ShuttingDown, TargetHost, MouseDevice, Subtype), true));
            System.DateTime now = TableUtilities.IsProcedure();
            SetValueReport.HasDefinition(py, TPdfToken.MName, TableUtilities.UpdatePosition(now));
            SetValueReport.GetSpanStack(py, TPdfToken.FName, 4);
            SetValueReport.KeepTemp(py, TPdfToken.BorderName, TPdfToken.Border0);
            ClearWith(py, document);
        }

        /// <summary>
        /// Gets SaveId from document.GetAccessors and writes an AP entry whose N value refers to
        /// that id.
        /// </summary>
        private void ClearWith(ValueMapping py, MetroImage document)
        {
            SaveId = document.GetAccessors();
            DataElement.MergeStatus(py, AfterPipeline.DeleteObject(TPdfToken.APName));
            SetValueReport.Display(py);
            SetValueReport.HasDefinition(py, TPdfToken.NName, QueryCommand.Intercept(this.SaveId));
            SetValueReport.FromEvent(py);
        }

        /// <summary>
        /// Closes the annotation dictionary and object, then writes the appearance object it refers
        /// to.
        /// </summary>
        protected void GetFromCache(ValueMapping py, MetroImage document)
        {
            SetValueReport.FromEvent(py);
            QueryCommand.GetUsername(py);
            GetFilePathFor(py, document);
        }

        /// <summary>
        /// Writes object SaveId as a form XObject with Length 0 and BBox from 0,0 to width and
        /// height, so the appearance stream is empty.
        /// </summary>
        private void GetFilePathFor(ValueMapping py, MetroImage document)
        {
            QueryCommand.GetString(document, py, SaveId);
            SetValueReport.Display(py);
            SetValueReport.GetSpanStack(py, TPdfToken.LengthName, 0);
            SetValueReport.KeepTemp(py, TPdfToken.TypeName, TPdfToken.XObjectName);
            SetValueReport.KeepTemp(py, TPdfToken.SubtypeName, TPdfToken.FormName);
            SetValueReport.HasDefinition(py, TPdfToken.BBoxName, MemberRefTable.IsPathRooted(new FlexCel.Core.TUIRectangle(0, 0, MouseDevice, Subtype), true));
            SetValueReport.FromEvent(py);
            ViewModel4.ReplyUpdated(py);
            ViewModel4.GetILProcessor(py);
            QueryCommand.GetUsername(py);
        }
    }

    /// <summary>
    /// Comment annotation. It carries the text and the comment properties.
    /// </summary>
    internal class MyThing : Program
    {
        string CommentText;
        TPdfCommentProperties CommentProperties;

        internal MyThing(double left, double top, double width, double height, string text, TPdfCommentProperties comment)
            : base(left, top, width, height)
        {
            CommentText = text;
            CommentProperties = comment;
        }

        /// <summary>
        /// Same result as the base: the id is stored in MaxRevision and then returned.
        /// </summary>
        internal override int PageRight(MetroImage document)
        {
            base.PageRight(document);
            return MaxRevision;
        }

        internal override void BindParameter(ValueMapping py, MetroImage document, SqlDbTypeEx pdfF)
        {
            TryReadName(py, document);
            // Subtype and Name are written as PDF names built from the enum member names of
            // CommentType and Icon.
            SetValueReport.HasDefinition(py, TPdfToken.SubtypeName, "/" + CountDownLatch.ReadImage(typeof(TPdfCommentType), CommentProperties.CommentType));
            SetValueReport.Relocate(py, TPdfToken.ContentsName, CommentText);
            SetValueReport.HasDefinition(py, TPdfToken.NameName, "/" + CountDownLatch.ReadImage(typeof(TPdfCommentIcon), CommentProperties.Icon));
            // CA, the opacity, is written only when py.LocalFileName is true.
            if (py.LocalFileName)
            {
                SetValueReport.HasDefinition(py, TPdfToken.CAName, MemberRefTable.AutoFormatter(CommentProperties.Opacity));
            }

            GetFromCache(py, document);
        }
    }

    /// <summary>
    /// Read-only data for one attachment: file name, description, date, kind, and a delegate that
    /// provides the content.
    /// </summary>
    internal struct FakeEndpoint
    {
        public readonly TPdfAttachmentDataProviderDelegate TripleDot;
        public readonly string GlobalIgnore;
        public readonly System.DateTime UpdateManager;
        public readonly string Fragments;
        public readonly TPdfAttachmentKind SameBundle;

        public FakeEndpoint(string fileName, string description, System.DateTime fileDate, TPdfAttachmentKind kind, TPdfAttachmentDataProviderDelegate data)
        {
            TripleDot = data;
            GlobalIgnore = fileName;
            Fragments = description;
            UpdateManager = fileDate;
            SameBundle = kind;
        }
    }

    /// <summary>
    /// Font fallback settings: an action taken for an unlicensed font, and a font name.
    /// </summary>
    internal struct EnumClass
    {
        public TUnlicensedFontAction DefSym;
        public string ClassMap;

        /// <summary>
        /// Returns ClassMap, or "Arial" when it is null or empty.
        /// </summary>
        internal string NewDictionary()
        {
            if (!string.IsNullOrEmpty(ClassMap))
                return ClassMap;
            return "Arial";
        }

        /// <summary>
        /// Default settings: the Error action and no font name, so NewDictionary gives "Arial".
        /// </summary>
        internal static EnumClass OnOrderUpdated()
        {
            var result = new EnumClass
            {
				DefSym = TUnlicensedFontAction.Error,
                ClassMap = null
            };
			return result;
        }
    }
}
