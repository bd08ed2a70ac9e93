using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using FlexCel.Core;
#if MONOTOUCH || MONODROID
using FlexCel.Render;
#else
using FlexCel.Render;
#endif
using ExcelColumn = System.Int16;
using ExcelColumnAbsolute = System.Int16;
using ExcelColumnSigned = System.Int32;

using XF_Type = System.Int16;
using ExcelRow = System.Int32;
using ExcelRowAbsolute = System.Int32;
using XlsRelRow = System.Int32;
using XlsRelColumn = System.Int32;

#pragma warning disable 162

namespace FlexCel.Report
{
    internal class SpecBaseBase
    {
        internal TextAnchorTree Breakpoints;
        internal double Midpoints;
        internal int Localhost;
        internal bool QueueStats;
        internal TAutofitMerged ReadNoLocation;

        internal SpecBaseBase()
        {
            Breakpoints = TextAnchorTree.ProcessingLag;
            Midpoints = 1.0;
            QueueStats = true;
            ReadNoLocation = TAutofitMerged.OnLastCell;
        }
    }

    internal class ArraySeq_float
    {
        internal int Structure;
        internal int PreJitDeny;
        internal SpecBaseBase Primes;

        internal ArraySeq_float()
        {
            Structure = -1;
            PreJitDeny = -1;
            Primes = new SpecBaseBase();
        }
    }

    internal sealed class FindAllCommand : System.Collections.Generic.Dictionary<string, ModuleWriter>
    {
        public FindAllCommand()
            : base(StringComparer.OrdinalIgnoreCase)
        {

        }

        public ModuleWriter Test1x1x0(string Geometries)
        {
            ModuleWriter Result;

            if (!TryGetValue(Geometries, out Result))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, Geometries);
            }
            return Result;
        }

    }

    internal struct LeafChar
    {

        public FindAllCommand DateTimeN;
        public AnyEnumerable MockScheduler;

        public LeafChar(FindAllCommand WholeWords, AnyEnumerable ErrorStream)
        {
            DateTimeN = WholeWords;
            MockScheduler = ErrorStream;
        }

        internal bool ClearLog(string EndLine)
        {
            if (DateTimeN != null)
            {
                if (DateTimeN.ContainsKey(EndLine)) return true;
            }

            if (MockScheduler != null && MockScheduler.ContainsKey(EndLine)) return true;

            return false;
        }

        internal ModuleWriter ReadCodeWScope(string ArrivalTime, FlexCel.Core.ExcelFile TrimTo, TXlsCellRange AddAnnotations, object[] IsAtSafePoint)
        {
            ModuleWriter Result;

            if (DateTimeN != null)
            {
                if (DateTimeN.TryGetValue(ArrivalTime, out Result)) return Result;
            }

            TFlexCelUserFormat Evaluator;

            if (MockScheduler != null)
            {
                if (MockScheduler.TryGetValue(ArrivalTime, out Evaluator))
                {
                    if (Evaluator == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, ArrivalTime);
                    TFlxPartialFormat PFormat = Evaluator.Evaluate(TrimTo, AddAnnotations, IsAtSafePoint);
                    return new ModuleWriter(PFormat.Format, PFormat.Apply, PFormat.ExternalBorders, false);
                }
            }

            if (DateTimeN != null) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, ArrivalTime);
            return null;
        }


        internal static object[] SetAnchor(FlexCel.Core.ExcelFile HandleSize, int StreamsToSend, int RootVisual, int ReadWriteProp, int ElementTrie, TOneCellValue[] LocalInfo)
        {
            if (LocalInfo == null) return new object[0];
            object[] Result = new object[LocalInfo.Length];
            for (int i = 0; i < LocalInfo.Length; i++)
            {
                GoogleConsumer Ev = new GoogleConsumer();
                Ev.DieMessage = HandleSize;
                LocalInfo[i].Exactly(StreamsToSend, RootVisual, ReadWriteProp, ElementTrie, Ev);
                Result[i] = Ev.CalendarCache;
            }
            return Result;
        }
    }

    internal sealed class BigIntOps : System.Collections.Generic.Dictionary<string, object>
    {
        public BigIntOps()
            : base(StringComparer.OrdinalIgnoreCase)
        {

        }
    }

    internal sealed class SimpleJob : System.Collections.Generic.Dictionary<string, TOneCellValue>
    {
        public SimpleJob()
            : base(StringComparer.OrdinalIgnoreCase)
        {

        }
    }

    internal sealed class FakeEndpoint : System.Collections.Generic.Dictionary<string, TFlexCelUserFunction>
    {
        public FakeEndpoint()
            : base(StringComparer.OrdinalIgnoreCase)
        {

        }
    }

    internal class DoublePoint
    {
        internal int DispatchType;
        internal SimpleJob AlwaysDeny;

        internal DoublePoint(int SmtpPassword, SimpleJob Answers)
        {
            DispatchType = SmtpPassword;
            AlwaysDeny = Answers;
        }
    }

    internal class VALUETYPE
    {
        public VALUETYPE()
        {
        }
    }

    internal class BoundedCache : IEnumerable<string>
    {
        readonly System.Collections.Generic.Dictionary<string, VALUETYPE> Convertor;

        internal BoundedCache()
        {
            Convertor = new Dictionary<string, VALUETYPE>(StringComparer.OrdinalIgnoreCase);
        }

        internal void UploadTextFile()
        {
            Convertor.Clear();
        }

        internal void DummySchema(string UseXmlEncoding, VALUETYPE RegexValidator)
        {
            Convertor[UseXmlEncoding] = RegexValidator;
        }

        internal VALUETYPE this[string AllFolders]
        {
            get
            {
                VALUETYPE Result = null;
                if (Convertor.TryGetValue(AllFolders, out Result)) return Result;
                return null;
            }
        }


        internal int IsSecure { get { return Convertor.Count; } }


        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
            return Convertor.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Convertor.Keys.GetEnumerator();
        }

    }

    internal class CustomStore : IEnumerable<string>
    {
        readonly System.Collections.Generic.Dictionary<string, System.Data.IDbDataParameter> SuperTypes;

        internal CustomStore()
        {
            SuperTypes = new Dictionary<string, System.Data.IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
        }

        internal void VisitScalar()
        {
            SuperTypes.Clear();
        }

        internal void InPlaceMulAdd(string Images, System.Data.IDbDataParameter MinimumItems)
        {
            SuperTypes[Images] = MinimumItems;
        }

        internal System.Data.IDbDataParameter this[string HalfAnHour]
        {
            get
            {
                System.Data.IDbDataParameter Result;

                if (!SuperTypes.TryGetValue(HalfAnHour, out Result))
                {
                    FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, HalfAnHour);
                }
                return Result;

            }

        }

        internal int TestContext { get { return SuperTypes.Count; } }

        public IEnumerator<string> GetEnumerator()
        {
            return SuperTypes.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return SuperTypes.Keys.GetEnumerator();
        }

    }

    internal class ResultEmitter
    {
        readonly System.Collections.Generic.SortedList<int, int> Mapping;

        public ResultEmitter(int Iterators)
        {
            Mapping = new SortedList<int, int>();
            Mapping.Add(Iterators, 0);
        }

        public void Substitute6(int AXFormats, int AtTime, int Finders)
        {
            if (Finders == 0) return;

            if (!Mapping.ContainsKey(AtTime + 1))
            {
                Mapping.Add(AtTime + 1, 0);
                int j = Mapping.IndexOfKey(AtTime + 1);
                if (j > 0) Mapping[AtTime + 1] = Mapping.Values[j - 1];
            }

            int tmp = 0;
            if (!Mapping.TryGetValue(AXFormats, out tmp))
            {
                Mapping[AXFormats] = 0;
                int j = Mapping.IndexOfKey(AXFormats);
                if (j > 0) Mapping[AXFormats] = Mapping.Values[j - 1];
            }

            Mapping[AXFormats] += Finders;

            for (int i = Mapping.IndexOfKey(AXFormats) + 1; i < Mapping.Count; i++)
            {
                if (Mapping.Keys[i] > AtTime)
                    break;
                Mapping[Mapping.Keys[i]] += Finders;
            }
        }


        public int Before(int QueryUri)
        {
            if (Mapping.Count == 0) return 0;

            if (Mapping.Keys[0] > QueryUri) return 0;

            int Result = Mapping.Values[0];
            for (int i = 1; i < Mapping.Count; i++)
            {
                if (Mapping.Values[i] > Result && Mapping.Keys[i] <= QueryUri)
                    Result = Mapping.Values[i];
            }
            return Result;
        }

        public int ShouldBeNull(int NameSuffix)
        {
                return Mapping.Keys[NameSuffix];
        }


        public int GetTasksAsync(int FinalValue)
        {
                return Mapping.Values[FinalValue];
        }


        public int HttpConflict
        {
            get
            {
                return Mapping.Count;
            }
        }

    }

    internal class MappingEngine
    {
        readonly FlexCel.Core.FieldAccessor MyEvent;
        readonly FlexCel.Core.SuperClassA Extern;

        internal MappingEngine(string WarningAssert, FlexCel.Core.ExcelFile Param2, Subscribe InMemorySize, FlexCelReport ContentToShow, DoublePoint IsInvalid)
        {
            if (WarningAssert != null && !WarningAssert.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
            {
                WarningAssert = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + WarningAssert;
            }
            SortByDocument Fp = new SortByDocument(Param2, WarningAssert, InMemorySize, ContentToShow, IsInvalid);
            Extern = new FlexCel.Core.SuperClassA(Param2, Param2.ActiveSheet, 0, 0, 0, 0, 0, 0, false);

            Fp.SetRowCells();
            MyEvent = Fp.SimpleIntTest();
        }

        internal bool MediaDirective(int RawString, int OutputMode, int RequestFormat, int ContextInfo, FubuRegistry CanDragDrop, int ExprClassName)
        {
            Extern.TotalMemory = RawString;
            Extern.ChunkFooter = OutputMode;
            Extern.IsDBNullMethod = RequestFormat;
            Extern.IsHole = ContextInfo;
            Extern.Value = CanDragDrop;
            Extern.SecExHdlr= ExprClassName;
            return Convert.ToBoolean(MyEvent.BoundedLength(Extern, new FlexCel.Core.FakeProcessor(), new FlexCel.Core.ConvCast()), CultureInfo.CurrentCulture);
        }

        internal object FromHexString(int TargetFolder, int NavigatePage, int Writes, int IsCovariant, FubuRegistry BookPrice, int BaseText)
        {
            Extern.TotalMemory = TargetFolder;
            Extern.ChunkFooter = NavigatePage;
            Extern.IsDBNullMethod = Writes;
            Extern.IsHole = IsCovariant;
            Extern.SecExHdlr = BaseText;
            Extern.Value = BookPrice;

            return MyEvent.BoundedLength(Extern, new FlexCel.Core.FakeProcessor(), new FlexCel.Core.ConvCast());
        }

        internal TOneCellValue DefineParam()
        {
            int Free = MyEvent.ToDecimal();
            try
            {
                MyEvent.OnTimerTick();
                while (!MyEvent.ValidateFloat())
                {
                    SparkleConfig TemplateName = MyEvent.TestArbiters() as SparkleConfig;
                    if (TemplateName != null)
                    {
                        TOneCellValue PreferIPv4 = TemplateName.TestTwoDoubles();
                        for (int i = 0; i < PreferIPv4.HandlerStart; i++)
                        {
                            if (PreferIPv4[i].WriteName == TValueType.DataSet)
                            {
                                return PreferIPv4;
                            }
                        }
                    }
                }
            }
            finally
            {
                MyEvent.Reserved0(Free);
            }
            return null;
        }
    }

    internal class SparkleConfig : FlexCel.Core.PdbLines
    {
        readonly TOneCellValue TailLength;

        internal SparkleConfig(TOneCellValue TextVersion)
            : base(0)
        {
            TailLength = TextVersion;
        }

        internal override FlexCel.Core.LeafSkip RemoteUrl
        {
            get 
            {
                return (LeafSkip)255;
            }
        }

        internal override object FocusItem(FlexCel.Core.FieldAccessor CreatedType, FlexCel.Core.SuperClassA Mappings, FlexCel.Core.EndArgSym MetadataType, FlexCel.Core.FakeProcessor CalendarBase, FlexCel.Core.ConvCast DirectDelegate)
        {
            GoogleConsumer Ev = new GoogleConsumer();
            Ev.RepeatCount = Mappings.SecExHdlr;
            Ev.DieMessage = Mappings.ConfirmName;
            Ev.Postfix = Mappings.Value;
            TailLength.Exactly(Mappings.TotalMemory, Mappings.ChunkFooter, Mappings.IsDBNullMethod, Mappings.IsHole, Ev);
            return FlexCel.Core.PdbLines.WriteReference(Ev.CalendarCache, Mappings.LightDataType);
        }

        internal override bool ReassignValue(FlexCel.Core.PdbLines NumberToReturn)
        {
            return false;
        }


        internal TOneCellValue TestTwoDoubles()
        {
            return TailLength;
        }
    }


    internal class SortByDocument : FlexCel.Core.SqlObservable
    {
        [Borrower]
        private readonly Subscribe DeprecatedSize;

        [Borrower]
        private readonly FlexCelReport DbgEnd;

        [Borrower]
        private readonly DoublePoint DwMajor;


        internal SortByDocument(FlexCel.Core.ExcelFile LogOutput, string ResourceLoader, Subscribe RogueProperty, FlexCelReport Int16Property, DoublePoint FacebookName) : base(LogOutput, LogOutput.ActiveSheet, false, ResourceLoader, true)
        {
            NonCasDemand = ushort.MaxValue;
            DeprecatedSize = RogueProperty;
            DbgEnd = Int16Property;
            DwMajor = FacebookName;
        }

        protected override bool Transform(char OAuthTokens)
        {
            if (base.Transform(OAuthTokens)) return true;
            string x = IsInNativeCode;
            int Index = 0;
            if (x.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && x.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
            {
                SeatCreated.TraceWriteTest(x, ref Index, true);
                TOneCellValue Items = SeatCreated.BeginUpdate(x.Substring(0, Index + 1), Feature, DwMajor, -1, DeprecatedSize, DbgEnd);
                for (int i = 0; i < Index + 1; i++) AnchorPoint2();
                Route7(new SparkleConfig(Items));
                return true;
            }
            return false;
        }
    }

    internal class IntegralSet : IDisposable
    {
        internal TValueType WriteName;
        internal int Expired = -1;
        internal string Handles;

        internal IntegralSet(string Antonym, TValueType MaxForwards, int HasScopes)
        {
            Handles = Antonym;
            WriteName = MaxForwards;
            Expired = HasScopes;
        }

        private FlexCel.Core.Connected OnClosed(GoogleConsumer QueryUrl)
        {
            FlexCel.Core.Connected Result = null;
            if (QueryUrl.Postfix != null)
            {
                Result = QueryUrl.Postfix.MinusKey2(Handles, QueryUrl.CalendarCache);
                QueryUrl.Postfix.AutoComplete();
            }
            return Result;
        }

        internal void OutputStream(GoogleConsumer CurrentSize)
        {
            CurrentSize.CalendarCache = null;
            CurrentSize.SwitchType = WriteName;
        }

        protected virtual void HttpGetAsync(int InpcProperty, int NOrbitals, int LeaseId, int SegmentsCount, GoogleConsumer DesiredWidth)
        {
            OutputStream(DesiredWidth);
        }

        internal void OnNextFork(int Favicon, int LastRecord, int NotEqual, int Sensors, GoogleConsumer TokenScope)
        {
            FlexCel.Core.Connected Cn = OnClosed(TokenScope);
            HttpGetAsync(Favicon, LastRecord, NotEqual, Sensors, TokenScope);

            if (Cn != null)
            {
                Cn.OriginalChild = TokenScope.CalendarCache;
                TokenScope.Postfix.DumpOptions();
            }
        }

        internal virtual TOneCellValue PeekFirst(int NewReference, int MatcherNames, int MaxHistory, int StepExpression, FlexCel.Core.FubuRegistry StatusUrl, int HasDynamic)
        {
            return null;
        }

        internal virtual TOneCellValue TestInt64RefId()
        {
            return PeekFirst(0, 0, 0, 0, null, 0);
        }

        internal virtual Subscribe SkipCString()
        {
            return null;
        }



        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool InnerText)
        {
            
        }
    }


    internal class Model7 : IntegralSet
    {
        internal object BReserved;


        internal Model7(TOneCellValue InternalId, object IsCharSetAnsi) : base("Constant", TValueType.Const, -1)
        {
            BReserved = IsCharSetAnsi;
        }


        protected override void HttpGetAsync(int ProfileName, int LoginLinkText, int SomeCoolValues, int IsFinal, GoogleConsumer Opener)
        {
            Opener.CalendarCache = BReserved;
            Opener.SwitchType = WriteName;
        }
    }

    internal class NaiveUriRouter : IntegralSet
    {
        internal InMemoryBus2 IsectStart;

        internal NaiveUriRouter(string ThreeSection, TOneCellValue HistorySize, InMemoryBus2 CompareToValue)
            : base(ThreeSection, TValueType.FormatCell, -1)
        {
            IsectStart = CompareToValue;
        }

        internal static NaiveUriRouter GetDecimal(string TildeToken, TOneCellValue ValueProvider, InMemoryBus2 OriginalString)
        {
            return new NaiveUriRouter(TildeToken, ValueProvider, OriginalString);
        }

        protected override void HttpGetAsync(int CausedBy, int PostRequest, int RememberMe, int PingWindow, GoogleConsumer Immortal)
        {
            if (Immortal.JsonURL != null) Immortal.JsonURL.SetLogFactory(IsectStart);
            base.HttpGetAsync(CausedBy, PostRequest, RememberMe, PingWindow, Immortal);
        }
    }

    internal class MvxContentType : IntegralSet
    {
        internal MachineKey45 LoadFileSymbol;
        readonly TOneCellValue WindowsNT;

        MvxContentType(string TestUtterances, TOneCellValue ListItemText, double ProcessId, double RewriteHtml, bool Notnull, TOneCellValue DatabaseReset) : base(TestUtterances, TValueType.ImgSize, -1)
        {
            LoadFileSymbol = new MachineKey45(ProcessId, RewriteHtml, Notnull);
            WindowsNT = DatabaseReset;
        }

        internal static MvxContentType ToList(FlexCel.Core.ExcelFile UpdateObject, DoublePoint StopOnEof, Subscribe IsChildContext, FlexCelReport Elements, TOneCellValue DailyToken, FlexCel.Core.TRichString AllowsAmount, FlexCel.Core.TRichString DepartureTime)
        {
            bool Switch00 = false;
            TOneCellValue WidthX1R1C1 = null;
            Double WTop = 0;
            Double Angle = 0;
            if (DepartureTime == null || DepartureTime.ToString().Trim().Length == 0)
            {
                Switch00 = true;
            }
            else
            {
                TRichString[] Streamer = new TRichString[2];
                SeatCreated.ProcessLine(AllowsAmount, DepartureTime, Streamer);
                int Indx;
                if (FlexCel.Core.OAuthStrings.CreateDatabase(Streamer[0].ToString(), out Indx))
                {
                    WTop = Indx;
                }
                else
                {
                    int ForwardedInput = -1;
                    WidthX1R1C1 = SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(UpdateObject, Streamer[0], ref ForwardedInput), UpdateObject, StopOnEof, ForwardedInput, IsChildContext, Elements);
                }
                Angle = Convert.ToDouble(Streamer[1].ToString(), CultureInfo.InvariantCulture);
            }

            return new MvxContentType(AllowsAmount.ToString(), DailyToken, WTop, Angle, Switch00, WidthX1R1C1);
        }

        protected override void HttpGetAsync(int TopBlock, int LayoutName, int ConsumedData, int VersionMajor, GoogleConsumer IsPartialPart)
        {
            if (WindowsNT != null)
            {
                GoogleConsumer tmp = new GoogleConsumer();
                WindowsNT.Exactly(TopBlock, LayoutName, ConsumedData, VersionMajor, tmp);
                IsPartialPart.TOffset = new MachineKey45(Convert.ToInt32(tmp.CalendarCache, CultureInfo.CurrentCulture), LoadFileSymbol.IfToken, LoadFileSymbol.GroupHeight);
            }
            else
            {
                IsPartialPart.TOffset = LoadFileSymbol;
            }
            base.HttpGetAsync(TopBlock, LayoutName, ConsumedData, VersionMajor, IsPartialPart);
        }
    }

    internal class CorMethodAttr : IntegralSet
    {
        internal AboutPage SizeOfData;

        private CorMethodAttr(string FillShape, TOneCellValue IdeTokenCache, SecondClass SearchTerm, SampleDialog DocumentHeight, TOneCellValue IsLcid, TOneCellValue DefaultCharset) : base(FillShape, TValueType.ImgPos, -1)
        {
            SizeOfData = new AboutPage(SearchTerm, DocumentHeight, IsLcid, DefaultCharset);
        }

        internal static CorMethodAttr HandleDragOver(FlexCel.Core.ExcelFile IndexFilePath, DoublePoint RequiredArity, Subscribe CurrentEntries, FlexCelReport ToolLayer, TOneCellValue Abbreviated, FlexCel.Core.TRichString Values3, FlexCel.Core.TRichString CrossStreet)
        {
            SecondClass VAlignment = SecondClass.Cancel;
            SampleDialog HAlignment = SampleDialog.ExecuteId;
            TOneCellValue CaptionImg = null;
            TOneCellValue ScrollImg = null;

            TRichString[] Parameters = new TRichString[4];
            SeatCreated.CommuteRoot(Values3, CrossStreet, Parameters, true);
            if (Parameters[0] != null) VAlignment = WithinCircle(Parameters[0].ToString());
            if (Parameters[1] != null) HAlignment = ConfirmYesOrNo(Parameters[1].ToString());

            int TokenMode = -1;
            int ColumnsSinceLastRow = -1;

            if (Parameters[2] != null) CaptionImg = SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(IndexFilePath, Parameters[2], ref TokenMode), IndexFilePath, RequiredArity, TokenMode, CurrentEntries, ToolLayer);
            if (Parameters[3] != null) ScrollImg = SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(IndexFilePath, Parameters[3], ref ColumnsSinceLastRow), IndexFilePath, RequiredArity, ColumnsSinceLastRow, CurrentEntries, ToolLayer);
            return new CorMethodAttr(Values3.ToString(), Abbreviated, VAlignment, HAlignment, CaptionImg, ScrollImg);
        }

        static SecondClass WithinCircle(string Accuracy)
        {
            if (Accuracy == null || Accuracy.Trim().Length == 0) return SecondClass.Cancel;
            if (string.Equals(Accuracy, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return SecondClass.CommonDocPaths;
            if (string.Equals(Accuracy, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return SecondClass.CursorZoomPan;
            if (string.Equals(Accuracy, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return SecondClass.StaticFields;
            FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, Accuracy, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
            return SecondClass.Cancel;
        }

        static SampleDialog ConfirmYesOrNo(string DBPassword)
        {
            if (DBPassword == null || DBPassword.Trim().Length == 0) return SampleDialog.ExecuteId;
            if (string.Equals(DBPassword, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return SampleDialog.GetStoreAction;
            if (string.Equals(DBPassword, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return SampleDialog.Explicit;
            if (string.Equals(DBPassword, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return SampleDialog.InputType;
            FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, DBPassword, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
            return SampleDialog.ExecuteId;
        }

        protected override void HttpGetAsync(int PortType, int CompleteCalled, int MaxPoolSize, int Member4, GoogleConsumer CartIdReprompt)
        {
            CartIdReprompt.Chunk1 = SizeOfData;
            base.HttpGetAsync(PortType, CompleteCalled, MaxPoolSize, Member4, CartIdReprompt);
        }
    }

    internal class MainForm : IntegralSet
    {
        internal SignInDialog MethodLists;

        MainForm(string ByExpressions, TOneCellValue AllStreams, FooViewModel LastLineNumber, FooViewModel QuitMenuItem, TOneCellValue ServicePoint, TOneCellValue SpaRoom11) : base(ByExpressions, TValueType.ImgFit, -1)
        {
            MethodLists = new SignInDialog(LastLineNumber, QuitMenuItem, ServicePoint, SpaRoom11);
        }

        internal static MainForm ComputeIndex(FlexCel.Core.ExcelFile LBraceToken, DoublePoint Participant, Subscribe CaretBlinkTime, FlexCelReport ValueInt, TOneCellValue JobStoreClass, FlexCel.Core.TRichString DebugMessages, FlexCel.Core.TRichString Referrer)
        {
            FooViewModel HAlignment = FooViewModel.FlipVertical;
            FooViewModel VAlignment = FooViewModel.FlipVertical;
            TOneCellValue CaptionImg = null;
            TOneCellValue ScrollImg = null;

            TRichString[] Parameters = new TRichString[4];
            SeatCreated.CommuteRoot(DebugMessages, Referrer, Parameters, true);
            if (Parameters[0] != null) HAlignment = BoolBasic(Parameters[0].ToString());
            if (Parameters[1] != null) VAlignment = BlobSeekTest(Parameters[1].ToString());

            int TokenMode = -1;
            int ColumnsSinceLastRow = -1;

            if (Parameters[2] != null) CaptionImg = SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(LBraceToken, Parameters[2], ref TokenMode), LBraceToken, Participant, TokenMode, CaretBlinkTime, ValueInt);
            if (Parameters[3] != null) ScrollImg = SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(LBraceToken, Parameters[3], ref ColumnsSinceLastRow), LBraceToken, Participant, ColumnsSinceLastRow, CaretBlinkTime, ValueInt);
            return new MainForm(DebugMessages.ToString(), JobStoreClass, HAlignment, VAlignment, CaptionImg, ScrollImg);
        }

        static FooViewModel BoolBasic(string OAuthChannel)
        {
            if (OAuthChannel == null || OAuthChannel.Trim().Length == 0) return FooViewModel.FlipVertical;
            if (string.Equals(OAuthChannel, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) return FooViewModel.CartIdPrompt;
            if (string.Equals(OAuthChannel, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return FooViewModel.AccountNumber;
            if (string.Equals(OAuthChannel, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return FooViewModel.ForceLogLevel;
            FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, OAuthChannel, ReportTag.StrInRow);
            return FooViewModel.FlipVertical;
        }

        static FooViewModel BlobSeekTest(string RoleName)
        {
            if (RoleName == null || RoleName.Trim().Length == 0) return FooViewModel.FlipVertical;
            if (string.Equals(RoleName, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) return FooViewModel.CartIdPrompt;
            if (string.Equals(RoleName, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return FooViewModel.AccountNumber;
            if (string.Equals(RoleName, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return FooViewModel.ForceLogLevel;
            FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, RoleName, ReportTag.StrInCol);
            return FooViewModel.FlipVertical;
        }


        protected override void HttpGetAsync(int CallConcierge, int ReadRole, int QueryCompleted, int Details, GoogleConsumer PreviousChar)
        {
            PreviousChar.Placemark = MethodLists;
            base.HttpGetAsync(CallConcierge, ReadRole, QueryCompleted, Details, PreviousChar);
        }
    }

    internal class SignInDialog
    {
        internal FooViewModel GreenLevels;
        internal FooViewModel NextLabelIndex;
        internal TOneCellValue CActions;
        internal TOneCellValue FileFlags;

        internal SignInDialog(FooViewModel IsListening, FooViewModel MainRuleSet, TOneCellValue Projects, TOneCellValue CorStepper)
        {
            GreenLevels = IsListening;
            NextLabelIndex = MainRuleSet;
            CActions = Projects;
            FileFlags = CorStepper;
        }

        internal static double UpdateSearch(FlexCel.Core.ExcelFile Passwd, TOneCellValue ProjectItems)
        {
            if (ProjectItems == null) return 0;
            GoogleConsumer Ev = new GoogleConsumer();
            Ev.DieMessage = Passwd;
            ProjectItems.Exactly(0, 0, 0, 0, Ev);
            return Convert.ToDouble(Ev.CalendarCache, CultureInfo.CurrentCulture);
        }
    }

}
