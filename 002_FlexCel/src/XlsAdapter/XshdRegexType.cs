using System.Collections.Generic;
using System.IO;
using System;
using FlexCel.Core;
#if (MONOTOUCH)
using UIKit;
using CoreGraphics;
#elif (MONOANDROID)
using Android.Graphics;
#elif (XAMARINMAC)
using AppKit;
using CoreGraphics;
#elif (XAMARINUITYPE)
using UIKit;
#elif (NETSTANDARD)
using SkiaSharp;
#else
using System.Drawing;
#endif
using System.Text;
using System.Diagnostics.CodeAnalysis;


namespace FlexCel.XlsAdapter
{
    internal class XshdRegexType: IndexedColumn
    {
        private int? MinFlushDelay;
        private bool? LeadingSpace;
        private List<TShapeOption> WwwForm;
        internal long BlueLevels;
        private Dictionary<TShapeOption, SessionTypes> NeverVertical;
        private TShapeFill ChildModels;
        private TShapeLine RString;
        private IdMap1 MediaType;
        private TShapeFont WebException;
        private TShapeType ShortInlineVar;
        private TShapeEffects TypeDefOrRef;
        private TEffectStyle Include;
        private TDrawingHyperlink SearchTerm;
        private TDrawingHyperlink ItemsControl;
        private byte[] FakePublisher;
        private MixinCall XmlModeStack;
        private bool YieldBreak;
        private string FailOperation;
        internal TriggerState TableSize;
        internal TriggerState CurPos;
        public TChildAnchor BlobClient;

        #region Public Methods
        internal XshdRegexType(DotClass FactoryOutput, ModelDto3 ResultCode, RestfulService StageValue, AlwaysTrue MediaCode)
            : base(FactoryOutput, ResultCode, StageValue, MediaCode)
        {
            DoResolve();
            this.LeadingSpace = null;

        }

        private void DoResolve()
        {
            NoTasksPrompt(this.LastRight);
            this.WwwForm = new List<TShapeOption>(1);
            this.NeverVertical = new Dictionary<TShapeOption, SessionTypes>();
            this.LeadingSpace = false;
            this.ChildModels = null;
            this.RString = null;
            this.MediaType = null;
            this.ShortInlineVar = TShapeType.NotPrimitive;
        }

        internal override AlwaysTrue IsCount
        {
            get
            {
                return base.IsCount;
            }
            set
            {
                NoTasksPrompt(value);
            }
        }

        private void NoTasksPrompt(AlwaysTrue ReversedStringKey)
        {
            base.IsCount = ReversedStringKey;
            if (this.LastRight != null && this.LastRight is ChromedEnpoint) ((ChromedEnpoint)this.LastRight).CygwinPath = this;
        }

        internal XshdRegexType(int CustomProperties1)
            : base(null, null, null, null)
        {
            this.MinFlushDelay = CustomProperties1;
        }
        #endregion

        #region Static Methods
        private static XshdRegexType AppendToStream(XshdRegexType SchemaQueryString, byte[] AppDataPath)
        {
            SchemaQueryString.DoResolve();
            SchemaQueryString.MaxPoolSize = AppDataPath;
            SchemaQueryString.ResetImports(null);
            SchemaQueryString.UrlOverride = SchemaQueryString.LatestTask;
            return SchemaQueryString;
        }

        internal static XshdRegexType IsAssetFile(byte[] RuleParameters, TXlsImgType DocumentRoot, TBaseImageProperties ImgObj, string ErrorDescription, ModelDto3 AllElementTags, RestfulService ImageData, AlwaysTrue ErrorPicture)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(51, 61451, 18L), AllElementTags, ImageData, ErrorPicture);
            byte[] Flds = new byte[18] {4, 65, 0, 0, 0, 0, 191, 1, 0, 0, 1, 0, 191, 3, 0, 0, 8, 0};
            KeyProcessor.TestBlobSAS(Flds, 2, toRet.Tailoff(RuleParameters, DocumentRoot) + 1);
            toRet = AppendToStream(toRet, Flds);
            toRet.LeadingSpace = true;
            toRet.ReadMore = ImgObj.FileName;
            toRet.IsInDesignTime = ErrorDescription;
            toRet.OrderedNodes = ImgObj.TransparentColor;
            toRet.SpaDeepTissue = ImgObj.Brightness;
            toRet.MasterColumn = ImgObj.Contrast;
            toRet.SmallThumbnail = ImgObj.Gamma;
            if (!ImgObj.PreferRelativeSize) toRet.SelectedThread = ImgObj.PreferRelativeSize;
            if (!ImgObj.LockAspectRatio) toRet.IsCollapsed = ImgObj.LockAspectRatio;
            if (ImgObj.BiLevel) toRet.ProxyUri = ImgObj.BiLevel;
            if (ImgObj.Grayscale) toRet.TheBool1 = ImgObj.Grayscale;
            toRet.MenuBar = ImgObj.CropArea;
            toRet.UrlOverride = toRet.LatestTask;

            return toRet;
        }

        internal static XshdRegexType FindWord2(ModelDto3 LastErrorLoggerClass, RestfulService LogicName, AlwaysTrue HttpCode, int Length1)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(147, 61451, 54L), LastErrorLoggerClass, LogicName, HttpCode);
            byte[] Flds = new byte[54] { 128, 0, 0, 0, 0, 0, 191, 0, 8, 0, 8, 0, 88, 1, 0, 0, 0, 0, 129, 1, 80, 0, 0, 8, 131, 1, 80, 0, 0, 8, 191, 1, 16, 0, 17, 0, 1, 2, 0, 0, 0, 0, 63, 2, 3, 0, 3, 0, 191, 3, 2, 0, 10, 0};

            return AppendToStream(toRet, Flds);

        }

        internal static XshdRegexType CommentsInUrl(ModelDto3 LocalMessage, RestfulService ImageLogTag, AlwaysTrue ListingOfLocation)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(35, 61451, 12L), LocalMessage, ImageLogTag, ListingOfLocation);
            byte[] Flds = new byte[12] { 191, 0, 8, 0, 8, 0, 191, 1, 16, 0, 17, 0 };

            return AppendToStream(toRet, Flds);

        }

        internal static XshdRegexType MaskChanged(ModelDto3 StratusConsole, RestfulService ErrorXref, AlwaysTrue PoolSize)
        {

            XshdRegexType toRet = new XshdRegexType(new DotClass(51, 61451, 18L), StratusConsole, ErrorXref, PoolSize);
            byte[] Flds = new byte[18] { 4, 0, 0, 0, 0, 0, 127, 0, 4, 0, 4, 0, 191, 3, 0, 0, 0, 0 };

            return AppendToStream(toRet, Flds);

        }

        internal static XshdRegexType ToJsonBytes(ModelDto3 Control, RestfulService ModuleTag, AlwaysTrue TypeParams)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(51, 61451, 18L), Control, ModuleTag, TypeParams);
            byte[] Flds = new byte[18] { 191, 0, 8, 0, 8, 0, 129, 1, 9, 0, 0, 8, 192, 1, 64, 0, 0, 8 };
            return AppendToStream(toRet, Flds);
        }

        internal static XshdRegexType DeleteFolder(ModelDto3 Span, RestfulService Backup, AlwaysTrue PageTag)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(67, 61451, 24L), Span, Backup, PageTag);
            byte[] Flds = new byte[24] { 127, 0, 4, 1, 4, 1, 191, 0, 8, 0, 8, 0, 255, 1, 0, 0, 8, 0, 191, 3, 0, 0, 2, 0 };
            return AppendToStream(toRet, Flds);
        }

        internal static XshdRegexType GetEventLog(ModelDto3 WebServiceSetting, RestfulService MetaSeq, AlwaysTrue LabelBackColorToString)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(163, 61451, 60L), WebServiceSetting, MetaSeq, LabelBackColorToString);
            byte[] Flds = new byte[60] { 127, 0, 0, 1, 0, 1, 128, 0, 0, 0, 0, 0, 133, 0, 1, 0, 0, 0, 139, 0, 2, 0, 0, 0, 191, 0, 8, 0, 26, 0, 127, 1, 41, 0, 41, 0, 129, 1, 65, 0, 0, 8, 191, 1, 0, 0, 16, 0, 192, 1, 64, 0, 0, 8, 255, 1, 0, 0, 8, 0 };
            return AppendToStream(toRet, Flds);
        }

        internal static XshdRegexType GetAclImpl(ModelDto3 KeyPath, RestfulService SortHint, AlwaysTrue ListingRow)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(163, 61451, 60L), KeyPath, SortHint, ListingRow);
            byte[] Flds = new byte[60] { 127, 0, 0, 1, 0, 1, 128, 0, 0, 0, 0, 0, 133, 0, 1, 0, 0, 0, 139, 0, 2, 0, 0, 0, 191, 0, 8, 0, 26, 0, 129, 1, 67, 0, 0, 8, 131, 1, 67, 0, 0, 8, 191, 1, 17, 0, 17, 0, 192, 1, 64, 0, 0, 8, 191, 3, 8, 0, 8, 0 };
            return AppendToStream(toRet, Flds);
        }

        internal static XshdRegexType SetLineLength(ModelDto3 NameElement, RestfulService CompleteModel, AlwaysTrue InBasketOutModel)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(131, 61451, 48L), NameElement, CompleteModel, InBasketOutModel);
            byte[] Flds = new byte[48] { 127, 0, 0, 1, 0, 1, 128, 0, 0, 0, 0, 0, 133, 0, 1, 0, 0, 0, 139, 0, 2, 0, 0, 0, 191, 0, 8, 0, 26, 0, 191, 1, 0, 0, 16, 0, 192, 1, 64, 0, 0, 8, 255, 1, 8, 0, 8, 0 };
            return AppendToStream(toRet, Flds);
        }

        internal static XshdRegexType TraceData(ModelDto3 IdleValues, RestfulService ArchSequence, AlwaysTrue NewestNamespace)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(83, 61451, 30L), IdleValues, ArchSequence, NewestNamespace);
            byte[] Flds = new byte[30] { 127, 0, 0, 1, 0, 1, 133, 0, 1, 0, 0, 0, 191, 0, 8, 0, 8, 0, 192, 1, 64, 0, 0, 8, 255, 1, 0, 0, 8, 0 };
            return AppendToStream(toRet, Flds);
        }

        internal static XshdRegexType GetSnapshot(ModelDto3 ParseControls, RestfulService GetSession, AlwaysTrue RequireNodeList)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(67, 61451, 24L), ParseControls, GetSession, RequireNodeList);
            byte[] Flds = new byte[24] { 127, 0, 0, 1, 0, 1, 191, 0, 8, 0, 8, 0, 192, 1, 64, 0, 0, 8, 255, 1, 0, 0, 8, 0 };
            return AppendToStream(toRet, Flds);
        }

        internal static XshdRegexType GetTaskID(ModelDto3 StartRow, RestfulService SaveSettDto, AlwaysTrue WriteTemplateYield)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(147, 61451, 54L), StartRow, SaveSettDto, WriteTemplateYield);
            byte[] Flds = new byte[54] { 127, 0, 0, 1, 0, 1, 128, 0, 0, 0, 0, 0, 133, 0, 1, 0, 0, 0, 139, 0, 2, 0, 0, 0, 191, 0, 8, 0, 26, 0, 129, 1, 65, 0, 0, 8, 191, 1, 0, 0, 16, 0, 192, 1, 64, 0, 0, 8, 255, 1, 0, 0, 8, 0 };
            return AppendToStream(toRet, Flds);
        }

        internal static XshdRegexType GetHttpMethod(ModelDto3 CleanLogic, RestfulService NationalChoice, AlwaysTrue MasterId)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(51, 61451, 18L), CleanLogic, NationalChoice, MasterId);
            byte[] Flds = new byte[18] { 127, 0, 4, 1, 4, 1, 191, 0, 8, 0, 8, 0, 192, 1, 64, 0, 0, 8 };
            return AppendToStream(toRet, Flds);
        }
        
        internal static XshdRegexType Colorize(ModelDto3 IdOrder, RestfulService DictKttype, AlwaysTrue InternalOffset)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(83, 61451, 30L), IdOrder, DictKttype, InternalOffset);
            byte[] Flds = new byte[30] { 127, 0, 4, 1, 4, 1, 191, 0, 8, 0, 8, 0, 129, 1, 78, 0, 0, 8, 191, 1, 16, 0, 16, 0, 191, 3, 0, 0, 2, 0 };
            return AppendToStream(toRet, Flds);
        }

        internal static XshdRegexType EndOfLine3(byte[] SchemaId, TXlsImgType SessionIdCookieName, TBaseImageProperties LogMessage, string NonEditableObjServices, ModelDto3 LogSeverityToString, RestfulService LogFileSizeProp, AlwaysTrue LogSeverity)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(99, 61451, 36L), LogSeverityToString, LogFileSizeProp, LogSeverity);
            byte[] Flds = new byte[36] {191, 0, 8, 0, 8, 0, 4, 65, 0, 0, 0, 0, 11, 1, 1, 0, 0, 0, 129, 1, 9, 0, 0, 8, 131, 1, 9, 0, 0, 8, 255, 1, 0, 0, 8, 0};
            KeyProcessor.TestBlobSAS(Flds, 8, toRet.Tailoff(SchemaId, SessionIdCookieName) + 1);
            toRet = AppendToStream(toRet, Flds);
            toRet.LeadingSpace = true;
            toRet.ReadMore = LogMessage.FileName;
            toRet.IsInDesignTime = NonEditableObjServices;
            toRet.OrderedNodes = LogMessage.TransparentColor;
            toRet.SpaDeepTissue = LogMessage.Brightness;
            toRet.MasterColumn = LogMessage.Contrast;
            toRet.SmallThumbnail = LogMessage.Gamma;
            if (!LogMessage.PreferRelativeSize) toRet.SelectedThread = LogMessage.PreferRelativeSize;
            if (!LogMessage.LockAspectRatio) toRet.IsCollapsed = LogMessage.LockAspectRatio;
            if (LogMessage.BiLevel) toRet.ProxyUri = LogMessage.BiLevel;
            if (LogMessage.Grayscale) toRet.TheBool1 = LogMessage.Grayscale;
            toRet.MenuBar = LogMessage.CropArea;
            toRet.UrlOverride = toRet.LatestTask;

            return toRet;
        }

        internal static XshdRegexType JTokenToString(byte[] FolderId, TXlsImgType Children, TBaseImageProperties EventSourceServices, string ConnectionInfo, bool EventSeverityStackTrace, ModelDto3 CreateFilteredLog, RestfulService GenericInfo, AlwaysTrue LogMethodCallInfo)
        {
            XshdRegexType toRet = new XshdRegexType(new DotClass(131, 61451, 48L), CreateFilteredLog, GenericInfo, LogMethodCallInfo);
            byte[] Flds = new byte[48] { 191, 0, 8, 0, 8, 0, 4, 65, 0, 0, 0, 0, 11, 1, 1, 0, 0, 0, 129, 1, 65, 0, 0, 8, 131, 1, 65, 0, 0, 8, 255, 1, 8, 0, 8, 0, 192, 1, 64, 0, 0, 8, 63, 3, 16, 0, 16, 0};
            KeyProcessor.TestBlobSAS(Flds, 8, toRet.Tailoff(FolderId, Children) + 1);

            if (!EventSeverityStackTrace)
            {
                KeyProcessor.FindFieldInfo(Flds, 44, 0);
                KeyProcessor.FindFieldInfo(Flds, 46, 0);
            }


            toRet = AppendToStream(toRet, Flds);
            toRet.LeadingSpace = true;
            toRet.ReadMore = EventSourceServices.FileName;
            toRet.IsInDesignTime = ConnectionInfo;
            toRet.OrderedNodes = EventSourceServices.TransparentColor;
            toRet.SpaDeepTissue = EventSourceServices.Brightness;
            toRet.MasterColumn = EventSourceServices.Contrast;
            toRet.SmallThumbnail = EventSourceServices.Gamma;
            if (!EventSourceServices.PreferRelativeSize) toRet.SelectedThread = EventSourceServices.PreferRelativeSize;
            if (!EventSourceServices.LockAspectRatio) toRet.IsCollapsed = EventSourceServices.LockAspectRatio;
            if (EventSourceServices.BiLevel) toRet.ProxyUri = EventSourceServices.BiLevel;
            if (EventSourceServices.Grayscale) toRet.TheBool1 = EventSourceServices.Grayscale;
            toRet.MenuBar = EventSourceServices.CropArea;
            toRet.UrlOverride = toRet.LatestTask;

            return toRet;
        }

        #endregion

        #region Public Properties
        internal override void ShowNoMeetings()
        {
            if (this.WwwForm.Count > 0)
            {
                for (int i = 0; i < this.WwwForm.Count; i++)
                    TestInt64(this.WwwForm[i]).OrTest();

                if (Canonicalizer.CookieName != null) Canonicalizer.CookieName.BuildDialog(this);
            }


            Canonicalizer.PixelPerPoint.SafeStart(this);
            if (this.LastRight != null && this.LastRight is ChromedEnpoint) ((ChromedEnpoint)this.LastRight).CygwinPath = null;

            base.ShowNoMeetings();
        }

        protected override FloorFixture SendIntroCard(int EsId, int ErrorCode, RestfulService EventSource, ModelDto3 LogSourceToString, MessageSender Flag)
        {
            XshdRegexType toRet = (XshdRegexType)base.SendIntroCard(EsId, ErrorCode, EventSource, LogSourceToString, Flag);
            toRet.DoResolve();
            if (EventSource.CookieName != null && this.WwwForm.Count > 0)
                EventSource.CookieName.BuildPipeline(toRet, ClearImpl());

            toRet.LeadingSpace = this.LeadingSpace;
            toRet.MinFlushDelay = this.MinFlushDelay;
            foreach (KeyValuePair<TShapeOption, SessionTypes> kvp in this.NeverVertical)
                toRet.NeverVertical[kvp.Key] = ReplyStatus(Flag, kvp.Key, kvp.Value);

            if (LogSourceToString != IpJson)
            {
                BasisSet typeListOrWorkItem = LogSourceToString.PicasaWeb;

                for (int i = 0; i < this.WwwForm.Count; i++)
                {
                    ArrayDimension sourceMd = (ArrayDimension)FloorFixture.GetValueText(TestInt64(WwwForm[i]), EsId, ErrorCode, EventSource, LogSourceToString, Flag);
                    int newIdx;
                    if (!typeListOrWorkItem.SerializerType.WriteHeap(sourceMd, out newIdx)) typeListOrWorkItem.SerializerType.StopEditing(newIdx, sourceMd);
                    else sourceMd.ShowNoMeetings();

                    toRet.NeverVertical[this.WwwForm[i]] = new SessionTypes((ArrayDimension)typeListOrWorkItem.SerializerType[newIdx]);

                }
            }


            for (int i = 0; i < this.WwwForm.Count; i++)
            {
                toRet.WwwForm.Add(WwwForm[i]);
                toRet.TestInt64(toRet.WwwForm[i]).FalseReturnsF();
            }
            EventSource.PixelPerPoint.AutoScrollTest(toRet);
            EventSource.PixelPerPoint.ExpectNode(toRet);

            if (this.RString != null) toRet.RString = this.RString.Clone();
            if (this.ChildModels != null) toRet.ChildModels = this.ChildModels.Clone();
            if (this.MediaType != null) toRet.MediaType = this.MediaType.GetHosting();
            if (this.WebException != null) toRet.WebException = this.WebException.Clone();
            if (this.TypeDefOrRef != null) toRet.TypeDefOrRef = this.TypeDefOrRef.Clone();
            toRet.ShortInlineVar = this.ShortInlineVar;
            if (this.Include != null) toRet.Include = this.Include.Clone();
            toRet.XmlModeStack = this.XmlModeStack.AssertMapCore();
            toRet.SearchTerm = this.SearchTerm;
            toRet.ItemsControl = this.ItemsControl;
            if (this.FakePublisher != null)
            {
                toRet.FakePublisher = new byte[this.FakePublisher.Length];
                Array.Copy(this.FakePublisher, 0, toRet.FakePublisher, 0, this.FakePublisher.Length);
            }
            toRet.FailOperation = this.FailOperation;
            toRet.TableSize = this.TableSize.Standby();
            toRet.CurPos = this.CurPos.Standby();
            return toRet;
        }
        #endregion

        #region Internal Methods
        internal override void ResetImports(ExcelFile NumberStationModel)
        {
            int OptionsLen = DeleteBlobImpl();

            int currShape = 0;
            long currExtArray = OptionsLen * 6;
            for (int i = 0; i < OptionsLen; i++)
            {
                if (currShape + 6 > this.LatestTask) RESTCommand.GetSubSystem(XlsErr.ErrLoadingEscher);

                int opidCh = KeyProcessor.FullPath(this.MaxPoolSize, currShape);
                TShapeOption opid = (TShapeOption)(opidCh & 0x3FFF);

                if ((opidCh & 0x8000) != 0) //un-buffer big data.
                {
                    long recLen = LoWord(opid, this.MaxPoolSize, currShape + 2, currExtArray);
                    if (recLen < 0 || currExtArray > this.MaxPoolSize.Length || recLen > this.MaxPoolSize.Length - currExtArray) RESTCommand.GetSubSystem(XlsErr.ErrLoadingEscher);
                    byte[] data = new byte[recLen];
                    Array.Copy(this.MaxPoolSize, (int)currExtArray, data, 0, (int)recLen);
                    currExtArray += recLen;

                    this.NeverVertical.Add(opid, new SessionTypes((opidCh & 0x4000) != 0, data));
                }
                else if ((opidCh & 0x4000) != 0) //picture.
                {
                    this.LeadingSpace = true;
                    int blipIndex = (int)KeyProcessor.MakeRed(this.MaxPoolSize, currShape + 2) - 1;
                    if (blipIndex >= 0)
                    {
                        this.WwwForm.Add(opid);
                        this.NeverVertical[opid] = new SessionTypes((ArrayDimension)IpJson.PicasaWeb.SerializerType[blipIndex]);
                        if (Canonicalizer.CookieName != null && this.WwwForm.Count == 1) Canonicalizer.CookieName.BuildPipeline(this, this.ClearImpl());
                    }
                    else this.NeverVertical[opid] = SessionTypes.NavigatePage;
                }
                else
                {
                    this.NeverVertical[opid] = new SessionTypes(KeyProcessor.OnInlineField(this.MaxPoolSize, currShape + 2));
                }
                currShape += 6;
            }

            if (Canonicalizer != null && Canonicalizer.PixelPerPoint != null) Canonicalizer.PixelPerPoint.AutoScrollTest(this);
            this.MaxPoolSize = null;
        }


        internal static bool GetChunkName(TShapeOption OptId)
        {
            switch (OptId)
            {
                case TShapeOption.pVertices: 
                case TShapeOption.pSegmentInfo:
                case TShapeOption.pConnectionSites:
                case TShapeOption.pConnectionSitesDir:
                case TShapeOption.pAdjustHandles:
                case TShapeOption.pInscribe:
                case TShapeOption.fillShadeColors:
                case TShapeOption.lineDashStyle:
                case TShapeOption.pWrapPolygonVertices:
                case TShapeOption.tableRowProperties:
                case TShapeOption.pRelationTbl:
                case TShapeOption.dgmConstrainBounds:
                case TShapeOption.lineLeftDashStyle:
                case TShapeOption.lineTopDashStyle:
                case TShapeOption.lineRightDashStyle:
                case TShapeOption.lineBottomDashStyle:
                    return true;
            }
            return false;
        }

        internal static long LoWord(TShapeOption OptId, byte[] Content, int OffCh, long OffContent)
        {
            long ret = KeyProcessor.MakeRed(Content, OffCh);
            if (ret > 0 && GetChunkName(OptId))
            {
                int lineLen = (short)(KeyProcessor.FullPath(Content, (int)OffContent + 4));
                if (lineLen < 0) lineLen = (-lineLen) / 4;
                return (KeyProcessor.FullPath(Content, (int)OffContent)) * lineLen + 6;
            }
            return ret;
        }

        private TShapeOption[] ProcessedItems
        {
            get
            {
                TShapeOption[] sortedOptions = new TShapeOption[this.NeverVertical.Keys.Count];
                this.NeverVertical.Keys.CopyTo(sortedOptions, 0);
                Array.Sort(sortedOptions);
                return sortedOptions;
            }
        }

        internal TShapeOptionList CreateToken()
        {
            if (Canonicalizer != null && Canonicalizer.CookieName != null) Canonicalizer.CookieName.FakeMessage();
            TShapeOptionList ret = new TShapeOptionList();

            ret.TestCGuidEmpty(this.FakePublisher);

            TShapeOption[] sortedOptions = this.ProcessedItems;

            for (int i = 0; i < sortedOptions.Length; i++)
            {
                TShapeOption c = sortedOptions[i];
                SessionTypes value = this.NeverVertical[c];
                if (value.CopyState) ret.ReadContents(c, new Genders(true, this.BlueLevels));
                else if (value.WriteCount2)  ret.ReadContents(c, new Genders(0L));
                else if (value.NavigateUri)
                {
                    if (c == TShapeOption.pictureTransparent) ret.ReadContents(c, new Genders(this.OrderedNodes));
                    else ret.ReadContents(c, new Genders((long)(uint)value.ShouldShow));
                }
                else
                {
                    ret.ReadContents(c, AreAssignable(value));
                    if (c == TShapeOption.pihlShape) ret.OnInlineSByte(TDrawingHyperlink.CloneLink(this.SearchTerm));
                }
            }


            return ret;
        }

        private SessionTypes ReplyStatus(MessageSender ExpectedtVariableSpace, TShapeOption EventName, SessionTypes LogWrapper)
        {
            if (ExpectedtVariableSpace.SecDecl != null && ExpectedtVariableSpace.LessEqual != ExpectedtVariableSpace.SecDecl)
            {
                switch (EventName)
                {
                    case TShapeOption.fillColor:
                    case TShapeOption.fillBackColor:
                    case TShapeOption.lineColor:
                    case TShapeOption.lineBackColor:
                    case TShapeOption.shadowColor:
                    case TShapeOption.c3DExtrusionColor:
                    {
                        int value = LogWrapper.ShouldShow;

                        int clrType = (int)((value & 0xFF000000) >> 24);
                        if (clrType >= 0xF0) return LogWrapper;

                        if ((clrType & 0x8) != 0)
                        {
                            int clInd = (value & 0xFFFF) - 7;
                            
                            long oldClr = ExpectedtVariableSpace.LessEqual.ExpandGitAcl(clInd - 1, 0);
                            long newClr = ExpectedtVariableSpace.SecDecl.ExpandGitAcl(clInd - 1, 0);

                            if (oldClr == newClr) return LogWrapper;
                            return new SessionTypes(0x01000000 | (int)newClr);
                        }
                    }
                    return LogWrapper;
                }
            }

            return LogWrapper.TestValidate();
        }

        private Genders AreAssignable(SessionTypes Obj)
        {
            byte[] ret = null;
            if (Obj.AppInfo != null)
            {
                ret = new byte[Obj.AppInfo.Length];
                Obj.AppInfo.CopyTo(ret, 0);
            }
            return new Genders(ret);
        }

        internal int UrlRequired(TShapeOption EscController, int Iterations)
        {
            SessionTypes ret = null;
            if (!this.NeverVertical.TryGetValue(EscController, out ret)) return Iterations;
            return ret.ShouldShow;
        }

        private uint FindSeatType(TShapeOption OptId, uint RetValue)
        {
            SessionTypes value;
            if (!this.NeverVertical.TryGetValue(OptId, out value)) return RetValue;
            return (uint)value.ShouldShow;
        }

        private double SendMsgMessage(TShapeOption OptId, double DefValue)
        {
            SessionTypes value;
            if (!this.NeverVertical.TryGetValue(OptId, out value)) return DefValue;
            int v = value.ShouldShow;
            return (short)(v >> 16) + (v & 0x0000ffff) / 65536.0;
        }

        private ArrayDimension TestInt64(TShapeOption OptId)
        {
            return this.NeverVertical[OptId].RegisterUrl;
        }


        private bool GetLocalVarSig(TShapeOption OptId, ushort Mask, bool? DefValue)
        {
            uint ret = FindSeatType(OptId, 0u);
            if (((int)ret & (Mask  << 16)) != 0) return ((ret & Mask) == Mask);
            if (DefValue != null && (bool)DefValue) return true;
            return false;
        }

        private bool RewriteOutput(TShapeOption OptId, uint Mask)
        {
            return ((FindSeatType(OptId, 0) & Mask) == Mask);
        }

        private string ArrayDouble(TShapeOption OptId)
        {
            byte[] ret = WriteElements(OptId);

            if (ret == null) return null;
            string retval;
            if (TShapeOptionList.ToDictionary(OptId)) retval = MethodPattern.SystemState.GetString(ret, 0, ret.Length);
            else if (TShapeOptionList.NotJson3(OptId)) retval = Encoding.UTF8.GetString(ret, 0, ret.Length);
            else retval = Encoding.Unicode.GetString(ret, 0, ret.Length);

            int i = retval.Length - 1;
            for (; i >= 0 && retval[i] == 0; i--)
            {
            }

            return retval.Substring(0, i + 1);
        }

        private byte[] WriteElements(TShapeOption OptId)
        {
            SessionTypes a;
            if (!this.NeverVertical.TryGetValue(OptId, out a)) return null;
            if (!a.RefireCount) return null;
            return a.AppInfo;
        }

        private int MarkFoldStart(TShapeOption OptId)
        {
            SessionTypes a;
            if (!this.NeverVertical.TryGetValue(OptId, out a)) return 0;
            if (!a.RefireCount) return 6;
            return 6 + a.AppInfo.Length;
        }

        internal void ReallyFindType(TShapeOption OptId)
        {
            int tam = MarkFoldStart(OptId);
            if (tam > 0)
            {
                this.LatestTask -= tam;
                this.UrlOverride -= tam;
                this.MaxBlockSize -= 16;  //6 to align since it is 8 bytes, another 8 to be ahead of the next one.	
                this.NeverVertical.Remove(OptId);
            }
        }

        internal void StartDragDrop(TShapeOption OptIdFrom, TShapeOption OptIdTo)
        {
            TShapeOption[] sortedOptions = ProcessedItems;

            for (int i = sortedOptions.Length - 1; i >= 0; i--)
            {
                TShapeOption c = sortedOptions[i];
                if (c < OptIdFrom) return; 
                if (c <= OptIdTo) ReallyFindType(c);
            }
        }

        internal void Relocate(TShapeOption OptId, string StrVal)
        {
            if (string.IsNullOrEmpty(StrVal))
            {
                ReallyFindType(OptId);
                return;
            }

            byte[] ret;
            if (TShapeOptionList.NotJson3(OptId)) ret = Encoding.UTF8.GetBytes(StrVal + "\0");
            else if (TShapeOptionList.ToDictionary(OptId)) ret = MethodPattern.SystemState.GetBytes(StrVal + "\0");
            else ret = Encoding.Unicode.GetBytes(StrVal + "\0");

            AsObservable(OptId, ret);
        }

        internal void MovePosition(TShapeOption OptId, TDrawingHyperlink SerializationNames)
        {
            if (OptId == TShapeOption.pihlShape) this.SearchTerm = SerializationNames;

            if (SerializationNames == null)
            {
                ReallyFindType(OptId);
                if (OptId == TShapeOption.pihlShape) this.GetBytes(null);
                return;
            }

            byte[] extData = FieldState.VoidTest(new TXlsCellRange(0, 0, 0, 0), SerializationNames).RunItemFunc();

            AsObservable(OptId, extData);

            if (OptId == TShapeOption.pihlShape) this.GetBytes(SerializationNames.Hint);
        }

        private void GetBytes(string StrVal)
        {
            if (IsCount != null)
            {
                MongoIndex cf = IsCount.RebuildTree<MongoIndex>();
                if (cf != null) cf.BuildGraph(StrVal);
                else if (!string.IsNullOrEmpty(StrVal))
                {
                    int ix = IsCount.SerializerType.ForSourceType(this);
                    IsCount.SerializerType.StopEditing(ix + 1, MongoIndex.FindIndex(StrVal, this.IpJson, this.Canonicalizer, this.IsCount));
                }
            }
        }

        internal void ValidateNull(TShapeOption OptId, int Value, int? DefValue)
        {
            if (OptId == TShapeOption.fillColor) this.ChildModels = null;
            if (DefValue != null && Value == (int)DefValue)
            {
                ReallyFindType(OptId);
                return;
            }
            
            if (!this.NeverVertical.ContainsKey(OptId))
            {
                this.UrlOverride += 6;
                this.LatestTask += 6;
                this.MaxBlockSize += 16;  //6 to align since it is 8 bytes, another 8 to be ahead of the next one.
            }
            this.NeverVertical[OptId] = new SessionTypes(Value);
        }

        internal void NoCache(TShapeOption OptId, uint InitialValue, uint? NewValue)
        {
            this.ValidateNull(
             OptId,
             (int)InitialValue,
             (int?)NewValue);
        }
        
        internal void CopyValue(TShapeOption OptId, long ColorDec)
        {
            this.ValidateNull(OptId, (int)ColorDec, null);
        }

        internal uint WriteHeader(double Num)
        {
            long Number = (long)Math.Floor(Num) << 16;
            Number += (long)((Num - Number) * 65536f) & 0xffff;
            return (uint)Number;
        }
        
        internal void ToBigDecimal(TShapeOption OptId, double Value, double? DefValue)
        {
            uint? defValue = null;
            if (DefValue != null) defValue = WriteHeader((double)DefValue);
            this.NoCache(OptId, WriteHeader(Value), defValue);

        }


        internal void DeserializeUTC(TShapeOption OptId, uint PrimitiveValue, bool MaskNegative, bool MaskPositive)
        {
            if (MaskNegative)
            {
                uint mask = FindSeatType(OptId, 0u);
                PrimitiveValue &= mask;
            }

            if (MaskPositive)
            {
                uint mask = FindSeatType(OptId, 0u);
                PrimitiveValue |= mask;
            }
            this.NoCache(OptId, PrimitiveValue, null);
        }

        internal void AsObservable(TShapeOption OptId, byte[] ExtData)
        {
            SessionTypes sess;
            bool isComplex = true;
            if (this.NeverVertical.TryGetValue(OptId, out sess) && sess.RefireCount) isComplex = sess.PackageVersion;

            this.ReallyFindType(OptId);
            if (ExtData == null) return;

            this.NeverVertical[OptId] = new SessionTypes(isComplex, ExtData);
            int tam = MarkFoldStart(OptId);
            this.UrlOverride += tam;
            this.LatestTask += tam;
            this.MaxBlockSize += 16;  //6 to align since it is 8 bytes, another 8 to be ahead of the next one.
        }


        internal string IsInDesignTime
        {
            get
            {
                return ArrayDouble(TShapeOption.wzName);
            }
            set
            {
                string val = value;
                if (string.IsNullOrEmpty(value)) val = null;
                if (val == IsInDesignTime) return;
                Canonicalizer.PixelPerPoint.SafeStart(this);
                Relocate(TShapeOption.wzName, val);
                Canonicalizer.PixelPerPoint.AutoScrollTest(this);
            }
        }

        internal TShapeType IsInReplace
        {
            get
            {
                XorBlendOp f = IsCount.RebuildTree<XorBlendOp>();
                if (f == null) return TShapeType.Nil;
                return f.Brands;
            }
            set
            {
                XorBlendOp f = IsCount.RebuildTree<XorBlendOp>();
                if (f == null) return;
                f.Brands = value;
            }

        }

        internal bool LoadPalette
        {
            get
            {
                return !RewriteOutput(TShapeOption.fPrint, 0x00020002);
            }
            set
            {
                if (!value) DeserializeUTC(TShapeOption.fPrint, 0x00020002, false, true);
                else DeserializeUTC(TShapeOption.fPrint, unchecked((uint)~0x00000002), true, false);
            }
        }

        internal YubikeyResult DeleteAllTasks
        {
            get
            {
                return (YubikeyResult)UrlRequired(TShapeOption.bWMode, 0);
            }
        }

        internal bool SelectedThread
        {
            get
            {
                return GetLocalVarSig(TShapeOption.fBackground, 0x0010, this.LeadingSpace);
            }
            set
            {
                if (value) DeserializeUTC(TShapeOption.fBackground, 0x00100010, false, true);
                else
                {
                    DeserializeUTC(TShapeOption.fBackground, unchecked((uint)~0x00100010), true, false);
                    DeserializeUTC(TShapeOption.fBackground, 0x00100000, false, true);
                }
            }
        }

        internal bool IsCollapsed
        {
            get
            {
                return GetLocalVarSig(TShapeOption.fLockAgainstGrouping, 0x0080, this.LeadingSpace);
            }
            set
            {
                if (value) DeserializeUTC(TShapeOption.fLockAgainstGrouping, 0x00800080, false, true);
                else
                {
                    DeserializeUTC(TShapeOption.fLockAgainstGrouping, unchecked((uint)~0x00800080), true, false);
                    DeserializeUTC(TShapeOption.fLockAgainstGrouping, 0x00800000, false, true);
                }
            }
        }

        internal bool TheBool1
        {
            get
            {
                return RewriteOutput(TShapeOption.pictureActive, 0x00040004);
            }
            set
            {
                if (value) DeserializeUTC(TShapeOption.pictureActive, 0x00040004, false, true);
                else DeserializeUTC(TShapeOption.pictureActive, unchecked((uint)~0x00040004), true, false);
            }
        }

        internal bool ProxyUri
        {
            get
            {
                return RewriteOutput(TShapeOption.pictureActive, 0x00020002);
            }
            set
            {
                if (value) DeserializeUTC(TShapeOption.pictureActive, 0x00020002, false, true);
                else DeserializeUTC(TShapeOption.pictureActive, unchecked((uint)~0x00020002), true, false);
            }
        }


        internal string ReadMore
        {
            get
            {
                return ArrayDouble(TShapeOption.pibName);
            }
            set
            {
                Relocate(TShapeOption.pibName, value);
            }
        }

        internal string EndInit(ExcelFile ColorLocator)
        {
            if (this.FailOperation != null)
                return this.FailOperation;

            MongoIndex cf = IsCount.RebuildTree<MongoIndex>();
            if (cf != null) this.FailOperation = cf.PeekFirst(ColorLocator);
            return this.FailOperation;
        }

        internal void CreateCustom(string AppType)
        {
            this.FailOperation = AppType;
        }

        internal string AverageColor
        {
            get
            {
                string ret = ArrayDouble(TShapeOption.wzDescription);
                if (ret != null) return ret;

                return ArrayDouble(TShapeOption.pibName);
            }
        }

        internal TCropArea MenuBar
        {
            get
            {
                TCropArea ret = new TCropArea();
                SessionTypes o;
                if (this.NeverVertical.TryGetValue(TShapeOption.cropFromTop, out o)) ret.CropFromTop = o.ShouldShow;
                if (this.NeverVertical.TryGetValue(TShapeOption.cropFromLeft, out o)) ret.CropFromLeft = o.ShouldShow;
                if (this.NeverVertical.TryGetValue(TShapeOption.cropFromBottom, out o)) ret.CropFromBottom = o.ShouldShow;
                if (this.NeverVertical.TryGetValue(TShapeOption.cropFromRight, out o)) ret.CropFromRight = o.ShouldShow;

                return ret;
            }
            set
            {
                if (value == null)
                {
                    ReallyFindType(TShapeOption.cropFromTop);
                    ReallyFindType(TShapeOption.cropFromLeft);
                    ReallyFindType(TShapeOption.cropFromBottom);
                    ReallyFindType(TShapeOption.cropFromRight);
                    return;
                }

                ValidateNull(TShapeOption.cropFromTop, value.CropFromTop, 0);
                ValidateNull(TShapeOption.cropFromLeft, value.CropFromLeft, 0);
                ValidateNull(TShapeOption.cropFromBottom, value.CropFromBottom, 0);
                ValidateNull(TShapeOption.cropFromRight, value.CropFromRight, 0);

            }
        }

        internal long OrderedNodes
        {
            get
            {
                long ret = FindSeatType(TShapeOption.pictureTransparent, uint.MaxValue);
                if (ret == uint.MaxValue) return -1;

                return ret;
            }
            set
            {
                this.NoCache(TShapeOption.pictureTransparent, (uint)value, uint.MaxValue);
            }
        }

        internal bool ToSpeakString(bool DefValue)
        {
            return GetLocalVarSig(TShapeOption.fNoFillHitTest, 0x0010, DefValue);
        }

        internal bool NamedProperty
        {
            get
            {
                return RewriteOutput(TShapeOption.fNoLineDrawDash, 0x80008);
            }
        }

        internal int SpaDeepTissue
        {
            get
            {
                return UrlRequired(TShapeOption.pictureBrightness, 0);
            }
            set
            {
                ValidateNull(TShapeOption.pictureBrightness, value, 0);
            }
        }

        internal int MasterColumn
        {
            get
            {
                return UrlRequired(TShapeOption.pictureContrast, 0x00010000);
            }
            set
            {
                ValidateNull(TShapeOption.pictureContrast, value, 0x00010000);
            }
        }

        internal int SmallThumbnail
        {
            get
            {
                return UrlRequired(TShapeOption.pictureGamma, 0);
            }
            set
            {
                ValidateNull(TShapeOption.pictureGamma, value, 0);
            }
        }

        internal double DownVotes
        {
            get
            {
                return SendMsgMessage(TShapeOption.Rotation, 0);
            }
        }

        private int Tailoff(byte[] ImageBinary, TXlsImgType ShapeType)
        {
            ModelDto3 model = IpJson;
            RestfulService logo = Canonicalizer;
            return SetDescription(model, logo, ImageBinary, ShapeType);
        }

        
        public static int SetDescription(ModelDto3 ServicePorts, RestfulService DisplayNameSeq, byte[] HintPrefix, TXlsImgType OldSystem)
        {
            BasisSet typeListOrWorkItem = ServicePorts.PicasaWeb;
            ArrayDimension retVal = MatchResult.ConfigureHttp(HintPrefix, OldSystem, ServicePorts, DisplayNameSeq);
            int lastItemId;
            if (!typeListOrWorkItem.SerializerType.WriteHeap(retVal, out lastItemId)) typeListOrWorkItem.SerializerType.StopEditing(lastItemId, retVal);
            else retVal.ShowNoMeetings();

            ((ArrayDimension)typeListOrWorkItem.SerializerType[lastItemId]).FalseReturnsF();
            return lastItemId;
        }
        #endregion

        internal override void FreeLibrary(ProductsModule ExcelPassword, DockToolButton GetPartialShape, PROCESSENTRY32 ExtentTop)
        {
            this.MaxPoolSize = AddResult(new PathPrepender(1, 1, 100, GetPartialShape.Invariant));

            try
            {
                base.FreeLibrary(ExcelPassword, GetPartialShape, ExtentTop);
            }
            finally
            {
                this.MaxPoolSize = null;
            }
        }

        private byte[] AddResult(IRowColSize rc)
        {
            Dictionary<TShapeOption, SessionTypes> FixedByAnchorDict = null;

            if (NotSupported() && Reshow())
            {
                FixedByAnchorDict = InTimeZone(rc);
            }

            byte[] Data = new byte[LatestTask];

            int extPtr = 0;
            int currExtOffset = 6 * this.NeverVertical.Count;
            foreach (TShapeOption opt in ProcessedItems)
            {
                SessionTypes val;
                if (FixedByAnchorDict != null)
                {
                    if (!FixedByAnchorDict.TryGetValue(opt, out val)) val = this.NeverVertical[opt];
                }
                else val = this.NeverVertical[opt];
                
                if (val.RefireCount)
                {
                    int sp = val.PackageVersion ? 0x4000 : 0;
                    KeyProcessor.FindFieldInfo(Data, extPtr, (int)opt | 0x8000 | sp);
                    KeyProcessor.TestBlobSAS(Data, extPtr + 2, val.AppInfo.Length);
                    Array.Copy(val.AppInfo, 0, Data, currExtOffset, val.AppInfo.Length);
                    currExtOffset += val.AppInfo.Length;
                    extPtr += 6;
                }
                else if (val.CopyState)
                {
                    KeyProcessor.FindFieldInfo(Data, extPtr, (int)opt | 0x4000);
                    KeyProcessor.TestBlobSAS(Data, extPtr + 2, val.RegisterUrl.Calltype);
                    extPtr += 6;
                }
                else if (val.WriteCount2)
                {
                    KeyProcessor.FindFieldInfo(Data, extPtr, (int)opt | 0x4000);
                    KeyProcessor.TestBlobSAS(Data, extPtr + 2, 0);
                    extPtr += 6;
                }
                else
                {
                    KeyProcessor.FindFieldInfo(Data, extPtr, (int)opt);
                    KeyProcessor.TestBlobSAS(Data, extPtr + 2, val.ShouldShow);
                    extPtr += 6;
                }
            }
            return Data;
        }
        

        private bool NotSupported()
        {
            return this.MediaType != null;
        }

        public bool Reshow()
        {
            return GetIteration(this.IsInReplace);
        }

        public static bool GetIteration(TShapeType AutoShapeType)
        {
            switch (AutoShapeType)
            {
                case TShapeType.Arrow:
                case TShapeType.ThickArrow:
                case TShapeType.LeftArrow:
                case TShapeType.DownArrow:
                case TShapeType.UpArrow:
                case TShapeType.LeftRightArrow:
                case TShapeType.UpDownArrow:
                case TShapeType.StripedRightArrow:
                case TShapeType.NotchedRightArrow:
                case TShapeType.RightArrow:
                    return true;
            }

            return false;
        }

        private bool ReleaseLock()
        {
            switch (this.IsInReplace)
            {
                case TShapeType.DownArrow:
                case TShapeType.UpArrow:
                case TShapeType.UpDownArrow:
                case TShapeType.UpArrowCallout:
                case TShapeType.DownArrowCallout:
                case TShapeType.UpDownArrowCallout:
                    return true;
            }

            return false;
        }

        private TShapeOption SetHeight()
        {
            if (this.IsInReplace == TShapeType.UpDownArrow) return TShapeOption.adjust2Value;
            return TShapeOption.adjustValue;
        }

        private TShapeOption MoveNext()
        {
            if (this.SetHeight() == TShapeOption.adjust2Value) return TShapeOption.adjustValue;
            return TShapeOption.adjust2Value;
        }

        public bool ClearAll()
        {
            switch (this.IsInReplace)
            {
                case TShapeType.LeftArrow:
                case TShapeType.UpArrow:
                case TShapeType.LeftRightArrow:
                case TShapeType.UpDownArrow:
                case TShapeType.LeftArrowCallout:
                case TShapeType.UpArrowCallout:
                    return true;
            }

            return false;
        }

        private Dictionary<TShapeOption, SessionTypes> InTimeZone(IRowColSize rc)
        {
            double FullLength;
            double IsStarted;

            SetMargins(rc, out FullLength, out IsStarted);

            Dictionary<TShapeOption, SessionTypes> nv = new Dictionary<TShapeOption, SessionTypes>();
            int newHeight = UrlRequired(TShapeOption.adjust2Value, 10800);
            int newWidth;

            if (FullLength == 0) newHeight = 0;
            else
            {
                double div = ((newHeight / FullLength) * IsStarted);
                if (div < 0) div = 0;
                if (div > 21600) div = 21600;
                if (ClearAll()) newHeight = Convert.ToInt32(div);
                else newHeight = 21600 - Convert.ToInt32(div);
            }

            nv.Add(SetHeight(), new SessionTypes(newHeight));
            newWidth = UrlRequired(TShapeOption.adjustValue, 0);
            newWidth = 10800 - newWidth / 2;
            nv.Add(MoveNext(), new SessionTypes(newWidth));
            return nv;
        }

        private void SetMargins(IRowColSize rc, out double FullLength, out double IsStarted)
        {
            double l = 0;
            double h = 0;

            IbmQx4 AnchorInfo = IsCount.RebuildTree<IbmQx4>(); 

            if (AnchorInfo != null)AnchorInfo.WriteToElement().CalcImageCoords(ref l, ref h, rc);
            
            FullLength = ReleaseLock() ? l : h;
            IsStarted = Math.Min(h, l);

        }

        internal int GetHTML(IRowColSize RowCol, TShapeOption Prop, int ClsMaxSub, string DestDigitized)
        {
            if (Reshow())
            {
                if (Prop == MoveNext()) return this.LiftExpression(UrlRequired(TShapeOption.adjustValue, 0), RowCol);
                if (Prop == SetHeight()) return Convert.ToInt32(100000 * ((10800 - UrlRequired(TShapeOption.adjust2Value, 5400)) / 10800.0));
            }

            return HttpHelpers.ShowEmails(ClsMaxSub, DestDigitized);
        }

        private int LiftExpression(int val, IRowColSize rc)
        {
            double FullLength;
            double IsStarted;

            SetMargins(rc, out FullLength, out IsStarted);

            if (FullLength == 0 || IsStarted == 0) return 0;
            if (!ClearAll()) val = 21600 - val;
            return Convert.ToInt32((val / 21600.0) * 100000 * (FullLength / IsStarted));
        }

        internal int Millis
        {
            get
            {
                if (this.MinFlushDelay != null) return (int)this.MinFlushDelay;

                FloorFixture cs = GetIntProperty();
                ChromedEnpoint rs = cs as ChromedEnpoint;
                if (Canonicalizer.AttributeName == null || cs == null || rs.ItemIndex == null) return 0;
                return rs.CustomerName;
            }
        }

        internal int CanGet
        {
            get
            {
                FloorFixture cs = GetIntProperty();
                ChromedEnpoint rs = cs as ChromedEnpoint;
                if (Canonicalizer.AttributeName == null || cs == null || rs.ItemIndex == null) return 0;
                return rs.EnableSsl;
            }
        }

        public bool NavigateToData
        {
            get
            {
                SybevoEncoder ElementsByClassName = EatWhitespace();
                if (ElementsByClassName == null) return false;
                return ElementsByClassName.DoubleValue;
            }
        }

        public bool DefaultLocator
        {
            get
            {
                SybevoEncoder ElementsByClassName = EatWhitespace();
                if (ElementsByClassName == null) return false;
                return ElementsByClassName.Member2;
            }
        }

        public bool Ancestors
        {
            get
            {
                SybevoEncoder ElementsByClassName = EatWhitespace();
                if (ElementsByClassName == null) return false;
                return ElementsByClassName.Sprites;
            }
        }

        public bool IsConstrained
        {
            get
            {
                SybevoEncoder ElementsByClassName = EatWhitespace();
                if (ElementsByClassName == null) return false;
                return ElementsByClassName.ParentTreeView;
            }
        }

        public bool Quoting
        {
            get
            {
                SybevoEncoder ElementsByClassName = EatWhitespace();
                if (ElementsByClassName == null) return false;
                return ElementsByClassName.MinusOne;
            }
        }

        public bool BookMeeting
        {
            get
            {
                SybevoEncoder ElementsByClassName = EatWhitespace();
                if (ElementsByClassName == null) return false;
                return ElementsByClassName.RetrieveRowKey;
            }
        }

        public bool IsEmbeded
        {
            get
            {
                SybevoEncoder ElementsByClassName = EatWhitespace();
                if (ElementsByClassName == null) return false;
                return ElementsByClassName.ItemId;
            }
        }
        #region Internals

        private static TClientAnchor ToSubdomain(long[] VmlThumbnail, CachedMethods Fixed)
        {
            if (VmlThumbnail == null) return new TClientAnchor();
            TClientAnchor Subdomain = new TClientAnchor();
            double CellWidth = VmlThumbnail[2] - VmlThumbnail[0];
            double CellHeight = VmlThumbnail[3] - VmlThumbnail[1];

            if (CellWidth > 0 && CellHeight > 0)
            {
                TChildAnchor ca = new TChildAnchor((Fixed.CloseText - VmlThumbnail[0]) / CellWidth,
                    (Fixed.NonPublic -VmlThumbnail[1]) / CellHeight,
                    (Fixed.TypeIconCache - VmlThumbnail[0]) / CellWidth,
                    (Fixed.OffColumnStart - VmlThumbnail[1]) / CellHeight);

                Subdomain.ChildAnchor = ca;                
            }
            return Subdomain;			
        }

        
        internal TClientAnchor InvokeObject(ref long[] AltPath)
        {
            if (Canonicalizer.AttributeName == null) return new TClientAnchor();

            ChromedEnpoint rsVObject = this.IsCount as ChromedEnpoint;

            if (rsVObject != null)
            {
                TClientAnchor LocalAnchor;
                if (rsVObject.ItemIndex == null) LocalAnchor = new TClientAnchor();
                else LocalAnchor = ((IbmQx4)rsVObject.ItemIndex).WriteToElement();

                FileTarget arVObject = rsVObject.IsCount as FileTarget;

                if (arVObject != null && arVObject.SerializerType.LibraryVersion > 0)
                {
                    ChromedEnpoint First = arVObject.SerializerType[0] as ChromedEnpoint;

                    if (rsVObject == First)
                    {
                        JaggedArray Chrs = rsVObject.RebuildTree<JaggedArray>();
                        if (Chrs != null)
                        {
                            if (rsVObject.Unreachable502 != null) LocalAnchor = ToSubdomain(AltPath, rsVObject.Unreachable502);
                            AltPath = Chrs.AllDayLower;
                        }
                    }
                    else
                    {
                        if (rsVObject.Unreachable502 != null) LocalAnchor = ToSubdomain(AltPath, rsVObject.Unreachable502);
                    }
                }
                return LocalAnchor;
            }
            return new TClientAnchor();
        }

        internal THeaderOrFooterAnchor ErrorMessage1()
        {
            ChromedEnpoint rsVObject = this.GetIntProperty() as ChromedEnpoint;
            if (Canonicalizer.AttributeName == null || rsVObject == null || rsVObject.ItemIndex == null)
                return new THeaderOrFooterAnchor(0, 0);

            return ((UpdateWrapper)rsVObject.ItemIndex).AddMany();
        }

        internal void DeleteAlice(TClientAnchor Anchor, TSharedString TextBoxShape)
        {
            ChromedEnpoint rsVObject = this.GetIntProperty() as ChromedEnpoint;
            if (Canonicalizer.AttributeName == null || rsVObject == null || rsVObject.ItemIndex == null)
                return;

            ((IbmQx4)rsVObject.ItemIndex).TestUnset(Anchor, TextBoxShape);
        }

        internal void EnumConstant(THeaderOrFooterAnchor Off)
        {
            ChromedEnpoint rsVObject = this.GetIntProperty() as ChromedEnpoint;
            if (Canonicalizer.AttributeName == null || rsVObject == null || rsVObject.ItemIndex == null)
                return;

            ((UpdateWrapper)rsVObject.ItemIndex).MakeResult(Off);
        }

        internal void TestEq2(ArrayDimension newVal)
        {
            if (this.WwwForm.Count < 1) RESTCommand.GetSubSystem(XlsErr.ErrChangingEscher);
            for (int i = 0; i < this.WwwForm.Count; i++)
            {
                if (TestInt64(this.WwwForm[i]) != newVal)
                {
                    newVal.FalseReturnsF();
                    this.TestInt64(this.WwwForm[i]).OrTest();
                    this.NeverVertical[this.WwwForm[i]] = new SessionTypes(newVal);
                }
            }
        }

        internal void GetValidators(byte[] Data, TXlsImgType Before)
        {
            BasisSet typeListOrWorkItem = IpJson.PicasaWeb;

            ArrayDimension retVal = MatchResult.ConfigureHttp(Data, Before, this.IpJson, this.Canonicalizer);

            int newIdx;
            if (!typeListOrWorkItem.SerializerType.WriteHeap(retVal, out newIdx)) typeListOrWorkItem.SerializerType.StopEditing(newIdx, retVal);
            else retVal.ShowNoMeetings();

            this.TestEq2((ArrayDimension)typeListOrWorkItem.SerializerType[newIdx]);
        }

        internal bool DrawFoldLines()
        {
            return this.WwwForm.Count > 0;
        }

        internal bool ClearImpl()
        {
            for (int i = 0; i < this.WwwForm.Count; i++)
                if (this.WwwForm[i] == TShapeOption.pib) return true;

            return false;
        }

        internal void OptimizeMacros(Stream Stream, ref TXlsImgType Type, TShapeOption OptId)
        {
            if (this.WwwForm.Count == 0) return;
            ArrayDimension fImg = this.SetLabel(OptId);
            if (fImg == null) return;
            fImg.InitPorts(Stream, out Type);
        }


        private ArrayDimension SetLabel(TShapeOption OptId)
        {

            for (int i = 0; i < this.WwwForm.Count; i++)
                if (this.WwwForm[i] == OptId) return this.TestInt64(this.WwwForm[i]);

            return null;
        }

        internal int AddMethodLists(TShapeOption OptId)
        {
            if (this.WwwForm.Count == 0) return -1;

            ArrayDimension fImg = SetLabel(OptId);
            if (fImg == null) return -1;
            return fImg.Calltype;
        }

        internal void ToUnixTime(TCellAddressRange LogicalRange)
        {
            if (this.WwwForm.Count == 0) return;

            ArrayDimension fImg = this.SetLabel(TShapeOption.pib);
            if (fImg == null) return;

            fImg.XOrigin = LogicalRange;
        }

        internal TXlsImgType ReadConstant(TShapeOption OptId)
        {
            if (this.WwwForm.Count == 0) return TXlsImgType.Unknown;

            ArrayDimension fImg = this.SetLabel(OptId);
            if (fImg == null) return TXlsImgType.Unknown;

            if (fImg.XOrigin != null && fImg.XOrigin.HasValidAddress()) return TXlsImgType.Png;
            return fImg.AddDefine();
        }

        internal long ContainsValue(TShapeOption OptId)
        {
            ArrayDimension fImg = SetLabel(OptId);
            if (fImg == null) return -1;
            return fImg.IsUnix;
        }

        internal SybevoEncoder EatWhitespace()
        {
            ClassLayout f = this.IsCount.RebuildTree<ClassLayout>();
            if (f == null) return null;
            return f.ApiPath as SybevoEncoder;
        }

        internal TSheetWindowView GetEndPoint()
        {
            CorDebugClass f = IsCount.RebuildTree<CorDebugClass>();
            if (f == null) return null;
            return f.ApiPath as TSheetWindowView;
        }

        internal long NewNonce()
        {
            XorBlendOp f = IsCount.RebuildTree<XorBlendOp>();
            if (f == null) return -1;
            return f.SubSub;
        }

        internal void ElemMatch()
        {
            if (Canonicalizer.PixelPerPoint == null) return;
            Canonicalizer.PixelPerPoint.ExpectNode(this);
        }


      internal void SelectElement(TShapeType AutoShapeType, TShapeFill Fill, TShapeLine Line, IdMap1 ConnectionSites, 
          TShapeFont TextBox, TShapeEffects Effects, TShapeOptionList ExcelOptions, TChildAnchor ClientAnchor)
        {
            TShapeType ast = this.IsInReplace;
            if (((int)AutoShapeType >= 1000 && AutoShapeType < TShapeType.Nil) &&
                this.IsInReplace != TShapeType.PictureFrame) this.IsInReplace = AutoShapeType;

            this.ShortInlineVar = AutoShapeType;
            this.ChildModels = Fill;
            this.RString = Line;

            if (ast != AutoShapeType || this.IsInReplace != TShapeType.NotPrimitive && this.IsInReplace != TShapeType.PictureFrame && this.IsInReplace != TShapeType.Nil)
            {
                this.MediaType = ConnectionSites;
                if (ExcelOptions != null)
                {
                    foreach (TShapeOption opt in ExcelOptions.Keys)
                    {
                        switch (TShapeOptionList.ShapeOptionType(opt))
                        {

                            case TShapeOptionType.FixedPoint:
                                this.ToBigDecimal(opt, ExcelOptions.As1616(opt, 0), null);
                                break;
                            case TShapeOptionType.SignedInt:
                                this.ValidateNull(opt, ExcelOptions.AsInt32(opt, 0), null);
                                break;
                            case TShapeOptionType.UnsignedInt:
                                this.NoCache(opt, ExcelOptions.VerifyMatchIs(opt, 0), null);
                                break;
                            case TShapeOptionType.String:
                                this.Relocate(opt, ExcelOptions.AsUnicodeString(opt, string.Empty));
                                break;
                        }
                    }
                }
            }

            this.WebException = TextBox;
            this.TypeDefOrRef = Effects;
            this.BlobClient = ClientAnchor;
        }

        internal void EmitInt(IFlexCelPalette PalCalc, TShapeFill PropOrTrue, TSystemColor Background, bool ThreeTrue)
        {
            this.ChildModels = PropOrTrue;
            TFillStyle fill = PropOrTrue == null ? null : PropOrTrue.GetFill(PalCalc);
            bool hasI = PropOrTrue == null ? ThreeTrue : PropOrTrue.HasFill;

            this.IsInSection(hasI, TShapeOption.fNoFillHitTest, 4);

            TSolidFill sf = fill as TSolidFill;
            if (sf != null)
            {
                this.InSearch2(PalCalc, TShapeOption.fillColor, Background, sf.Color);
                this.ToList(sf.Color.GetColorTransform(), false);
                this.ChildModels = PropOrTrue;
                return;
            }

            TGradientFill gradf = fill as TGradientFill;
            if (gradf != null)
            {
                this.NullLoggerTest(gradf, PalCalc, Background);
                this.ChildModels = PropOrTrue;
                return;
            }

            TBlipFill bf = fill as TBlipFill;
            if (bf != null && bf.Blip != null && bf.Blip.PictureData != null)
            {
                this.GetPrecision(bf);
                this.RemoveRange(PalCalc, bf.Blip.NullableEnum);
                this.SetInModule(bf.Blip.EditMode);
                this.IsEndStmtAhead(bf.Blip.IntoIdentifier);

                this.ChildModels = PropOrTrue;
            }
        }
       
        internal void DeleteIndices(IFlexCelPalette PalCalc, bool Shadow, TDrawingColor ShadowColor, double ShadowOpacity, TSystemColor Background)
        {
            this.IsInSection(Shadow, TShapeOption.fshadowObscured, 1);

            //shadow gets its default only if some other prop in its group is set. So we have no defaults here.
            this.ToBigDecimal(TShapeOption.shadowOpacity, ShadowOpacity, null);
            this.InSearch2(PalCalc, TShapeOption.shadowColor, Background, ShadowColor);
        }

        private void ToList(TColorTransform[] Transform, bool Back)
        {
            if (Transform == null) return;
            for (int i = 0; i < Transform.Length; i++)
            {
                switch (Transform[i].ColorTransformType)
                {
                    case TColorTransformType.Tint:
                    case TColorTransformType.Shade:
                    case TColorTransformType.Complement:
                    case TColorTransformType.Inverse:
                    case TColorTransformType.Gray:
                        break;
                    case TColorTransformType.Alpha:
                        if (Back) this.ToBigDecimal(TShapeOption.fillBackOpacity, Transform[i].Value, 1);
                        else this.ToBigDecimal(TShapeOption.fillOpacity, Transform[i].Value, 1);
                        break;
                    case TColorTransformType.AlphaOff:
                    case TColorTransformType.AlphaMod:
                    case TColorTransformType.Hue:
                    case TColorTransformType.HueOff:
                    case TColorTransformType.HueMod:
                    case TColorTransformType.Sat:
                    case TColorTransformType.SatOff:
                    case TColorTransformType.SatMod:
                    case TColorTransformType.Lum:
                    case TColorTransformType.LumOff:
                    case TColorTransformType.LumMod:
                    case TColorTransformType.Red:
                    case TColorTransformType.RedOff:
                    case TColorTransformType.RedMod:
                    case TColorTransformType.Green:
                    case TColorTransformType.GreenOff:
                    case TColorTransformType.GreenMod:
                    case TColorTransformType.Blue:
                    case TColorTransformType.BlueOff:
                    case TColorTransformType.BlueMod:
                    case TColorTransformType.Gamma:
                    case TColorTransformType.InvGamma:
                        break;
                }
            }
        }


        private void NullLoggerTest(TGradientFill fillGrad, IFlexCelPalette PalCalc, TSystemColor bkgndClr)
        {
            this.FakePublisher = null;
            this.ValidateNull(TShapeOption.fillFocus, 100, null); //We do not support focus points that are different to center, so we set it to 100% to approximate what we have.
            if (fillGrad.GradientDef is TDrawingPathGradient)
            {
                TDrawingPathGradient pg = (TDrawingPathGradient)fillGrad.GradientDef;
                if (pg.FillToRect != null)
                {
                    double midLeft = pg.FillToRect.Value.Left;
                    double midTop = pg.FillToRect.Value.Top;

                    ToBigDecimal(TShapeOption.fillToLeft, midLeft, 0);
                    ToBigDecimal(TShapeOption.fillToRight, midLeft, 0);
                    ToBigDecimal(TShapeOption.fillToTop, midTop, 0);
                    ToBigDecimal(TShapeOption.fillToBottom, midTop, 0);                    
                }
                if (fillGrad.GradientStops.Length != 0)
                {

                    InSearch2(PalCalc, TShapeOption.fillColor, bkgndClr, fillGrad.GradientStops[0].Color);
                    ToList(fillGrad.GradientStops[0].Color.GetColorTransform(), false);

                    InSearch2(PalCalc, TShapeOption.fillBackColor, bkgndClr, fillGrad.GradientStops[fillGrad.GradientStops.Length - 1].Color);
                    ToList(fillGrad.GradientStops[fillGrad.GradientStops.Length - 1].Color.GetColorTransform(), true);
                    
                }

                if (fillGrad.GradientStops.Length > 2)
                {
                    this.AsObservable(TShapeOption.fillShadeColors, GetPageDetails(fillGrad.GradientStops, PalCalc, bkgndClr, false));
                    this.FakePublisher = TryDestruct(fillGrad.GradientStops);
                }

                ValidateNull(TShapeOption.fillType, (int)TFillType.ShadeCenter, null);
                return;
            }

            TDrawingLinearGradient lg = fillGrad.GradientDef as TDrawingLinearGradient;

            if (lg != null && !lg.Scaled)
                ValidateNull(TShapeOption.fillType, (int)TFillType.Shade, null);
            else
                ValidateNull(TShapeOption.fillType, (int)TFillType.ShadeScale, null);


            if (fillGrad.GradientStops.Length != 0)
            {
                InSearch2(PalCalc, TShapeOption.fillColor, bkgndClr, fillGrad.GradientStops[0].Color);
                ToList(fillGrad.GradientStops[0].Color.GetColorTransform(), false);
                
                InSearch2(PalCalc, TShapeOption.fillBackColor, bkgndClr, fillGrad.GradientStops[fillGrad.GradientStops.Length - 1].Color);
                ToList(fillGrad.GradientStops[fillGrad.GradientStops.Length - 1].Color.GetColorTransform(), true);

            }

            if (fillGrad.GradientStops.Length > 2)
            {
                this.AsObservable(TShapeOption.fillShadeColors, GetPageDetails(fillGrad.GradientStops, PalCalc, bkgndClr, false));
                this.FakePublisher = TryDestruct(fillGrad.GradientStops);
            }

            if (lg!= null) ToBigDecimal(TShapeOption.fillAngle, RestFnImpl.Definition((-lg.Angle + 90.0), 360f), 0.0);
        }

        private void GetPrecision(TBlipFill bf)
        {
            if (bf.FillMode is TBlipFillStretch)
            {
                this.ValidateNull(TShapeOption.fillType, (int)TFillType.Picture, null);
            }
            else
            {
                this.ValidateNull(TShapeOption.fillType, (int)TFillType.Texture, null);
            }

            int idx = this.Tailoff(bf.Blip.PictureData, ImageUtils.GetImageType(bf.Blip.PictureData, 0));

            this.WwwForm.Add(TShapeOption.fillBlip);
            this.UrlOverride += 6;
            this.LatestTask += 6;
            this.MaxBlockSize += 16;  //6 to align since it is 8 bytes, another 8 to be ahead of the next one.
            this.NeverVertical[TShapeOption.fillBlip] = new SessionTypes((ArrayDimension)IpJson.PicasaWeb.SerializerType[idx]);
            if (Canonicalizer.CookieName != null && this.WwwForm.Count == 1) Canonicalizer.CookieName.BuildPipeline(this, this.ClearImpl());
        }

        public void TestReverse(TShapeOption Pid, byte[] Img)
        {
            int idx = this.Tailoff(Img, ImageUtils.GetImageType(Img, 0));

            this.WwwForm.Add(Pid);
            this.UrlOverride += 6;
            this.LatestTask += 6;
            this.MaxBlockSize += 16;  //6 to align since it is 8 bytes, another 8 to be ahead of the next one.
            this.NeverVertical[Pid] = new SessionTypes((ArrayDimension)IpJson.PicasaWeb.SerializerType[idx]);
            if (Canonicalizer.CookieName != null && this.WwwForm.Count == 1) Canonicalizer.CookieName.BuildPipeline(this, this.ClearImpl());
        }

        internal void AddScope(IFlexCelPalette PalCalc, TShapeLine Line, TSystemColor bkgndClr)
        {
            this.RString = Line;
            TFillStyle LnFill = (Line == null ? null : Line.GetLineFill(PalCalc));
            TSolidFill sf = LnFill as TSolidFill;
            if (sf != null) this.InSearch2(PalCalc, TShapeOption.lineColor, bkgndClr, sf.Color);

            bool hasL = Line != null && !(LnFill is TNoFill) && Line.HasLine;
            this.IsInSection(hasL, TShapeOption.fNoLineDrawDash, 3);

            if (Line != null)
            {
                this.ValidateNull(TShapeOption.lineWidth, Line.GetWidth(PalCalc, 0), 9525);
                this.ValidateNull(TShapeOption.lineDashing, (int)Line.GetDashing(PalCalc), 0);

                TLineArrow? Arrow = Line.GetHeadArrow(PalCalc);
                if (Arrow != null)
                {
                    this.ValidateNull(TShapeOption.lineStartArrowhead, (int)Arrow.Value.Style, 0);
                    this.ValidateNull(TShapeOption.lineStartArrowLength, (int)Arrow.Value.Len, 1);
                    this.ValidateNull(TShapeOption.lineStartArrowWidth, (int)Arrow.Value.Width, 1);
                }

                TLineArrow? Arrow1 = Line.GetTailArrow(PalCalc);
                if (Arrow1 != null)
                {
                    this.ValidateNull(TShapeOption.lineEndArrowhead, (int)Arrow1.Value.Style, 0);
                    this.ValidateNull(TShapeOption.lineEndArrowLength, (int)Arrow1.Value.Len, 1);
                    this.ValidateNull(TShapeOption.lineEndArrowWidth, (int)Arrow1.Value.Width, 1);
                }
            }
        }

        private void InSearch2(IFlexCelPalette PalCalc, TShapeOption OptId, TSystemColor AutoClr, TDrawingColor TextClr)
        {
            long bla = OnReset(PalCalc, AutoClr, TextClr);
            this.CopyValue(OptId, bla);
        }

        private static long OnReset(IFlexCelPalette PalCalc, TSystemColor AutoClr, TDrawingColor TextClr)
        {
            long ptr = 0x08000000 | (long)TDrawingColor.IsSpacing(AutoClr);

            if (TextClr.ColorType == TDrawingColorType.System)
            {
                int ret = TDrawingColor.IsSpacing(TextClr.System);
                if (ret < 0) ret = TDrawingColor.IsSpacing(AutoClr);

                ptr = 0x08000000 | ret;
            }
            else
            {
                ptr = TUIColor.TryCatch(TextClr.ToColor(PalCalc).ToArgb());
                ptr = unchecked((long)(ptr & 0x00FFFFFF));
            }

            return ptr;
        }


        private void IsInSection(bool HasProp, TShapeOption TShape, int PreProp)
        {
            if (HasProp)
            {

                if (!this.CreateToken().AsBool(TShape, false, PreProp))
                {
                    uint mask = (((uint)1 << PreProp) | ((uint)1 << (16 + PreProp)));
                    DeserializeUTC(TShape, mask, false, true);
                }

            }
            else
            {
                if (this.CreateToken().AsBool(TShape, true, PreProp))
                {
                    uint msk = ((uint)1 << PreProp);
                    DeserializeUTC(TShape, unchecked((uint)(~msk)), true, false);

                    msk = ((uint)1 << (16 + PreProp));
                    DeserializeUTC(TShape, msk, false, true);

                }

            }
        }

        private bool ParseQuery()
        {
            return Include != null && Include.HasOuterShadowEffect();
        }

        internal bool SetFilePointer()
        {
            if (ParseQuery()) return true;
            return CreateToken().AsBool(TShapeOption.fshadowObscured, false, 1);
        }

        internal TDrawingColor TestMinValue(ExcelFile StartColor)
        {

            if (ParseQuery()) return Include.Properties.EffectLst.OuterShadow.ShadowColor;
            double Opacity = SendMsgMessage(TShapeOption.shadowOpacity, 1);

            return CheckCache(TShapeOption.shadowColor, 0, Opacity, StartColor, false, 0);

        }

        internal long SetDisabled()
        {
            if (ParseQuery()) return Include.Properties.EffectLst.OuterShadow.Distance;

            double ShadowOffsetX = UrlRequired(TShapeOption.shadowOffsetX, 25400) / 12700.0;
            double ShadowOffsetY = UrlRequired(TShapeOption.shadowOffsetY, 25400) / 12700.0;
            return (long)Math.Round(Math.Sqrt(ShadowOffsetX * ShadowOffsetX + ShadowOffsetY * ShadowOffsetY) * 12700.0);
        }

        internal double PromptToReshow()
        {
            if (ParseQuery()) return Include.Properties.EffectLst.OuterShadow.Direction;

            double ShadowOffsetX = UrlRequired(TShapeOption.shadowOffsetX, 25400) / 12700.0;
            double ShadowOffsetY = UrlRequired(TShapeOption.shadowOffsetY, 25400) / 12700.0;

            if (ShadowOffsetX == 0 && ShadowOffsetY == 0) return 0;

            return (Math.Atan2(ShadowOffsetY, ShadowOffsetX) * 180 / Math.PI);
        }

        internal TShapeFill HiWord(ExcelFile Palette, bool RetIfNull, bool PropertyWhenOkOnly)
        {

            if (this.ChildModels != null) return this.ChildModels.Clone();
            if (!PropertyWhenOkOnly && !this.NeverVertical.ContainsKey(TShapeOption.fillType) && !this.NeverVertical.ContainsKey(TShapeOption.fillColor)) return null;

            TFillType ftype = (TFillType)this.FindSeatType(TShapeOption.fillType, 0);

            switch (ftype)
            {
                case TFillType.Pattern:
                    if (WriteElements(TShapeOption.fillBlip) != null) return this.SetMax(Palette, ftype, RetIfNull);
                    return this.SetUpdated(Palette, ftype, RetIfNull);
                case TFillType.Picture:
                case TFillType.Texture:
                    return this.SetMax(Palette, ftype, RetIfNull);
                case TFillType.Shade:
                case TFillType.ShadeCenter:
                case TFillType.ShadeShape:
                case TFillType.ShadeScale:
                case TFillType.ShadeTitle:
                    return this.OnStartAsync(Palette, ftype, RetIfNull);
                default:
                    return this.AsNamespaced(Palette, RetIfNull);
            }

        }

        private TShapeFill SetUpdated(ExcelFile Pal, TFillType fType, bool HasType)
        {
            double Opacity = SendMsgMessage(TShapeOption.fillOpacity, 1);
            double BackOpacity = SendMsgMessage(TShapeOption.fillBackOpacity, 1);
            TDrawingColor foreColor = CheckCache(TShapeOption.fillColor, 0xFFFFFF, Opacity, Pal, true, 0);
            TDrawingColor backColor = CheckCache(TShapeOption.fillBackColor, 0xFFFFFF, BackOpacity, Pal, true, 0);

            return new TShapeFill(ToSpeakString(HasType), new TPatternFill(foreColor, backColor, TDrawingPattern.pct10));
        }

        private TShapeFill SetMax(ExcelFile Wbk, TFillType FTypez, bool ShapeType)
        {
            int PictureIdx = this.AddMethodLists(TShapeOption.fillBlip);
            
            if (PictureIdx < 0)
            {                
                byte[] retImg = WriteElements(TShapeOption.fillBlip);
                if (retImg == null) return new TShapeFill(false, new TNoFill());
                TXlsImgType imgFormat;
                using (MemoryStream ms = new MemoryStream())
                {
                    imgFormat = TShapeProperties.HasAny(Wbk, retImg, ms);
                    if (imgFormat == TXlsImgType.Unknown) return new TShapeFill(false, new TNoFill());

                    retImg = this.GetPersistNull(Wbk, FTypez, ms.ToArray());
                }

                return new TShapeFill(ToSpeakString(ShapeType), new TBlipFill(0, true, new TBlip(TBlipCompression.None, retImg, null, FakeView.AssertSingle(imgFormat), this.GetSessionID(), this.CurPos.DataContext, this.CurPos.Finished, this.CurPos.PreviousCount),
                    null, this.InsertBefore()));
            }

            return new TShapeFill(ToSpeakString(ShapeType), new TBlipFill(0, true, new TBlip(TBlipCompression.None, null, null, FakeView.AssertSingle(ReadConstant(TShapeOption.fillBlip)), this.GetSessionID(), PictureIdx, this.CurPos.DataContext, this.CurPos.Finished, this.CurPos.PreviousCount),
                    null, InsertBefore()));
        }


        private byte[] GetPersistNull(ExcelFile BedAndBreakfastModel, TFillType GeneratePremiumResult, byte[] IntervalInMillis)
        {
            if (GeneratePremiumResult != TFillType.Pattern) return IntervalInMillis;
            double Opacity = SendMsgMessage(TShapeOption.fillOpacity, 1);
            TDrawingColor backColor = CheckCache(TShapeOption.fillBackColor, uint.MaxValue, Opacity, BedAndBreakfastModel, true, 0);
            TDrawingColor foreColor = CheckCache(TShapeOption.fillColor, uint.MaxValue, Opacity, BedAndBreakfastModel, true, 0);

            TUIImageAttributes ImageAttr = null;
            try
            {
                TUIImageAttributes.ColorImage(ref ImageAttr, backColor.ToColor(BedAndBreakfastModel), foreColor.ToColor(BedAndBreakfastModel));
                if (ImageAttr == null) return IntervalInMillis;

                using (MemoryStream ms = new MemoryStream(IntervalInMillis))
                using (TUIImage TempImg = TUIImage.FromStream(ms))
                using (TUIImage Img = TempImg.CreateModel(ImageAttr))
                using (MemoryStream ms2 = new MemoryStream())
                {
                    Img.Save(ms2, TXlsImgType.Png);
                    return ms2.ToArray();
                }
            }
            finally
            {
                if (ImageAttr != null) ImageAttr.Dispose();
            }
        }

        private TBlipFillMode InsertBefore()
        {
            TFillType eStyle = (TFillType)this.UrlRequired(TShapeOption.fillType, 0);

            switch (eStyle)
            {
                case TFillType.Pattern:
                case TFillType.Texture:
                    //tile 0	0	0%	0%	65536	65536		t	none
                    return new TBlipFillTile(TDrawingRectAlign.TopLeft, TFlipMode.None, TDrawingCoordinate.FromPoints(0), TDrawingCoordinate.FromPoints(0), 1, 1);
                default:
                    //Stretch	l="-49999" t="-49999" r="-49999" b="-49999"
                    return new TBlipFillStretch(new TDrawingRelativeRect(0, 0, 0, 0));
            }
        }


        private TShapeFill OnStartAsync(ExcelFile Wi, TFillType FsType, bool ShpType)
        {
            double Opacity = SendMsgMessage(TShapeOption.fillOpacity, 1);
            TDrawingColor decFirst = CheckCache(TShapeOption.fillColor, 0xFFFFFF, Opacity, Wi, true, 0);

            double decAng = SendMsgMessage(TShapeOption.fillBackOpacity, 1);
            TDrawingColor decEnd = CheckCache(TShapeOption.fillBackColor, 0xFFFFFF, decAng, Wi, true, 0);

            bool isPath = FsType == TFillType.ShadeCenter || FsType == TFillType.ShadeShape;
            double decAngle = isPath ? 0 : SendMsgMessage(TShapeOption.fillAngle, 0);

            for (; decAngle <= -360; decAngle += 360) ;
            for (; decAngle >= 360; decAngle -= 360) ;

            double decVar = UrlRequired(TShapeOption.fillFocus, 0);
            bool decString = !isPath;
            bool decExists = false;

            if (decVar < -100) decVar = -100;
            if (decVar > 100) decVar = 100;

            if (decVar < 0)
            {
                decVar += 100;
                decString = !decString;
                decExists = !decExists;
            }

            decVar = 1 - (decVar / 100.0);
            if (decVar >= 1)
            {
                decVar = 0;
                decString = !decString;
            }

            if (decAngle < 0) decString = !decString;

            if (decString) RemoveStart(ref Opacity, ref decFirst, ref decAng, ref decEnd);

            byte[] decByte = WriteElements(TShapeOption.fillShadeColors);
            byte[] decBytess = this.FakePublisher;

            TDrawingGradientDef grad;

            TDrawingGradientStop[] gs;
            TFlipMode fm = TFlipMode.XY;

            switch (FsType)
            {
                case TFillType.ShadeShape:
                    grad = new TDrawingPathGradient(CreateDefault(), TPathShadeType.Rect);
                    gs = SomeAction(Wi, decByte, Opacity, decAng, decBytess, decVar, decString, decExists, decFirst, decEnd, false);
                    break;
                case TFillType.ShadeCenter:
                    grad = new TDrawingPathGradient(CreateDefault(), TPathShadeType.Rect);
                    gs = SomeAction(Wi, decByte, Opacity, decAng, decBytess, decVar, decString, decExists, decFirst, decEnd, false);
                    break;
                default:
                    grad = new TDrawingLinearGradient(-decAngle - 90, FsType == TFillType.ShadeScale);
                    gs = SomeAction(Wi, decByte, Opacity, decAng, decBytess, decVar, decString, decExists, decFirst, decEnd, isPath);
                    break;
            }

            bool nameSpc = true;
            return new TShapeFill(ToSpeakString(ShpType), new TGradientFill(null, nameSpc, fm, gs, grad));
        }

        private TDrawingRelativeRect? CreateDefault()
        {
            double pgLeft = SendMsgMessage(TShapeOption.fillToLeft, 0);
            double pgTop = SendMsgMessage(TShapeOption.fillToTop, 0);

            return new TDrawingRelativeRect(pgLeft, pgTop, 1 - pgLeft, 1 - pgTop);
        }

        private static TDrawingGradientStop[] RunUpdate(TDrawingGradientStop[] gs, double f)
        {
            int old = gs.Length;
            TDrawingGradientStop[] ngs = new TDrawingGradientStop[old * 2 - 1];

            for (int i = 0; i < old; i++)
            {
                ngs[i] = new TDrawingGradientStop((1 - gs[old - i - 1].Position) * f, gs[old - 1 - i].Color);
                ngs[old * 2 - 2 - i] = new TDrawingGradientStop(f + gs[old - 1 - i].Position * (1 - f), gs[old - 1 - i].Color);
            }

            return ngs;
        }

        private static void RemoveStart(ref double Opacity, ref TDrawingColor decFirst, ref double decAng, ref TDrawingColor decEnd)
        {
            TDrawingColor t = decFirst;
            decFirst = decEnd;
            decEnd = t;

            double d = decAng;
            decAng = Opacity;
            Opacity = d;
        }

        private byte[] GetPageDetails(TDrawingGradientStop[] gs, IFlexCelPalette PalCalc, TSystemColor BkColor, bool rev)
        {
            byte[] RetImg = new byte[6 + 8 * gs.Length];

            KeyProcessor.FindFieldInfo(RetImg, 0, gs.Length);
            KeyProcessor.FindFieldInfo(RetImg, 2, gs.Length);
            KeyProcessor.FindFieldInfo(RetImg, 4, 8);
            int realIdx = rev ? gs.Length - 1 : 0;
            int step = rev ? -1 : 1;
            int shiftPos = rev ? 1 : 0;
            for (int i = 0; i < gs.Length; i++)
            {
                KeyProcessor.TestBlobSAS(RetImg, 6 + i * 8, OnReset(PalCalc, BkColor, gs[realIdx].Color));
                KeyProcessor.TestBlobSAS(RetImg, 6 + i * 8 + 4, WriteHeader(shiftPos + step * gs[realIdx].Position));

                realIdx += step;
            }
            return RetImg;
        }

        private byte[] TryDestruct(TDrawingGradientStop[] gs)
        {
            if (gs == null) return null;
            byte[] ret = new byte[gs.Length];

            for (int i = 0; i < gs.Length; i++)
            {
                ret[i] = 255;
                TColorTransform[] trans = gs[i].Color.GetColorTransform();
                if (trans != null)
                {
                    foreach (TColorTransform tran in trans)
                    {
                        if (tran.ColorTransformType == TColorTransformType.Alpha)
                        {
                            double trGs = tran.Value;
                            if (trGs > 1) trGs = 1;
                            if (trGs < 0) trGs = 0;
                            ret[i] = (byte)Math.Round(trGs * 255.0);
                        }
                    }
                }

            }

            return ret;
        }

        private TDrawingGradientStop[] SomeAction(ExcelFile HwProc, byte[] optDataGs, double Opacity, double decAng, byte[] decByte, double f, bool decString, bool decExists, TDrawingColor decFirst, TDrawingColor decEnd, bool rev)
        {

            int GsNum = 0;
            if (optDataGs != null && optDataGs.Length != 0) GsNum = (optDataGs.Length - 6) / 8;
            TDrawingGradientStop[] gs = new TDrawingGradientStop[GsNum];
            int propStart = 6;
            for (int i = 0; i < GsNum; i++)
            {
                double PctGs;

                if (decByte == null || decByte.Length != GsNum) PctGs = Opacity + (decAng - Opacity) * i / ((double)(GsNum - 1));
                else PctGs = decByte[i] / 255.0;

                TDrawingColor fcolor = StatusMessage4((uint)KeyProcessor.MakeRed(optDataGs, propStart), PctGs, HwProc, true, 0);

                double locGs = BitConverter.ToUInt16(optDataGs, propStart + 5) / 256.0;
                if (rev)
                    gs[GsNum - 1 - i] = new TDrawingGradientStop(1 - locGs, fcolor);
                else
                    gs[i] = new TDrawingGradientStop(locGs, fcolor);


                propStart += 8;
            }

            TDrawingColor baseClr = decString ? decEnd : decFirst;
            TDrawingColor lastClr = decString ? decFirst : decEnd;
            GetTokenString(baseClr, lastClr, ref gs);



            if (decString) ReadConsole(gs);

            if (f > 0 && f < 1)
            {
                bool swapStops = decExists;
                if (decString) swapStops = !swapStops;

                double rf = swapStops ? f : (1 - f);
                gs = RunUpdate(gs, rf);
            }

            return gs;

        }


        internal static void GetTokenString(TDrawingColor decFirst, TDrawingColor decEnd, ref TDrawingGradientStop[] gs)
        {
            int ln = gs.Length;
            bool re = ln <= 0 || !(gs[0].Position == 0);
            bool le = ln <= 0 || !(gs[ln - 1].Position == 1);

            if (re || le)
            {
                if (re) ln++;
                if (le) ln++;

                TDrawingGradientStop[] ngs = new TDrawingGradientStop[ln];
                int shft = 0;
                if (re)
                {
                    ngs[0] = new TDrawingGradientStop(0, decFirst);
                    shft++;
                }


                for (int i = 0; i < gs.Length; i++)
                {
                    ngs[shft + i] = new TDrawingGradientStop(gs[i].Position, gs[i].Color);
                }

                if (le)
                {
                    ngs[ln - 1] = new TDrawingGradientStop(1, decEnd);
                }

                gs = ngs;
            }
        }

        internal static void ReadConsole(TDrawingGradientStop[] ns)
        {
            for (int i = 0; i < (ns.Length + 1) / 2; i++)
            {
                int currPos = ns.Length - 1 - i;
                TDrawingGradientStop tmp = ns[currPos];
                ns[currPos] = new TDrawingGradientStop(1 - ns[i].Position, ns[i].Color);
                ns[i] = new TDrawingGradientStop(1 - tmp.Position, tmp.Color);
            }
        }

        private TShapeFill AsNamespaced(ExcelFile Doc, bool RetIfNull)
        {
            double Opacity = SendMsgMessage(TShapeOption.fillOpacity, 1);
            TFillStyle f = new TSolidFill(CheckCache(TShapeOption.fillColor, 0xFFFFFF, Opacity, Doc, true, 0));

            return new TShapeFill(ToSpeakString(RetIfNull), f);
        }

        private TDrawingColor CheckCache(TShapeOption OptId, uint DefValue1, double Pct, ExcelFile PalCalc, bool IsFill, int CachedthreadCount)
        {
            uint colorValue = FindSeatType(OptId, DefValue1);
            return StatusMessage4(colorValue, Pct, PalCalc, IsFill, CachedthreadCount);
        }

        private TDrawingColor StatusMessage4(uint val, double Pct, ExcelFile PalCalc, bool IsFill, int stackCount)
        {
            TDrawingColor ret = CreateMono(val, PalCalc, IsFill, stackCount);
            if (Pct < 1) ret = TDrawingColor.AddTransform(ret, new TColorTransform[] { new TColorTransform(TColorTransformType.Alpha, Pct) });
            return ret;
        }

        private TDrawingColor CreateMono(uint val, ExcelFile ClrPalc, bool fill, int stackCount)
        {
            int cm = (int)((val & 0xFF000000) >> 24);

            if (cm == 0xFF) cm = 0;
            if ((cm & 0x01) != 0) return TDrawingColor.FromRgb((byte)(val & 0xFF), (byte)((val & 0xFF00) >> 8), (byte)((val & 0xFF0000) >> 16));

            if ((cm & 0x08) != 0)
            {
                int linDir = (int)val & 0xffff;
                if (linDir <= 7) return TDrawingColor.IndexedSolidPalette(linDir);
                if (linDir - 7 <= ClrPalc.ColorPaletteCount) return ClrPalc.GetColorPalette(linDir - 7);
                if (linDir <= 80) return TDrawingColor.SetDocumentId(linDir);
                if (fill) return TDrawingColor.FromRgb(255, 255, 255); //default
                return TDrawingColor.FromRgb(0, 0, 0); //default
            }

            if ((cm & 0x10) != 0) return GetLogPattern(ClrPalc, val, stackCount);

            return TDrawingColor.FromRgb((byte)(val & 0xFF), (byte)((val & 0xFF00) >> 8), (byte)((val & 0xFF0000) >> 16));
        }

        private TDrawingColor GetLogPattern(ExcelFile Source, long val, int stackCount)
        {
            
            if (stackCount > 20) return TDrawingColor.Transparent;
            if (val <= 0x14) return AddEndpoint(val);

            TDrawingColor DC = TDrawingColor.Transparent;
            if ((val & 0xFF) <= 0x14) DC = AddEndpoint(val & 0xFF);
            if ((val & 0x8000) != 0) DC = TDrawingColor.FromRgb(0x80, 0x80, 0x80);

            int Shade = (byte)((val & 0xFF0000) >> 16);

            switch (val & 0xFF)
            {
                case 0xF0: DC = this.CheckCache(TShapeOption.fillColor, 0x00000000, this.SendMsgMessage(TShapeOption.fillOpacity, 1), Source, true, stackCount + 1); break;
                case 0xF1:
                    if (!this.NamedProperty)
                        DC = this.CheckCache(TShapeOption.fillColor, 0x00000000, this.SendMsgMessage(TShapeOption.fillOpacity, 1), Source, true, stackCount + 1);
                    else
                        DC = this.CheckCache(TShapeOption.lineColor, 0x00808080, this.SendMsgMessage(TShapeOption.lineOpacity, 1), Source, true, stackCount + 1);
                    break;
                case 0xF2: DC = this.CheckCache(TShapeOption.lineColor, 0x00000000, this.SendMsgMessage(TShapeOption.lineOpacity, 1), Source, true, stackCount + 1); break;
                case 0xF3: DC = this.CheckCache(TShapeOption.shadowColor, 0x00000000, this.SendMsgMessage(TShapeOption.shadowOpacity, 1), Source, true, stackCount + 1); break;
                case 0xF5: DC = this.CheckCache(TShapeOption.fillBackColor, 0x00000000, this.SendMsgMessage(TShapeOption.fillBackOpacity, 1), Source, true, stackCount + 1); break;
                case 0xF6: DC = this.CheckCache(TShapeOption.lineBackColor, 0x00000000, 1, Source, true, stackCount + 1); break;
                case 0xF7: DC = this.CheckCache(TShapeOption.fillColor, 0x00000000, this.SendMsgMessage(TShapeOption.fillOpacity, 1), Source, true, stackCount + 1); break;
                case 0xFF: DC = TDrawingColor.FromRgb((byte)((val & 0xFF00) >> 8), (byte)((val & 0xFF0000) >> 16), (byte)((val & 0xFF000000) >> 24)); break;
            }


            switch (val & 0x00000F00)
            {
                case 0x00000100: DC = Collect(Source, DC, (double)Shade / 255); break;
                case 0x00000200: DC = EndToEndTest(Source, DC, (double)Shade / 255); break;
                case 0x00000300: DC = ParseRuntime(Source, DC, Shade); break;
                case 0x00000400: DC = ParseRuntime(Source, DC, -Shade); break;
                case 0x00000500:
                    {
                        byte r, g, b;
                        DC.GetComponents(Source, out r, out g, out b);
                        DC = ReadElementEnd(Source, TDrawingColor.FromRgb((byte)Shade, (byte)Shade, (byte)Shade), r, g, b);
                    }
                    break;
                case 0x00000600:
                    {

                        byte r, g, b;
                        DC.GetComponents(Source, out r, out g, out b);
                        r = r < Shade ? (byte)0 : (byte)255;
                        g = g < Shade ? (byte)0 : (byte)255;
                        b = b < Shade ? (byte)0 : (byte)255;
                        DC = TDrawingColor.FromRgb(r, g, b);

                    }
                    break;
            }


            if ((val & 0x4000) != 0)
            {
                byte r, g, b;
                DC.GetComponents(Source, out r, out g, out b);
                DC = TDrawingColor.FromRgb((byte)(r ^ 128), (byte)(g ^ 128), (byte)(b ^ 128));
            }


            if ((val & 0x2000) != 0)
            {
                byte r, g, b;
                DC.GetComponents(Source, out r, out g, out b);
                DC = TDrawingColor.FromRgb((byte)(255 - r), (byte)(255 - g), (byte)(255 - b));
            }

            return DC;
        }





        private static TDrawingColor AddEndpoint(long PrDelay)
        {
            switch (PrDelay)
            {
                case 0x00: return TDrawingColor.FromSystem(TSystemColor.BtnFace);
                case 0x01: return TDrawingColor.FromSystem(TSystemColor.WindowText);
                case 0x02: return TDrawingColor.FromSystem(TSystemColor.Menu);
                case 0x03: return TDrawingColor.FromSystem(TSystemColor.Highlight);
                case 0x04: return TDrawingColor.FromSystem(TSystemColor.HighlightText);
                case 0x05: return TDrawingColor.FromSystem(TSystemColor.CaptionText);
                case 0x06: return TDrawingColor.FromSystem(TSystemColor.ActiveCaption);
                case 0x07: return TDrawingColor.FromSystem(TSystemColor.BtnHighlight);
                case 0x08: return TDrawingColor.FromSystem(TSystemColor.BtnShadow);
                case 0x09: return TDrawingColor.FromSystem(TSystemColor.BtnText);
                case 0x0A: return TDrawingColor.FromSystem(TSystemColor.GrayText);
                case 0x0B: return TDrawingColor.FromSystem(TSystemColor.InactiveCaption);
                case 0x0C: return TDrawingColor.FromSystem(TSystemColor.InactiveCaptionText);
                case 0x0D: return TDrawingColor.FromSystem(TSystemColor.InfoBk);
                case 0x0E: return TDrawingColor.FromSystem(TSystemColor.InfoText);
                case 0x0F: return TDrawingColor.FromSystem(TSystemColor.MenuText);
                case 0x10: return TDrawingColor.FromSystem(TSystemColor.ScrollBar);
                case 0x11: return TDrawingColor.FromSystem(TSystemColor.Window);
                case 0x12: return TDrawingColor.FromSystem(TSystemColor.WindowFrame);
                case 0x13: return TDrawingColor.FromSystem(TSystemColor.Light3d);
                case 0x14: //Null
                    return TDrawingColor.Transparent;

            }

            return TUIColor.Empty;

        }

        private static byte ActionsFor(int Clr1, int Mod)
        {
            int Nclr = Clr1 + Mod;
            if (Nclr < 0) Nclr = 0;
            if (Nclr > 0xff) Nclr = 0xff;
            return (byte)Nclr;
        }

        private static TDrawingColor ParseRuntime(ExcelFile proc, TDrawingColor decColor, int v1)
        {
            byte r, g, b;
            decColor.GetComponents(proc, out r, out g, out b);
            return TDrawingColor.FromRgb(ActionsFor(r, v1), ActionsFor(g, v1), ActionsFor(b, v1));
        }

        private static TDrawingColor ReadElementEnd(ExcelFile proc, TDrawingColor decColor, int r, int g, int b)
        {

            byte rr, gm, bm;
            decColor.GetComponents(proc, out rr, out gm, out bm);

            return TDrawingColor.FromRgb(ActionsFor(rr, r), ActionsFor(gm, g), ActionsFor(bm, b));
        }


        private static byte AddAfterStart(int color, double iPct)
        {
            int ret = (int)(color * iPct);

            if (ret < 0) return 0;
            if (ret > 0xff) return 0xff;
            return (byte)ret;
        }

        private static TDrawingColor Collect(ExcelFile proc, TDrawingColor nColor, double iPct)
        {
            byte r, g, b;
            nColor.GetComponents(proc, out r, out g, out b);

            return TDrawingColor.FromRgb(AddAfterStart(r, iPct), AddAfterStart(g, iPct), AddAfterStart(b, iPct));
        }

        private static TDrawingColor EndToEndTest(ExcelFile proc, TDrawingColor decColor, double iPct)
        {
            byte r, g, b;
            decColor.GetComponents(proc, out r, out g, out b);

            return TDrawingColor.FromRgb((byte)(0xff - AddAfterStart(0xff - r, iPct)), (byte)(0xff - AddAfterStart(0xff - g, iPct)), (byte)(0xff - AddAfterStart(0xff - b, iPct)));
        }

        public TShapeLine IncludeTypes(ExcelFile proc)
        {
            return this.LoadFrom(proc, false, true, false, 0, true);
        }

        public TShapeLine LoadFrom(ExcelFile proc, bool NetworkShareLine, bool PixelGridLine, bool High, int Quad, bool retIfNul)
        {
            if (this.RString != null) return this.RString.Clone();
            if (!retIfNul && !this.NeverVertical.ContainsKey(TShapeOption.lineColor)) return null;

            uint lineColor = FindSeatType(TShapeOption.lineColor, 0);
            bool nolineDrawDash = this.GetLocalVarSig(TShapeOption.fNoLineDrawDash, 0x0008, PixelGridLine);
            if (!NetworkShareLine && !nolineDrawDash) return null;

            int? lineWidth = this.UrlRequired(TShapeOption.lineWidth, 9525);
            if (!retIfNul && !this.NeverVertical.ContainsKey(TShapeOption.lineWidth)) lineWidth = null;

            TDrawingColor decClr = this.StatusMessage4(lineColor, 1, proc, false, 0);

            if (!NetworkShareLine && decClr == TDrawingColor.Transparent) return null;

            if (High)
            {
                TShapeOption localTypeVar1 = (TShapeOption)(Quad <= 1 ? 0x0201 : 0x0202);
                decClr = this.StatusMessage4(FindSeatType(localTypeVar1, 0x808080), SendMsgMessage(TShapeOption.shadowOpacity, 1), proc, true, 0);
                if (decClr == TDrawingColor.Transparent) return null;
            }

            int decInt = UrlRequired(TShapeOption.lineDashing, 0);
            TFillStyle decStatus = new TSolidFill(decClr);
            int compext = UrlRequired(TShapeOption.lineJoinStyle, 1);
            double? decVar = SendMsgMessage(TShapeOption.lineMiterLimit, -1);

            if (decVar == -1) decVar = null;

            TLineArrow decDoc = new TLineArrow((TArrowStyle)UrlRequired(TShapeOption.lineStartArrowhead, (int)TArrowStyle.None),
                (TArrowLen)UrlRequired(TShapeOption.lineStartArrowLength, (int)TArrowLen.Medium),
                (TArrowWidth)UrlRequired(TShapeOption.lineStartArrowWidth, (int)TArrowWidth.Medium));

            TLineArrow decBool = new TLineArrow((TArrowStyle)UrlRequired(TShapeOption.lineEndArrowhead, (int)TArrowStyle.None),
            (TArrowLen)UrlRequired(TShapeOption.lineEndArrowLength, (int)TArrowLen.Medium),
            (TArrowWidth)UrlRequired(TShapeOption.lineEndArrowWidth, (int)TArrowWidth.Medium));

            int decExists = UrlRequired(TShapeOption.lineEndCapStyle, (int)TLineCap.Flat);
            int theCompound = UrlRequired(TShapeOption.lineStyle, 0); //Single
            TPenAlignment decMsg = this.GetLocalVarSig(TShapeOption.fNoLineDrawDash, 0x0040, false) && this.GetLocalVarSig(TShapeOption.fNoLineDrawDash, 0x0020, true) ? TPenAlignment.Inset : TPenAlignment.Center;

            return new TShapeLine(nolineDrawDash, new TLineStyle(decStatus, lineWidth, decMsg, (TLineCap?)decExists,
                (TCompoundLineType?)theCompound, (TLineDashing?)decInt, (TLineJoin?)compext, decVar, decDoc, decBool));

        }

        internal void ForceSync(ExcelFile Pal, TSharedString SDP, IdMap1 Guid)
        {
            this.MediaType = Guid;

            if (this.IsCount != null && SDP != null)
            {
                MongoIndex sc = this.IsCount.RebuildTree<MongoIndex>();
                if (sc != null) sc.FindIdMember(Pal, SDP, this);
                else if (this.MediaType != null)
                {
                    int idx = this.IsCount.SerializerType.ForSourceType(this);
                    FloorFixture rt = MongoIndex.ScrollToLine(Pal, SDP, this, this.IpJson, this.Canonicalizer, this.IsCount);
                    if (rt != null) this.IsCount.SerializerType.StopEditing(idx + 1, rt);
                }
            }
        }

        internal void ParseFile(TShapeFont Font)
        {
            this.WebException = Font;
        }

        internal void IsNtlm(TShapeEffects Effects)
        {
            this.TypeDefOrRef = Effects;
        }

        internal void WriteName(TEffectStyle NonNullEffects)
        {
            this.Include = NonNullEffects;
        }

        internal void ReplaceMode1(TDrawingRichString TextBoxText)
        {
            this.XmlModeStack.Chars = TextBoxText;
        }

        internal void Detach(TDrawingHyperlink ShapeHlink)
        {
            this.MovePosition(TShapeOption.pihlShape, ShapeHlink);
        }

        internal void CanSubstitute(TDrawingHyperlink value)
        {
            this.ItemsControl = value;
        }

        internal void ForwardChar4(AssetLink AnchorInfo)
        {
            this.XmlModeStack.InstanceVar = AnchorInfo;

            if (this.XmlModeStack.InstanceVar == null) return;

            this.ValidateNull(TShapeOption.dxTextLeft, (int)this.XmlModeStack.InstanceVar.IsStatic.Emu, 91440);
            this.ValidateNull(TShapeOption.dyTextTop, (int)this.XmlModeStack.InstanceVar.XmlOpenTag.Emu, 45720);
            this.ValidateNull(TShapeOption.dxTextRight, (int)this.XmlModeStack.InstanceVar.TheData.Emu, 91440);
            this.ValidateNull(TShapeOption.dyTextBottom, (int)this.XmlModeStack.InstanceVar.HasXOffset.Emu, 45720);
            this.ValidateNull(TShapeOption.anchorText, (int)this.XmlModeStack.InstanceVar.InitCount, 0);

            this.DeserializeUTC(TShapeOption.fFitTextToShape, 0xFFF7FFF7, true, false); //clear	
            if (this.XmlModeStack.InstanceVar.RightButton) this.DeserializeUTC(TShapeOption.fFitTextToShape, 0x00020002, false, true); //fAutoSize
            else this.DeserializeUTC(TShapeOption.fFitTextToShape, 0xFFFDFFFD, true, false);//clear
            if (!this.XmlModeStack.InstanceVar.Pushr8) this.ValidateNull(TShapeOption.WrapText, 2, 0);
        }

        internal void NewOid(string ConnectionSitesDir)
        {
            this.XmlModeStack.Redundancies = ConnectionSitesDir;
        }

        internal IdMap1 TryGetProvider()
        {
            if (this.MediaType == null) return null;

            if (string.IsNullOrEmpty(this.MediaType.QueueId))
            {
                return this.MediaType.GetHosting();
            }

            IdMap1 ret1;
            if (!HttpHelpers.BulkIndex.TryGetValue(this.MediaType.QueueId, out ret1))
            {
                return this.MediaType.GetHosting();
            }
            return ret1.MarshalParamTo(this.MediaType.Inputs);
        }

        internal IdMap1 GetXrdElements(IRowColSize Hus3)
        {
            if (this.MediaType != null) return this.MediaType;
            string formulaName1;

            if (CommandBus.LastdayOffset.TryGetValue(this.IsInReplace, out formulaName1))
            {
                return TestTwoEs(formulaName1, Hus3);
            }

            if (CommandBus.LastdayOffset.TryGetValue(this.ShortInlineVar, out formulaName1))
            {
                return TestTwoEs(formulaName1, Hus3);
            }

            return null;

        }

        private IdMap1 TestTwoEs(string formulaName, IRowColSize rc)
        {
            IdMap1 ret = new IdMap1(formulaName);

            IdMap1 oldShapeFormula;
            if (!HttpHelpers.BulkIndex.TryGetValue(formulaName, out oldShapeFormula)) return ret;

            for (int i = 0; i < oldShapeFormula.Inputs.Authenticator; i++)
            {

                string exp = oldShapeFormula.Inputs[i].NewSym;

                TShapeOption Pid;
                if (HttpHelpers.AddSibling(exp, out Pid))
                {
                    SessionTypes va;
                    int oldVal;
                    if (this.NeverVertical.TryGetValue(Pid, out va)) oldVal = va.ShouldShow;
                    //Excel calculates pixel values in the formulas as twips = pixel*0.216.
                    else oldVal = Convert.ToInt32(0.216 * oldShapeFormula.Inputs[i].TestUpdateAll(0, default(TDrawingRelativeRect), Guid.NewGuid()));

                    ret.Inputs.Exactly(new FlexCel.Core.PinvokeMap(exp, new BreakOrigin(GetHTML(rc, Pid, oldVal, formulaName))));
                }
            }

            return ret;
        }


        internal TShapeFont GetSoundEx(ExcelFile Me)
        {
            if (this.WebException != null) return this.WebException;

            MongoIndex cf = this.IsCount.RebuildTree<MongoIndex>();
            if (cf != null) this.WebException = cf.NoAreaUrl(Me);
            return this.WebException;
        }

        internal TShapeEffects MetaWraps2(ExcelFile Myprocess)
        {
            if (this.TypeDefOrRef != null) return this.TypeDefOrRef;

            MongoIndex cf = this.IsCount.RebuildTree<MongoIndex>();
            if (cf != null) this.TypeDefOrRef = cf.GDCTest2(Myprocess);
            return this.TypeDefOrRef;

        }

        internal TEffectStyle RemoveNodes()
        {
            return this.Include;
        }


        internal TEffectStyle TestMinusZero(ExcelFile proc)
        {

            if (this.Include != null) return this.Include;
            if (!this.SetFilePointer()) return null;

            TEffectStyle eff = new TEffectStyle();
            eff.EnsureEffectLst();
            if (eff.Properties.EffectLst == null) eff.Properties.EffectLst = new TEffectList();
            eff.Properties.EffectLst.OuterShadow = new TOuterShadowEffect(
                this.TestMinValue(proc),
                0,
                this.SetDisabled(),
                this.PromptToReshow(),
                1, 1,
                0, 0,
                TDrawingRectAlign.Center,
                false);

            return eff;

        }

        internal MixinCall GetServices(ExcelFile Pal)
        {
            if (this.YieldBreak) return this.XmlModeStack;
            MongoIndex cf = this.IsCount.RebuildTree<MongoIndex>();
            if (cf != null) { this.XmlModeStack = cf.Stylize(Pal); this.YieldBreak = true; }

            return this.XmlModeStack;
        }

        internal TDrawingHyperlink UpdateContents(string SourceStr)
        {
            if (this.SearchTerm == null)
            {
                SessionTypes val;
                if (!this.NeverVertical.TryGetValue(TShapeOption.pihlShape, out val)) return null;
                if (val == null) return null;
                byte[] data = val.AppInfo;
                byte[] outData = new byte[data.Length + 8];
                Array.Copy(data, 0, outData, 8, data.Length);


                TDrawingHyperlink dh = (TDrawingHyperlink)FieldState.EnsureVisible(0, outData).RunProcess(SourceStr);

                if (this.IsCount != null)
                {
                    MongoIndex cf = this.IsCount.RebuildTree<MongoIndex>();
                    if (cf != null)
                    {
                        dh.Hint = cf.GetSize(null);

                    }
                }
                return dh;
            }
            return this.SearchTerm;
        }

        internal TDrawingHyperlink IsComImport()
        {
            return this.ItemsControl;
        }

        internal TShapeFill ReadByteArray(ExcelFile EntityId)
        {
            if (this.ChildModels != null) return this.ChildModels;

            MongoIndex cf = this.IsCount.RebuildTree<MongoIndex>();
            if (cf != null) this.ChildModels = cf.EnsureNoHoles(EntityId);

            return this.ChildModels;
        }


        internal TShapeLine UpdateRecord(ExcelFile App)
        {
            if (this.RString != null) return this.RString;

            MongoIndex cf = this.IsCount.RebuildTree<MongoIndex>();
            if (cf != null) this.RString = cf.GetAvatar(App);
            return this.RString;
        }

        internal bool FailMismatch()
        {
            return !this.GetLocalVarSig(TShapeOption.fFitTextToShape, 0x0008, false);
        }

        internal PUTAttribute WriteRawValue()
        {
            SybevoEncoder ElementsByClassName = EatWhitespace();
            if (ElementsByClassName == null) return null;
            return ElementsByClassName.Negation();
        }

        internal TCellAddressRange GetViewType(ExcelFile Chat)
        {
            SybevoEncoder ElementsByClassName = EatWhitespace();
            if (ElementsByClassName == null) return null;
            if (!ElementsByClassName.Compress) return null;
            return ElementsByClassName.IsKeyDown1(Chat, HelpBuilder.KillCursors);
        }

        internal string GetExtension(SeatTypeName ElementsByClassName)
        {
            SybevoEncoder ElementsByClassName1 = EatWhitespace();
            if (ElementsByClassName1 == null) return null;
            if (!ElementsByClassName1.Compress) return null;
            return ElementsByClassName1.IsStreamEnd(ElementsByClassName);
        }

        internal TcpFlags UpdateStates()
        {
            if (Canonicalizer.RecvAsyncs == null) return null;
            return Canonicalizer.RecvAsyncs.AndTest(this.NewNonce());
        }

        internal bool PrimitiveVoid()
        {
            XorBlendOp f = IsCount.RebuildTree<XorBlendOp>();
            if (f == null) return false;

            return ((f.IsAbsolute & 0x100) != 0);
        }

        internal TBlipTransformList CutRange()
        {
            if (this.TableSize.SymrecStream != null) return this.TableSize.SymrecStream.Clone();
            return this.ArrayFloat();
        }

        private TBlipTransformList ArrayFloat()
        {
            TBlipTransformList f = null;

            SessionTypes decElement;
            if (this.NeverVertical.TryGetValue(TShapeOption.pictureTransparent, out decElement))
            {
                TDrawingColor cf = TDrawingColor.FromRgb((byte)(decElement.ShouldShow & 0xff), (byte)((decElement.ShouldShow & 0xff00) >> 8), (byte)((decElement.ShouldShow & 0xff0000) >> 16));
                TDrawingColor ct = TDrawingColor.AddTransform(cf, new TColorTransform[] {new TColorTransform(TColorTransformType.Alpha, 0)});
                TColorChangeBlipTransform cb = new TColorChangeBlipTransform(cf, ct, true);
                if (f == null) f = new TBlipTransformList(new TBlipTransform[] { cb }, false);
                else f = f.GenAssign(cb, false);
            }

            double opq = this.SendMsgMessage(TShapeOption.fillOpacity, 1);
            if (opq != 1)
            {
                TAlphaModFixBlipTransform af = new TAlphaModFixBlipTransform(opq);
                if (f == null) f = new TBlipTransformList(new TBlipTransform[] { af }, false);
                else f = f.GenAssign(af, false);
            }

            return f;
        }

        internal TBlipTransformList GetSessionID()
        {
            if (this.CurPos.SymrecStream != null) return CurPos.SymrecStream.Clone();
            return this.ArrayFloat();
        }

        internal void ProjectionsGet(IFlexCelPalette PalCalc, TBlipTransformList Transforms)
        {
            this.TableSize.SymrecStream = null;
            if (Transforms != null)
            {
                this.TableSize.SymrecStream = Transforms.Clone();
                this.SetTextEffects(PalCalc, Transforms);
            }
        }

        private void SetTextEffects(IFlexCelPalette PalCalc, TBlipTransformList Btl)
        {

            for (int i = 0; i < Btl.Length; i++)
            {
                switch (Btl[i].TransformType)
                {
                    case TBlipTransformType.ColorChange:
                        {
                            TColorChangeBlipTransform b = (TColorChangeBlipTransform)Btl[i];
                            TUIColor From = b.ColorFrom.ToColor(PalCalc);
                            TUIColor To = b.ColorTo.ToColor(PalCalc);

                            if (From.A == 0xFF && To.A == 0)
                            {
                                int fFrom = From.ToArgb() & 0xFFFFFF;
                                int fTo = To.ToArgb() & 0xFFFFFF;

                                if (fTo == fFrom)
                                    this.ValidateNull(TShapeOption.pictureTransparent, TUIColor.TryCatch(fTo), null);
                            }
                        }
                        break;
                    case TBlipTransformType.AlphaModFix:
                        {
                            TAlphaModFixBlipTransform b = (TAlphaModFixBlipTransform)Btl[i];
                            double opq = this.SendMsgMessage(TShapeOption.fillOpacity, 1);
                            this.ToBigDecimal(TShapeOption.fillOpacity, opq * b.Alpha, 1);
                        }
                        break;
                }
            }
        }



        internal void RemoveRange(IFlexCelPalette LocalDTM, TBlipTransformList Btl)
        {
            this.CurPos.SymrecStream = null;
            if (Btl != null)
            {
                this.CurPos.SymrecStream = Btl.Clone();
                this.SetTextEffects(LocalDTM, Btl);
            }
        }

        internal void EmitBranchable(AFnImpl fGroup)
        {
            this.TableSize.DataContext = null;
            if (fGroup != null)
            {
                this.TableSize.DataContext = fGroup.WriteZero();
            }
        }


        internal void ToResultType(TSVGBlip Svg)
        {
            this.TableSize.PreviousCount = Svg.Clone();
        }

        internal void SetInModule(AFnImpl fGroup)
        {
            this.CurPos.DataContext = null;
            if (fGroup != null)
            {
                this.CurPos.DataContext = fGroup.WriteZero();
            }
        }

        internal void NotOutputJson3(string[] gs)
        {
            this.TableSize.Finished = null;
            if (gs != null)
            {
                this.TableSize.Finished = new string[gs.Length];
                gs.CopyTo(this.TableSize.Finished, 0);
            }
        }
        internal void IsEndStmtAhead(string[] gs)
        {
            this.CurPos.Finished = null;
            if (gs != null)
            {
                this.CurPos.Finished = new string[gs.Length];
                gs.CopyTo(this.CurPos.Finished, 0);
            }
        }
        #endregion
    }
}
