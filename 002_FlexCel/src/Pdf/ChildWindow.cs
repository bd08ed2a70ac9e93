/*
 * Writes the page tree, document info, DocMDP entry and page annotations of a PDF. PartialInput
 * collects one SparkleConfig per page as StartBlock is called. Annotation, bookmark and structure
 * calls then attach to the most recent page. Resource calls for fonts, images and brushes are
 * forwarded to a shared ConventionBase. VerifyState later writes the Pages object, with its Kids
 * array, Count and resources, and then each page through MachineKey45.RemoveLink. The
 * CaptureNetwork subclasses write an annotation dictionary, an empty appearance form and, for
 * links, an action object. Their object numbers must be reserved through SetPrelight before
 * OnLeave runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Holds a page's content stream object number (IndentChar) and its paper size (InXmlTag),
    /// which RemoveLink uses for /Contents and /MediaBox.
    /// </summary>
    internal class ChildWindow
    {
        internal int IndentChar;
        internal TPaperDimensions InXmlTag;

        internal ChildWindow(int BackChar1, TPaperDimensions BackPaper)
        {
            this.IndentChar = BackChar1;
            this.InXmlTag = BackPaper;
        }
    }

    /// <summary>
    /// TreeNodes is the object number of the Pages object itself. Every page written by VerifyState
    /// uses it as /Parent.
    /// </summary>
    internal class PartialInput : ForceParse
    {
        private readonly List<SparkleConfig> Bookmarks;
        internal int TreeNodes;
        private readonly ConventionBase VertexBuffer;
        /// <summary>
        /// TheMedia is the counter for the next /StructParents value that GrabChunk gives out.
        /// </summary>
        internal int TheMedia;

        internal PartialInput(int FtpCtrl, SCM_ACCESS Servers, bool ToRead, TcpDispatcher Frame)
        {
            Bookmarks = new List<SparkleConfig>();
            VertexBuffer = new ConventionBase(Servers, ToRead, Frame);
            this.TreeNodes = FtpCtrl;
        }

        /// <summary>
        /// Each new page also registers a mark in the shared ConventionBase, so that resource usage
        /// can be tracked per page.
        /// </summary>
        internal void StartBlock(int Caption1, int BackChar1, TPaperDimensions BackPaper)
        {
            SparkleConfig newPage = new SparkleConfig(Caption1, new ChildWindow(BackChar1, BackPaper), new MetroImage());
            Bookmarks.Add(newPage);
            VertexBuffer.AddMark(newPage.IsTopLevel);
        }

        /// <summary>
        /// Page numbers here are 1-based. For example, with 3 pages, 0 and 4 count as invalid while
        /// 1 through 3 are valid.
        /// </summary>
        internal bool RedirectToCall(int CId)
        {
            return CId < 1 || CId > Bookmarks.Count;
        }

        /// <summary>
        /// The page number is 1-based, so page 1 maps to Bookmarks[0]. An out-of-range page throws
        /// ErrInvalidPageNumber, which reports both the requested number and the page count.
        /// </summary>
        internal int ReadFileLines(int SprocCtrl)
        {
            if ((RedirectToCall(SprocCtrl))) PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, SprocCtrl, Bookmarks.Count);
            return Bookmarks[SprocCtrl - 1].AutoDetect;
        }

        /// <summary>
        /// Unlike ReadFileLines, this indexer is 0-based and does no range check.
        /// </summary>
        internal SparkleConfig this[int FinderFacade]
        {
            get { return Bookmarks[FinderFacade]; }
        }

        /// <summary>
        /// Writes the Pages object as /Type /Pages, /Kids, /Count and /Resources, and then writes
        /// every page. The page loop passes the page index and count to RemoveLink, which lets
        /// per-page annotation writing see each page's position in the document.
        /// </summary>
        internal void VerifyState(AddNoiseEffect XSpec, StringPair Spry2, WhenFooFilter DerivedState)
        {
            MvxTraceLevel.FindAnyProject(Spry2, XSpec, this.TreeNodes);

            SetVisible(XSpec);
            MarkAsInvalid(XSpec, TPdfToken.TypeName, TPdfToken.PagesName);

            WriteParent(XSpec, Spry2);
            IsMetastream(XSpec, TPdfToken.CountName, Bookmarks.Count);
            DatabaseSchema.TestRgba(XSpec, SizeOf.CreateMiniNode(TPdfToken.ResourcesName));
            VertexBuffer.FromJson(XSpec, Spry2, true);

            GetTargetName(XSpec);

            MvxTraceLevel.TestDivideInt(XSpec);

            // The ref argument BlogUrlBox is shared across all pages, so any counter that
            // RemoveLink advances for one page carries over to the next.
            for (int i = 0; i < Bookmarks.Count; i++)
            {
                SparkleConfig mt = Bookmarks[i];
                MachineKey45.RemoveLink(XSpec, TreeNodes, mt, DerivedState, Spry2, i, Bookmarks.Count, ref VertexBuffer.BlogUrlBox);
                mt.TheValues.CreateCallback(XSpec, Spry2, this);
            }

            VertexBuffer.LoadResource(XSpec, Spry2);
        }

        /// <summary>
        /// Emits /Kids [ ... ] as a list of references to every page's AutoDetect object number, in
        /// the order the pages were started.
        /// </summary>
        private void WriteParent(AddNoiseEffect TrueMandatory, StringPair Things)
        {
            DatabaseSchema.TestRgba(TrueMandatory, SizeOf.CreateMiniNode(TPdfToken.KidsName) + " " +  SizeOf.CreateMiniNode(TPdfToken.OpenArray));

            for (int i = 0; i < Bookmarks.Count; i++)
            {
                MvxTraceLevel.GetMember(TrueMandatory, Bookmarks[i].AutoDetect);
            }

            DatabaseSchema.TestRgba(TrueMandatory, SizeOf.CreateMiniNode(TPdfToken.CloseArray));
        }

        internal ReadEventsBody ShowWidget(AddNoiseEffect CronRels, TFontMapping DocType1, FlexCel.Core.TUIFont DocType2, bool DocType3, TFontEmbed DisableAccess, TFontSubset DisableCache, bool EnableRewrite, TPdfType Database, SubSubSubDest Enclosing, ref CFLAGSYM_FLAGS DetailAuthnc, bool HostView, out double Width)
        {
            return VertexBuffer.SeatRow(CronRels, DocType1, DocType2, DocType3, DisableAccess, DisableCache, EnableRewrite, Database, Enclosing, ref DetailAuthnc, HostView, out Width);
        }

        internal ReadEventsBody ErrorInImport2(TFontMapping DomXml, FlexCel.Core.TUIFont MaxRetries, bool LbServices, TFontEmbed Timeout, TFontSubset Reporting, bool Subscription, TPdfType ClientNegotiation, SubSubSubDest UpnPnpQd)
        {
            return VertexBuffer.OnAnyFailure(DomXml, MaxRetries, LbServices, Timeout, Reporting, Subscription, ClientNegotiation, UpnPnpQd);
        }

        internal void TestWhereBIsC(AddNoiseEffect ExecCompleted, FlexCel.Core.TUIImage Faults, System.IO.Stream Success, long TextStyle, bool CloseFile, FlexCel.Core.TUIRectangle MDICt)
        {
            VertexBuffer.ReadRecordType(ExecCompleted, Faults, Success, TextStyle, CloseFile, MDICt);
        }

        internal void ProcessPost(AddNoiseEffect WriteIndexables, FlexCel.Core.TUIHatchBrush LAM)
        {
            VertexBuffer.CloseElement(WriteIndexables, LAM.HatchStyle, LAM.ForegroundColor);
        }

        internal void CloseContainer(AddNoiseEffect EnterOuterScope, FlexCel.Core.TUITextureBrush WordSql, double[] Folders)
        {
            VertexBuffer.OnScopeChanged(EnterOuterScope, WordSql.Image, Folders);
        }

        /// <summary>
        /// Linear gradients use the rectangle's own Location as their start point, while StepInto
        /// passes an explicit centre point for path gradients. Both run the alpha step first.
        /// </summary>
        internal void TestDivRem(AddNoiseEffect HtmlColor, FlexCel.Core.TUILinearGradientBrush TheRows3, FlexCel.Core.TUIRectangle AtKey, FlexCel.Core.TUIRectangle InnerStreamAlt, string ResourcesType)
        {
            FlexCel.Core.TUIColorBlend cb = TheRows3.InterpolationColors;

            WriteLinearIfAlpha(HtmlColor, AtKey, InnerStreamAlt, ResourcesType, cb);
            VertexBuffer.LanguageBind(HtmlColor, AadGroupMember.DropData, cb, AtKey, AtKey.Location, InnerStreamAlt, ResourcesType);
        }

        /// <summary>
        /// When the writer's TestUtterances flag is set and any stop is not fully opaque, this
        /// writes an alpha-setting command before the gradient is painted. If all stops share the
        /// same alpha, that constant is used and no mask is built. If the alphas differ, it uses
        /// opacity 255 plus a soft mask built from a grey gradient.
        /// </summary>
        private void WriteLinearIfAlpha(AddNoiseEffect Currency, FlexCel.Core.TUIRectangle Assertself, FlexCel.Core.TUIRectangle EventConfigs, string BackupMergeOut, FlexCel.Core.TUIColorBlend Status)
        {
            //We will do a gradient with alpha using soft masks.
            int count = Status.Count;
            if (count > 0 && Currency.TestUtterances)
            {                
                int transpStart = Status[0].Color.A;
                bool hasAlpha = transpStart != 255;

                // transpStart ends as -1 if any stop's alpha differs from the first. Otherwise it
                // keeps the common alpha. For example, alphas [128, 128] stay at 128, while [255,
                // 0] become -1.
                for (int i = 1; i < count; i++)
                {
                    if (Status[i].Color.A != transpStart)
                    {
                        transpStart = -1;
                        hasAlpha = true;
                        break;
                    }
                }

                if (hasAlpha)
                {
                    int transp;
                    ReliefData ops;
                    // The mask gradient gives each stop a grey level equal to its alpha. For
                    // example, alphas 255 and 0 become white and black stops at the same
                    // positions.
                    if (transpStart == -1)
                    {
                        transp = 255;
                        FlexCel.Core.TUIColorBlend cbAlpha = new FlexCel.Core.TUIColorBlend(Status.Count);
                        for (int i = 0; i < Status.Count; i++)
                        {
                            cbAlpha[i] = new FlexCel.Core.TUIGradientStop(Status[i].Position, FlexCel.Core.TUIColor.FromArgb(Status[i].Color.A, Status[i].Color.A, Status[i].Color.A));
                        }
                        ops =  VertexBuffer.ImportScope(AadGroupMember.DropData, cbAlpha, Assertself, Assertself.Location, EventConfigs, BackupMergeOut, false).RunInternal();                        
                    }
                    else
                    {
                        transp = transpStart;
                        ops = new ReliefData(null, null);
                    }

                    // With a constant alpha, ops is an empty ReliefData and transp carries the
                    // opacity. With varying alpha, transp is 255 and ops carries the soft-mask
                    // operations.
                    AddEntry(Currency, transp, TPdfToken.CommandSetAlphaBrush, ops, EventModel.ResizeItem(Assertself, true));
                    
                }
                
            }
        }         
        
        internal void StepInto(AddNoiseEffect GetFolderMethodInfo, FlexCel.Core.TUIPathGradientBrush GuideUrl, FlexCel.Core.TUIRectangle LinkName, FlexCel.Core.TUIRectangle WebConfigPath, FlexCel.Core.TPointF InternalLine, string TextureType)
        {
            FlexCel.Core.TUIColorBlend cb = GuideUrl.InterpolationColors;

            WriteLinearIfAlpha(GetFolderMethodInfo, LinkName, WebConfigPath, TextureType, cb);
            VertexBuffer.LanguageBind(GetFolderMethodInfo, AadGroupMember.SubKey, cb, LinkName, InternalLine, WebConfigPath, TextureType);
        }

        internal void AddEntry(AddNoiseEffect MarkInternet, int getCatalogName, TPdfToken IsShadowMapping, ReliefData SelectPlace, string InitializePreview)
        {
            VertexBuffer.EnterBusy(MarkInternet, getCatalogName, IsShadowMapping, SelectPlace, InitializePreview);
        }

		/// <summary>
		/// This and the next two methods attach an annotation to the last page started. When no
		/// page exists yet they do nothing, so they must follow at least one StartBlock to have any
		/// effect.
		/// </summary>
		internal void TryHandleUndo(double Cc1, double ExcmpId, double ImmedParent, double EntryUrl, string IsolationFolder)
		{
            if (Bookmarks.Count <= 0) return;
			Bookmarks[Bookmarks.Count - 1].TheValues.IsRedirectable(new HomeView(Cc1, ExcmpId, ImmedParent, EntryUrl, IsolationFolder));
		}

		internal void SkipTakeSource(double ProvidersOrder, double UserListString, double InheritsFrom, double StaticNode, int BlobTaskScheduler, double XmlTo, double JapaneseTwo)
		{
            if (Bookmarks.Count <= 0) return;
			Bookmarks[Bookmarks.Count - 1].TheValues.IsRedirectable(new RoleTransfer(ProvidersOrder, UserListString, InheritsFrom, StaticNode, BlobTaskScheduler, XmlTo, JapaneseTwo));
		}

		internal void TestInstance(double PublicState, double CultureRichText, double ReadthumbnailDic, double NearestHome, string MouseObjects, TPdfCommentProperties DisplayError)
		{
            if (Bookmarks.Count <= 0) return;
			Bookmarks[Bookmarks.Count - 1].TheValues.IsRedirectable(new BuiltInTypes(PublicState, CultureRichText, ReadthumbnailDic, NearestHome, MouseObjects, DisplayError));
		}

        /// <summary>
        /// The SparkleConfig returned is the one at the 0-based index that
        /// WhenFooFilter.TestMinutes computes from the signature and the page count.
        /// </summary>
        internal SparkleConfig FindNode(TPdfSignature Fees)
        {
            int pageN = WhenFooFilter.TestMinutes(Fees, Bookmarks.Count);

            return Bookmarks[pageN];
        }
        
        /// <summary>
        /// The last page receives a /StructParents number only once. Later calls for that page
        /// return early because MapDefined is already set to a value of 0 or more.
        /// </summary>
        internal void GrabChunk()
        {
            if (Bookmarks[Bookmarks.Count - 1].MapDefined >= 0) return;

            Bookmarks[Bookmarks.Count - 1].MapDefined = TheMedia;
            TheMedia++;
        }
        public int SpaRoom10 => Bookmarks.Count;

        internal void ReadIdent(int To)
        {
            Bookmarks[Bookmarks.Count - 1].BadUri = To;
        }
     

    }

    /// <summary>
    /// Writes one page dictionary, with /Parent pointing at the Pages object, /Contents, /MediaBox,
    /// optional /Annots and optional /StructParents.
    /// </summary>
    internal static class MachineKey45
    {
        internal static void RemoveLink(AddNoiseEffect Writer, int Nc, SparkleConfig NewPage, WhenFooFilter DerivedState, StringPair Spry2, int i, int PageCount, ref int BlogUrlBox)
        {
            MvxTraceLevel.FindAnyProject(Spry2, Writer, NewPage.AutoDetect);
            ForceParse.SetVisible(Writer);
            ForceParse.MarkAsInvalid(Writer, TPdfToken.TypeName, TPdfToken.PageName);
            ForceParse.IsNumericType(Writer, TPdfToken.ParentName, MvxTraceLevel.FromMember(Nc));
            ForceParse.IsNumericType(Writer, TPdfToken.ContentsName, MvxTraceLevel.FromMember(NewPage.PerTrial.IndentChar));
            // The stored paper size is multiplied by 72/100 for the MediaBox. For example, a width
            // of 850 becomes 612 and a height of 1100 becomes 792.
            ForceParse.IsNumericType(Writer, TPdfToken.MediaBoxName, SizeOf.CreateMiniNode(TPdfToken.OpenArray) + "0 0 " + EventModel.UsingNamespace(NewPage.PerTrial.InXmlTag.Width* 72.0 /100) + " " + EventModel.UsingNamespace(NewPage.PerTrial.InXmlTag.Height* 72.0/100) + SizeOf.CreateMiniNode(TPdfToken.CloseArray));
            
            // /Annots is written only when RegisterMember reports annotations for this page, so
            // pages without any have no /Annots entry.
            if (NewPage.TheValues.RegisterMember(DerivedState , i, PageCount ))
                ForceParse.IsNumericType(Writer, TPdfToken.AnnotsName, NewPage.TheValues.OptimizePng(Writer, Spry2, DerivedState, i, PageCount));

            NewPage.IsTopLevel.ApplyConneg(Writer, Spry2, ref BlogUrlBox);

            // A negative MapDefined means GrabChunk was never called for this page, so no
            // /StructParents is written.
            if (NewPage.MapDefined >= 0)
                ForceParse.IsMetastream(Writer, TPdfToken.StructParentsName, NewPage.MapDefined);

            ForceParse.GetTargetName(Writer);
            MvxTraceLevel.TestDivideInt(Writer);
        }
    }

    /// <summary>
    /// Writes the document information dictionary. IEnumerableOfT holds the object number that was
    /// obtained from ConvertTime and used to open this object.
    /// </summary>
    internal class LeafOneMethod : ForceParse
    {
        internal int IEnumerableOfT;


        internal void ReadLineInfo(AddNoiseEffect CryptordPara, StringPair UpgradeGuid1, TPdfProperties Coverage, DateTime RdfResource)
        {

            IEnumerableOfT = UpgradeGuid1.ConvertTime();
            MvxTraceLevel.FindAnyProject(UpgradeGuid1, CryptordPara, IEnumerableOfT);
            SetVisible(CryptordPara);
            
            // Each text entry is written only when it is non-null and non-empty. Empty properties
            // are left out instead of being written as empty strings.
            if (Coverage.Title != null && Coverage.Title.Length > 0)
            {
                ForceParse.WriteYaml(CryptordPara, TPdfToken.TitleName, Coverage.Title);
                DatabaseSchema.TestRgba(CryptordPara, "");
            }

            if (Coverage.Author != null && Coverage.Author.Length > 0)
            {
                ForceParse.WriteYaml(CryptordPara, TPdfToken.AuthorName, Coverage.Author);
                DatabaseSchema.TestRgba(CryptordPara, "");
            }

            if (Coverage.Subject != null && Coverage.Subject.Length > 0)
            {
                ForceParse.WriteYaml(CryptordPara, TPdfToken.SubjectName, Coverage.Subject);
                DatabaseSchema.TestRgba(CryptordPara, "");
            }

            if (Coverage.Keywords != null && Coverage.Keywords.Length > 0)
            {
                ForceParse.WriteYaml(CryptordPara, TPdfToken.KeywordsName, Coverage.Keywords);
                DatabaseSchema.TestRgba(CryptordPara, "");
            }

            if (Coverage.Creator != null && Coverage.Creator.Length > 0)
            {
                ForceParse.WriteYaml(CryptordPara, TPdfToken.CreatorName, Coverage.Creator);
                DatabaseSchema.TestRgba(CryptordPara, "");
            }

            string dProducer = ShowMailList();

            if (dProducer != null && dProducer.Length > 0)
            {
                ForceParse.WriteYaml(CryptordPara, TPdfToken.ProducerName, dProducer);
                DatabaseSchema.TestRgba(CryptordPara, "");
            }

            ForceParse.IsNumericType(CryptordPara, TPdfToken.CreationDateName, Router1.BuildFactory(RdfResource));

            ForceParse.GetTargetName(CryptordPara);
            MvxTraceLevel.TestDivideInt(CryptordPara);
        }


        /// <summary>
        /// The producer text is the Producer token followed by the version of the assembly returned
        /// by ExpressionNode.TestTwoSymbols.
        /// </summary>
        public static string ShowMailList()
        {
            string producer = SizeOf.CreateMiniNode(TPdfToken.Producer);
            producer += FlexCel.Core.ExpressionNode.TestTwoSymbols().GetName().Version.ToString();
            return producer;
        }


    }
}


namespace FlexCel.Pdf
{
    /// <summary>
    /// FIndex holds the object number for this entry. It stays -1 until AddModule first reserves
    /// it, and after that the same number is reused.
    /// </summary>
    internal class SourceRecorder : ForceParse
    {
        private int FIndex = (-1);

        /// <summary>
        /// When RunIndex is negative nothing is written. Otherwise a /DocMDP entry refers to object
        /// RunIndex.
        /// </summary>
        internal void Restart(AddNoiseEffect PipUser1, StringPair RoleDefinitions, int RunIndex)
        {
            int cat = this.AddModule(PipUser1, RoleDefinitions, RunIndex);
            if (cat < 0) return;
            if (RunIndex < 0) return;

            MvxTraceLevel.FindAnyProject(RoleDefinitions, PipUser1, this.FIndex);
            ForceParse.SetVisible(PipUser1);
            ForceParse.IsNumericType(PipUser1, TPdfToken.DocMDPName, MvxTraceLevel.FromMember(RunIndex));
            ForceParse.GetTargetName(PipUser1);
            MvxTraceLevel.TestDivideInt(PipUser1);
        }

        /// <summary>
        /// This is a lazy reservation: the first call with a non-negative argument takes a number
        /// from ConvertTime, and later calls return that same number.
        /// </summary>
        internal int AddModule(AddNoiseEffect ResponseUri, StringPair RealPrototype1, int GivenPropertyName)
        {
            if (GivenPropertyName < 0) return -1;
            if (FIndex < 0) FIndex = RealPrototype1.ConvertTime();
            return FIndex;
        }
    }

    /// <summary>
    /// This is the base class for page annotations. The four doubles are the annotation rectangle,
    /// and IndexerAccess and Adorner are the object numbers of the annotation and of its appearance
    /// stream.
    /// </summary>
    internal abstract class CaptureNetwork : ForceParse
    {
        internal int IndexerAccess;
        internal int Adorner;
        internal double FindDuration;
        internal double GitVersion;
        internal double XRepeat;
        internal double RetryCount;

        /// <summary>
        /// OnLeave writes the annotation objects. SetPrelight must run first, or IndexerAccess
        /// still holds its default of 0 when the dictionary is opened.
        /// </summary>
        internal abstract void OnLeave(AddNoiseEffect BackExpr, StringPair Txn, PartialInput ResourcePath);

        protected CaptureNetwork(double mX, double mY, double pValue1, double pValue2)
        {
            FindDuration = mX;
            GitVersion = mY;
            XRepeat = pValue1;
            RetryCount = pValue2;
        }

        internal virtual int SetPrelight(StringPair LibParam2)
        {
            this.IndexerAccess = LibParam2.ConvertTime();
            return IndexerAccess;
        }

        /// <summary>
        /// Opens the annotation dictionary with /Type /Annot, /Rect and a /M date taken from
        /// Router1.EnumToString at the moment of writing. /F 4 sets the PDF Print flag, and a zero
        /// border is written. SetKidAllows then adds /AP.
        /// </summary>
        protected void GetTypeName(AddNoiseEffect Writer, StringPair ProcedureName1)
        {
            MvxTraceLevel.FindAnyProject(ProcedureName1, Writer, this.IndexerAccess);
            ForceParse.SetVisible(Writer);
            ForceParse.MarkAsInvalid(Writer, TPdfToken.TypeName, TPdfToken.AnnotName);
            ForceParse.IsNumericType(Writer, TPdfToken.RectName, EventModel.ResizeItem(new FlexCel.Core.TUIRectangle(FindDuration, GitVersion, XRepeat, RetryCount), true));
            System.DateTime dtRev = Router1.EnumToString();
            ForceParse.IsNumericType(Writer, TPdfToken.MName, Router1.BuildFactory(dtRev));
            ForceParse.IsMetastream(Writer, TPdfToken.FName, 4);
            ForceParse.MarkAsInvalid(Writer, TPdfToken.BorderName, TPdfToken.Border0);
            SetKidAllows(Writer, ProcedureName1);
        }

        /// <summary>
        /// This reserves the appearance stream's object number while the /AP /N reference is being
        /// written. UnmapProperty later writes an object under that number.
        /// </summary>
        private void SetKidAllows(AddNoiseEffect LatestChildScope, StringPair InnexmlZip)
        {
            this.Adorner = InnexmlZip.ConvertTime();

            DatabaseSchema.IsJsonType(LatestChildScope, SizeOf.CreateMiniNode(TPdfToken.APName));
            ForceParse.SetVisible(LatestChildScope);
            ForceParse.IsNumericType(LatestChildScope, TPdfToken.NName, MvxTraceLevel.FromMember(this.Adorner));
            ForceParse.GetTargetName(LatestChildScope);
        }

        /// <summary>
        /// Closes the annotation dictionary and its object, and only then writes the appearance
        /// object, so the two objects are never nested.
        /// </summary>
        protected void SetClassLayout(AddNoiseEffect ExpectedResMessage, StringPair FPATerm2)
        { 

            ForceParse.GetTargetName(ExpectedResMessage);
            MvxTraceLevel.TestDivideInt(ExpectedResMessage);

            UnmapProperty(ExpectedResMessage, FPATerm2);
        }


        /// <summary>
        /// The appearance is an empty Form XObject with /Length 0, sized by a BBox from 0,0 to the
        /// stored XRepeat and RetryCount values.
        /// </summary>
        private void UnmapProperty(AddNoiseEffect SelectedMapping, StringPair ServerHostname2)
        {
            MvxTraceLevel.FindAnyProject(ServerHostname2, SelectedMapping, this.Adorner);
            ForceParse.SetVisible(SelectedMapping);

            ForceParse.IsMetastream(SelectedMapping, TPdfToken.LengthName, 0);
            ForceParse.MarkAsInvalid(SelectedMapping, TPdfToken.TypeName, TPdfToken.XObjectName);
            ForceParse.MarkAsInvalid(SelectedMapping, TPdfToken.SubtypeName, TPdfToken.FormName);
            ForceParse.IsNumericType(SelectedMapping, TPdfToken.BBoxName, EventModel.InflateTypes(new FlexCel.Core.TUIRectangle(0, 0, XRepeat, RetryCount), true));

			ForceParse.GetTargetName(SelectedMapping);
			Parsers.ValidateTypes(SelectedMapping);
			Parsers.StartRPC(SelectedMapping);
            MvxTraceLevel.TestDivideInt(SelectedMapping);

        }
    }

	/// <summary>
	/// This is a link annotation. ValueLine is LinkCreated already converted to a delimited PDF
	/// string, and FBucket keeps the raw text for /Contents.
	/// </summary>
	internal class HomeView : CaptureNetwork
    {        
		private readonly string ValueLine;
        private readonly string FBucket;
        private int IParallel;

		internal HomeView(double UploadInput, double RcptActivities, double OnDemandMd,double TabDefaultValue, string LinkCreated) : base(UploadInput, RcptActivities, OnDemandMd, TabDefaultValue)
		{
			// The text is encoded with ScopedCulture.TableName, passed through
			// WithSym32.FillPolygonal, and decoded with the same encoding before it is wrapped in
			// string delimiters.
			byte[] bt = WithSym32.FillPolygonal(FlexCel.Core.ScopedCulture.TableName.GetBytes(LinkCreated));

			ValueLine = SizeOf.CreateMiniNode(TPdfToken.OpenString) + FlexCel.Core.ScopedCulture.TableName.GetString(bt, 0, bt.Length) + SizeOf.CreateMiniNode(TPdfToken.CloseString);
			FBucket = LinkCreated;
		}

		/// <summary>
		/// Besides the annotation number, this reserves a second number, IParallel, for the action
		/// object that /A refers to.
		/// </summary>
		internal override int SetPrelight(StringPair JustATime)
		{
			base.SetPrelight(JustATime);
            IParallel = JustATime.ConvertTime();
			return IndexerAccess;
		}

		/// <summary>
		/// The action object is written after SetClassLayout has closed the annotation and its
		/// appearance, which keeps the objects in sequence.
		/// </summary>
		internal override void OnLeave(AddNoiseEffect TextAndFillActionDialog, StringPair InvalidString, PartialInput RomeName)
		{
            GetTypeName(TextAndFillActionDialog, InvalidString);
		    ForceParse.MarkAsInvalid(TextAndFillActionDialog, TPdfToken.SubtypeName, TPdfToken.LinkName);
		    ForceParse.IsNumericType(TextAndFillActionDialog, TPdfToken.AName, MvxTraceLevel.FromMember(IParallel));
		    ForceParse.WriteYaml(TextAndFillActionDialog, TPdfToken.ContentsName, FBucket);
		    SetClassLayout(TextAndFillActionDialog, InvalidString);
			ActionLink(TextAndFillActionDialog, InvalidString);
		}

		private void ActionLink(AddNoiseEffect FingerCtrl, StringPair CaptainBlog)
		{
            MvxTraceLevel.FindAnyProject(CaptainBlog, FingerCtrl, this.IParallel);
            ForceParse.SetVisible(FingerCtrl);
            // ValueLine is inserted into the LinkData format string using InvariantCulture.
            DatabaseSchema.IsJsonType(FingerCtrl,string.Format(CultureInfo.InvariantCulture, SizeOf.CreateMiniNode(TPdfToken.LinkData), ValueLine));	
            ForceParse.GetTargetName(FingerCtrl);
            MvxTraceLevel.TestDivideInt(FingerCtrl);
		}
	}

	internal partial class RoleTransfer : CaptureNetwork
	{
		private readonly int SingleNodeJs;
		private readonly double WriteEvents;
		private readonly double LeftOperand;

		/// <summary>
		/// The base rectangle is followed by a 1-based target page number and two coordinates for
		/// the destination.
		/// </summary>
		internal RoleTransfer(double CmsValue, double WeblinkDefault, double GetInst, double PreviousFolder, int ReverseSource, double SkipInstance2, double PpieStepsize) : base(CmsValue, WeblinkDefault, GetInst, PreviousFolder)
		{
			SingleNodeJs = ReverseSource;
			WriteEvents = SkipInstance2;
			LeftOperand = PpieStepsize;
		}

		/// <summary>
		/// Builds an explicit destination of the form [pageRef /XYZ WriteEvents LeftOperand null].
		/// The page number is checked by ReadFileLines, which throws if it is out of range.
		/// </summary>
		private string DetermineRole(PartialInput CallTraces)
		{
			string m = MvxTraceLevel.FromMember(CallTraces.ReadFileLines(SingleNodeJs));
			return SizeOf.CreateMiniNode(TPdfToken.OpenArray) + m + SizeOf.CreateMiniNode(TPdfToken.XYZName) + " " + EventModel.UsingNamespace(WriteEvents) + " " + EventModel.UsingNamespace(LeftOperand) + " null" + SizeOf.CreateMiniNode(TPdfToken.CloseArray);
		}
	}

	/// <summary>
	/// This is a comment annotation. Its subtype and icon come from TPdfCommentProperties, and its
	/// text comes from WholeReferences.
	/// </summary>
	internal class BuiltInTypes : CaptureNetwork
	{
		private readonly string WholeReferences;
		private readonly TPdfCommentProperties PartyRoles;

		internal BuiltInTypes(double NoneSetName, double UIUXRequests, double ValueQuery, double QueryDialog, string FreeChildren, TPdfCommentProperties RoomNumber) : base(NoneSetName, UIUXRequests, ValueQuery, QueryDialog)
		{
			WholeReferences = FreeChildren;
			PartyRoles = RoomNumber;
		}

		internal override int SetPrelight(StringPair ValueEnd)
		{
			base.SetPrelight(ValueEnd);
			return IndexerAccess;
		}

		internal override void OnLeave(AddNoiseEffect OutExpressions, StringPair InIt, PartialInput ValueStream)
		{
			GetTypeName(OutExpressions, InIt);
			// The enum value's name, as returned by SearchMode.Dependency, is prefixed with a
			// slash to form a PDF name.
			ForceParse.IsNumericType(OutExpressions, TPdfToken.SubtypeName, "/" + FlexCel.Core.SearchMode.Dependency(typeof(TPdfCommentType), PartyRoles.CommentType));
			ForceParse.WriteYaml(OutExpressions, TPdfToken.ContentsName, WholeReferences);
			ForceParse.IsNumericType(OutExpressions, TPdfToken.NameName, "/" + FlexCel.Core.SearchMode.Dependency(typeof(TPdfCommentIcon), PartyRoles.Icon));
			// /CA opacity is written only when the writer's TestUtterances flag is set, the same
			// flag that controls gradient alpha above.
			if (OutExpressions.TestUtterances)
				ForceParse.IsNumericType(OutExpressions, TPdfToken.CAName, EventModel.TestEmptyArray(PartyRoles.Opacity));
			SetClassLayout(OutExpressions, InIt);
		}
	}
}
