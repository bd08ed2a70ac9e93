using System.Collections.Generic;

#if (WPF)
using FlexCel.Render;
#elif (AVALONIA || UWP)
using Avalonia.Media;
using FlexCel.Render;
#elif (WINUI)
using Microsoft.UI.Xaml.Media;
using FlexCel.Render;
#elif (MAUI)
using Microsoft.Maui.Graphics;
using FlexCel.Render;
#elif (CoreCross)
using FlexCel.Core;
using FlexCel.Render;
#elif (SilverlightChart)
using System.Windows;
#elif (CSWINFORMS)
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
#else
#endif

namespace FlexCel.XlsAdapter
{
    abstract class ParentClass : ImportExpr
    {
        internal FileParameter[] OldToNew;

        internal OneNoteService Refire;

        public override void ClearTimes(HealthDTO UserMapper)
        {
            base.ClearTimes(UserMapper);
            ParentClass Target = (ParentClass)UserMapper;
            if (OldToNew != null)
            {
                Target.OldToNew = new FileParameter[OldToNew.Length];
                for (int i = 0; i < OldToNew.Length; i++)
                {
                    if (OldToNew[i] != null) Target.OldToNew[i] = OldToNew[i].PeekUpperChar();
                }
            }

            if (Refire != null) Target.Refire = Refire.PageData();
        }

        protected override void ExtraMetaData(FlexCel.Core.ChartSeries DailyToken, FlexCel.Core.ExcelFile ItemLayouts, int UniversalTime, XrdsPublisher TimesTriggered, FlexCel.Core.BotServices PresetBorder)
        {
            base.ExtraMetaData(DailyToken, ItemLayouts, UniversalTime, TimesTriggered, PresetBorder);

            if (OldToNew == null || OldToNew.Length == 0) return;

            foreach (FileParameter FieldIndexT in OldToNew)
            {
                if (FieldIndexT != null)
                {
                    FlexCel.Core.ChartLineOptions MailboxSync = (FieldIndexT.BuildInEvents == null || FieldIndexT.BuildInEvents.ShapeBorder == null) ? null : new FlexCel.Core.ChartLineOptions(FieldIndexT.BuildInEvents.ShapeBorder.Clone());
                    if (FieldIndexT.FaultBlock == ChainUrlParams.HourOfDay0)
                        DailyToken.HorizontalErrorBars = new FlexCel.Core.TChartErrorBars(FlexCel.Core.TChartErrorBarDirection.Horizontal, UnmapMember(FieldIndexT.FIsAggregated), TestUnaryPlus(FieldIndexT.AuthDigest401), !FieldIndexT.CurrentBundle,
                            FieldIndexT.ModuleRef, MailboxSync,
                            InState(FieldIndexT.EdgeBehavior, TimesTriggered, PresetBorder), AddTypeLib(FieldIndexT.EdgeBehavior, ItemLayouts, UniversalTime),
                            InState(FieldIndexT.Opcast, TimesTriggered, PresetBorder), AddTypeLib(FieldIndexT.Opcast, ItemLayouts, UniversalTime));
                    else
                        DailyToken.VerticalErrorBars = new FlexCel.Core.TChartErrorBars(FlexCel.Core.TChartErrorBarDirection.Vertical, UnmapMember(FieldIndexT.FIsAggregated), TestUnaryPlus(FieldIndexT.AuthDigest401), !FieldIndexT.CurrentBundle,
                            FieldIndexT.ModuleRef, MailboxSync,
                            InState(FieldIndexT.EdgeBehavior, TimesTriggered, PresetBorder), AddTypeLib(FieldIndexT.EdgeBehavior, ItemLayouts, UniversalTime),
                            InState(FieldIndexT.Opcast, TimesTriggered, PresetBorder), AddTypeLib(FieldIndexT.Opcast, ItemLayouts, UniversalTime));

                }
            }
        }

        protected override void SetRegisters(FlexCel.Core.ExcelFile HandlerFactory, int SecondOne, FlexCel.Core.TChartErrorBars OnSerialized, FlexCel.Core.TChartErrorBars SecretKey)
        {
            base.SetRegisters(HandlerFactory, SecondOne, OnSerialized, SecretKey);
            OldToNew = null;

            int OnNestedMessage2;
            
            if (OnSerialized == null)
            {
                if (SecretKey == null) return;
                OnNestedMessage2 = 1;
            }
            else if (SecretKey == null)
                OnNestedMessage2 = 1;
            else
                OnNestedMessage2 = 2;

            OldToNew = new FileParameter[OnNestedMessage2];
            int OnNestedMessage = 0;
            if (OnSerialized != null)
            {
                OldToNew[OnNestedMessage] = GetImageSource(HandlerFactory, SecondOne, OnSerialized);
                OnNestedMessage++;
            }

            if (SecretKey != null)
            {
                OldToNew[OnNestedMessage] = GetImageSource(HandlerFactory, SecondOne, SecretKey);
                OnNestedMessage++;
            }
        }

        private FileParameter GetImageSource(FlexCel.Core.ExcelFile InpcProperty, int SentimentScore, FlexCel.Core.TChartErrorBars AsBoolean)
        {
            FileParameter FlaggedRecord = new FileParameter();
            FlaggedRecord.FaultBlock = NotifyExited(AsBoolean.Direction);
            FlaggedRecord.FIsAggregated = PerformCall(AsBoolean.BarType);
            FlaggedRecord.AuthDigest401 = TryFindColumn(AsBoolean.ErrorType);
            FlaggedRecord.CurrentBundle = !AsBoolean.IsTShaped;
            FlaggedRecord.ModuleRef = AsBoolean.NumValue;
            if (AsBoolean.LineOptions != null && AsBoolean.LineOptions.Line != null)
            {
                LoadGuidStream(ref FlaggedRecord.BuildInEvents);
                FlaggedRecord.BuildInEvents.ShapeBorder = AsBoolean.LineOptions.Line.Clone();
            }

            FlaggedRecord.EdgeBehavior = InitNew(InpcProperty, SentimentScore, AsBoolean.CustomDefPlus, AsBoolean.CustomValuesPlus);
            FlaggedRecord.Opcast = InitNew(InpcProperty, SentimentScore, AsBoolean.CustomDefMinus, AsBoolean.CustomValuesMinus);
            return FlaggedRecord;
        }

        private NormalRequest InitNew(FlexCel.Core.ExcelFile LazyLoading, int IsDouble, string DocType, object[] JobStoreType)
        { 
            if (string.IsNullOrEmpty(DocType) && JobStoreType == null) 
                return null;
            return IsDigit2(LazyLoading, IsDouble, DocType, JobStoreType, null);
        }

        private TXlsxColorElement TryFindColumn(FlexCel.Core.TChartErrorBarErrorType PaddingRight)
        {
            switch (PaddingRight)
            {
                case FlexCel.Core.TChartErrorBarErrorType.Percentage: return TXlsxColorElement.PlaceHolder1;
                case FlexCel.Core.TChartErrorBarErrorType.FixedValue: return TXlsxColorElement.RxArrayMember;
                case FlexCel.Core.TChartErrorBarErrorType.StdDev: return TXlsxColorElement.LocalIndex;
                case FlexCel.Core.TChartErrorBarErrorType.Custom: return TXlsxColorElement.ThenExpr;
                case FlexCel.Core.TChartErrorBarErrorType.StdErr: return TXlsxColorElement.Setupv2;
                case FlexCel.Core.TChartErrorBarErrorType.None:
                default:
                    return TXlsxColorElement.ThenExpr;
            }
        }

        private MetroBinder PerformCall(FlexCel.Core.TChartErrorBarBarType KeyFile)
        {
            switch (KeyFile)
            {
                case FlexCel.Core.TChartErrorBarBarType.None: return MetroBinder.Resolving;
                case FlexCel.Core.TChartErrorBarBarType.Both: return MetroBinder.Resolving;
                case FlexCel.Core.TChartErrorBarBarType.Plus: return MetroBinder.StateNumber;
                case FlexCel.Core.TChartErrorBarBarType.Minus: return MetroBinder.Shipped;
                default: return MetroBinder.Resolving;
            }
        }

        private ChainUrlParams NotifyExited(FlexCel.Core.TChartErrorBarDirection ShowSpinner) 
        { 
            if (ShowSpinner == FlexCel.Core.TChartErrorBarDirection.Horizontal)
                return ChainUrlParams.HourOfDay0;

            return ChainUrlParams.IsAtEnd;
        }

        string InState(NormalRequest ReadOnlyProxy, XrdsPublisher CounterName, FlexCel.Core.BotServices CuisinesGerman)
        { 
            if (ReadOnlyProxy == null || ReadOnlyProxy.SnSectionHdr == null) 
                return null;
            return VerifyCallback(ReadOnlyProxy.SnSectionHdr.GlobalMembers, CounterName, CuisinesGerman);
        }

        private object[] AddTypeLib(NormalRequest HasLoadError, FlexCel.Core.ExcelFile Co2emission, int LessSource)
        { 
            if (HasLoadError == null) 
                return null;
            string[] UnusedNames; bool UnusedFlag; bool ByRefFlag = false; return FindFnFor(HasLoadError, Co2emission, LessSource, false, out UnusedNames, ref ByRefFlag, true, out UnusedFlag); 
        }

        FlexCel.Core.TChartErrorBarBarType UnmapMember(MetroBinder WriteRole)
        { 
            switch (WriteRole)
            {
                case MetroBinder.Resolving: return FlexCel.Core.TChartErrorBarBarType.Both;
                case MetroBinder.Shipped: return FlexCel.Core.TChartErrorBarBarType.Minus;
                case MetroBinder.StateNumber: return FlexCel.Core.TChartErrorBarBarType.Plus;
                default: return  FlexCel.Core.TChartErrorBarBarType.None;
            }
        }

        FlexCel.Core.TChartErrorBarErrorType TestUnaryPlus(TXlsxColorElement PendingRequest)
        { 
            switch (PendingRequest)
            {
                case TXlsxColorElement.ThenExpr: return FlexCel.Core.TChartErrorBarErrorType.Custom;
                case TXlsxColorElement.RxArrayMember: return FlexCel.Core.TChartErrorBarErrorType.FixedValue;
                case TXlsxColorElement.PlaceHolder1: return FlexCel.Core.TChartErrorBarErrorType.Percentage;
                case TXlsxColorElement.LocalIndex: return FlexCel.Core.TChartErrorBarErrorType.StdDev;
                case TXlsxColorElement.Setupv2: return FlexCel.Core.TChartErrorBarErrorType.StdErr;
                default:  return FlexCel.Core.TChartErrorBarErrorType.None;
            }
        }
        internal override void WriteZero(FlexCel.Core.TXlsCellRange DeviceId, int SpaRoom8, int MacKey, CreateBug DatabaseSchema)
        {
            base.WriteZero(DeviceId, SpaRoom8, MacKey, DatabaseSchema);

            if (OldToNew != null)
            {
                foreach (FileParameter FieldIndexT in OldToNew)
                    if (FieldIndexT != null) FieldIndexT.UnboundType(DeviceId, SpaRoom8, MacKey, DatabaseSchema);
            }

            if (Refire != null && Refire.FirstToSecond != null && Refire.FirstToSecond.FirstLineStart != null) Refire.FirstToSecond.FirstLineStart.SetTest(DeviceId, SpaRoom8, MacKey, DatabaseSchema);
        }

        internal override void MarkTaskTest(FlexCel.Core.TXlsCellRange EmptySubject, int IsInDesignTool, int ExpiredMessage, CreateBug FetchResponse)
        {
            base.MarkTaskTest(EmptySubject, IsInDesignTool, ExpiredMessage, FetchResponse);

            if (OldToNew != null)
            {
                foreach (FileParameter FieldIndexT in OldToNew)
                    if (FieldIndexT != null) FieldIndexT.InitAsync(EmptySubject, IsInDesignTool, ExpiredMessage, FetchResponse);
            }

            if (Refire != null && Refire.FirstToSecond != null && Refire.FirstToSecond.FirstLineStart != null) Refire.FirstToSecond.FirstLineStart.ReadFor(EmptySubject, IsInDesignTool, ExpiredMessage, FetchResponse);
        }

        internal override void GetModuleList(string ResultString, string DocumentLength)
        {
            base.GetModuleList(ResultString, DocumentLength);

            if (OldToNew != null)
            {
                foreach (FileParameter FieldIndexT in OldToNew)
                    if (FieldIndexT != null) FieldIndexT.HitTestCore(ResultString, DocumentLength);
            }

            if (Refire != null && Refire.FirstToSecond != null && Refire.FirstToSecond.FirstLineStart != null) Refire.FirstToSecond.FirstLineStart.ParseAsset(ResultString, DocumentLength);
        }

        internal override void DetectFileType(CreateBug IsModified)
        {
            base.DetectFileType(IsModified);

            if (OldToNew != null)
            {
                foreach (FileParameter FieldIndexT in OldToNew)
                    if (FieldIndexT != null) FieldIndexT.GetDropTarget(IsModified);
            }

            if (Refire != null && Refire.FirstToSecond != null && Refire.FirstToSecond.FirstLineStart != null) Refire.FirstToSecond.FirstLineStart.EnumToString(IsModified);
        }

        internal override void CreateArray()
        {
            base.CreateArray();

            if (OldToNew != null)
            {
                foreach (FileParameter FieldIndexT in OldToNew)
                    if (FieldIndexT != null) FieldIndexT.ValidateToken();
            }

            if (Refire != null && Refire.FirstToSecond != null && Refire.FirstToSecond.FirstLineStart != null) Refire.FirstToSecond.FirstLineStart.IsEolChar();
        }

        internal override void ParseDocument(int IsFooBarred, int ShowError, CreateBug ImageId)
        {
            base.ParseDocument(IsFooBarred, ShowError, ImageId);

            if (OldToNew != null)
            {
                foreach (FileParameter FieldIndexT in OldToNew)
                    if (FieldIndexT != null) FieldIndexT.ScanAssembly(IsFooBarred, ShowError, ImageId);
            }

            if (Refire != null && Refire.FirstToSecond != null && Refire.FirstToSecond.FirstLineStart != null) Refire.FirstToSecond.FirstLineStart.CreateRoom(IsFooBarred, ShowError, ImageId);
        }

        internal override bool TestFieldName()
        {
            if (base.TestFieldName()) return true;
            if (OldToNew != null)
            {
                foreach (FileParameter FieldIndexT in OldToNew)
                    if (FieldIndexT.ToVBNetString()) return true;
            }
            if (Refire != null &&
                Refire.FirstToSecond != null && Refire.FirstToSecond.FirstLineStart != null &&
                Refire.FirstToSecond.FirstLineStart.ScheduleJob()) return true;
            return false;
        }
    }

    class TableAttribute<T> where T:HealthDTO
    {
        internal readonly List<T> LastdayOffset = new List<T>();

        public int Disposition { get { return LastdayOffset.Count; } }

        public TableAttribute<T> ExceptWith()
        {
            TableAttribute<T> MappingLayouts = new TableAttribute<T>();
            if (LastdayOffset != null)
            {
                for (int FalseReturn = 0; FalseReturn < LastdayOffset.Count; FalseReturn++)
                {
                    MappingLayouts.LastdayOffset.Add((T)LastdayOffset[FalseReturn].GetTags());
                }
            }

            return MappingLayouts;
        }

        public T this[int ActionName]
        {
            get { return LastdayOffset[ActionName]; }
        }


        public T PreOrder(T CodeSize)
        {
            LastdayOffset.Add(CodeSize);
            return CodeSize;
        }

        public void InsertReadable(int PhysicalPaths)
        {
            LastdayOffset.RemoveAt(PhysicalPaths);
        }
    }
}
