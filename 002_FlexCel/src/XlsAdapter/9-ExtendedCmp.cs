using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Linq;

#if (MONOMAC || MONOTOUCH || __ANDROID__ || WINDOWS_UWP || WindowsCE)
#else
using System.Xml.Schema;
#endif

namespace FlexCel.XlsAdapter

{
    internal struct PngSerializer
    {
        internal int HasPaddingLeft;
        internal IntRect Idictionary;
        internal bool ClaimedXri;

        internal PngSerializer(int HardwareId, IntRect NoWildcardUri, bool TraceEventType)
        {
            HasPaddingLeft = HardwareId;
            Idictionary = NoWildcardUri;
            ClaimedXri = TraceEventType;
        } 
    }

    internal class LongParser<K,T> where T : PopOperation<K>  where K : ConsoleLogger
  
    {      
        private readonly List<T> ValueFactory;

        internal LongParser()
        {
            ValueFactory = new List<T>();
        }

        internal List<T> TimeDelta => ValueFactory;

        internal void MvxWrap(TXlsCellRange ConditionType, int AcceptTypes, int ItemBox, FakePolicy3 SpaRoom13)
        {
            for (int i = 0; i < TimeDelta.Count; i++)
            {
                T p = TimeDelta[i];
                if ((object)p != null)
                    p.OutputJson(ConditionType, AcceptTypes, ItemBox, SpaRoom13);
            }
        }

        internal void AddActionFor(TXlsCellRange WriterSettings, int ControlWorkQ, int ViewState, FakePolicy3 IsConstrained)
        {
            for (int i = 0; i < TimeDelta.Count; i++)
            {
                T p = TimeDelta[i];
                if ((object)p != null)
                    p.GetDockBar(WriterSettings, ControlWorkQ, ViewState, IsConstrained);
            }
        }

        internal void TestBit(string ReplaceMode, string GroupKeyword)
        {
            for (int i = 0; i < TimeDelta.Count; i++)
            {
                T p = TimeDelta[i];
                if ((object)p != null)
                    p.GetEngine(ReplaceMode, GroupKeyword);
            }
        }

        internal virtual void HandleLineEnd(LongParser<K, T> TenantId, FakePolicy3 WordWrap)
        {
            for (int i = 0; i < ValueFactory.Count; i++)
                TenantId.ValueFactory.Add((object)ValueFactory[i] == null ? default(T) : (T)ValueFactory[i].HandleOrderBy(WordWrap));
        }

		internal void TestArrayEmpty(int GoToFileReturn, int RegisterText, DynamicSchema ScheduledItems)
		{
			for (int i = 0; i < TimeDelta.Count; i++)
			{
				T p = TimeDelta[i];
				if ((object)p != null)
					p.MarkErrorLines(GoToFileReturn, RegisterText, ScheduledItems);
			}
		}
	}


    internal abstract class PopOperation<T> where T : ConsoleLogger
    {
        abstract internal long LoggingRules { get; }
        private FlexCel.XlsAdapter.TXlsxAttribute[] DbConfig;
        protected List<T> VoidMethod;

        abstract internal PopOperation<T> ReadTextFrom();

        protected PopOperation()
        {
            VoidMethod = new List<T>();
        }
              
        protected void ParseUndefined(IntParser CorObjectValue, bool Questions)
        {
            var attr = new List<TXlsxAttribute>();
         
            if (Questions)
                attr.Add(new FlexCel.XlsAdapter.TXlsxAttribute(string.Empty, "invalid", "true", string.Empty));

            foreach (FlexCel.XlsAdapter.TXlsxAttribute att in CorObjectValue.CustomEvent())
            {
                switch (att.Dereference)
                {
                    case "id":
                    case "invalid":
                    case "refreshOnLoad":
                    case "upgradeOnRefresh":
                        break;
                    default:
                        attr.Add(att);
                        break;
                }
            }
            DbConfig = attr.ToArray();
        }

        internal void UnZipCatalog(Router3 WatermarkText, string IsMultiline, bool SubNarf)
        {
            if (DbConfig == null) return;
            WatermarkText.ValidateLogOn(IsMultiline, true);
            foreach (FlexCel.XlsAdapter.TXlsxAttribute att in DbConfig)
            {
                if (att.SZARRAY is "http://www.w3.org/2000/xmlns/") continue;

                switch (att.Dereference)
                {
                    case "cacheId":
                        WatermarkText.WhenPaused("cacheId", LoggingRules);
                        break;
                    default:
                        WatermarkText.GetActiveChain(att.NugetFile, att.SZARRAY, att.Dereference, att.Convertor);
                        break;
                }
            }

            if (SubNarf)
            {
                WatermarkText.SetupProcess("refreshOnLoad", true);
                WatermarkText.SetupProcess("upgradeOnRefresh", true);
            }

            foreach (T v in VoidMethod)
            {
                v.TryDequeue(WatermarkText);
            }

            WatermarkText.AsInt32();
        }        

        internal void OutputJson(TXlsCellRange IsShuttingDown, int CanvasSize, int BaseMarkTask, FakePolicy3 GlobalLock)
        {
            for (int i = 0; i < VoidMethod.Count; i++)
            {
                T v = VoidMethod[i];
                if ((object)v != null)
                    v.TestClassMap(IsShuttingDown, CanvasSize, BaseMarkTask, GlobalLock);
            }
        }

        internal void GetDockBar(TXlsCellRange HttpWebRequest, int AddressLine1, int MemberCache, FakePolicy3 IsDeclared)
        {
            for (int i = 0; i < VoidMethod.Count; i++)
            {
                T v = VoidMethod[i];
                if ((object)v != null)
                    v.TestSet(HttpWebRequest, AddressLine1, MemberCache, IsDeclared);
            }
        }

        internal void GetEngine(string SelectedText, string CuisinesGerman)
        {
            for (int i = 0; i < VoidMethod.Count; i++)
            {
                T v = VoidMethod[i];
                if ((object)v != null)
                    v.IsPrimType(SelectedText, CuisinesGerman);
            }
        }

        internal void MarkErrorLines(int Counter4, int ValueIndex, DynamicSchema ImplicitAuth)
        {
            for (int i = 0; i < VoidMethod.Count; i++)
            {
                T v = VoidMethod[i];
                if ((object)v != null)
                    v.ModifyWith(Counter4, ValueIndex, ImplicitAuth);
            }
        }

        internal virtual PopOperation<T> HandleOrderBy(FakePolicy3 CommandType)
        {
            PopOperation<T> v = ReadTextFrom();

            for (int i = 0; i < VoidMethod.Count; i++)
            {
                T p = VoidMethod[i];
                if ((object)p != null)
                    v.VoidMethod.Add((T)TheBuildMethod.SearchWraps((TheBuildMethod) p, CommandType));
            }

            if (DbConfig != null)
            {
                v.DbConfig = new  TXlsxAttribute[DbConfig.Length];
                for (int i = 0; i < DbConfig.Length; i++)
                    v.DbConfig[i] = DbConfig[i];
            }
            return v;
        }
    }


    internal sealed class Numbers: PopOperation<CustomAssert>
    {
        internal string EqualityMask;

        private long AutoLoggerName;
        public bool NameSpace;
        public bool TokenList;
        public bool Wrappers;

        internal override PopOperation<CustomAssert> ReadTextFrom()
        {
            return new Numbers();
        }

        internal static Numbers TestNoId(IntParser NSDiag)
        {
            Numbers ret = new Numbers() { 
                AutoLoggerName = NSDiag.ParseThenBy("cacheId", -1) };
           
            ret.VarWrapsVar(NSDiag, NSDiag.RebuildTree("id"));
            NSDiag.LinkedAccounts();
            return ret;
        }

        internal override long LoggingRules=> AutoLoggerName;

        internal void VarWrapsVar(IntParser RestCMD, string InfoLink)
        {
            RestCMD.WithIdentity(InfoLink, RestCMD.FindId.MediaType, false);
            while (RestCMD.VisitBinary())
            {
                switch (RestCMD.HomogenizeImpl())
                {
                    case "pivotCacheDefinition":
                        UpdateLevels(RestCMD);
                        break;
                    default:
                        RestCMD.InnerRun();
                        break;
                }
            }

            RestCMD.TryHandleCut();
        }

        private void UpdateLevels(IntParser CopyState)
        {
            ParseUndefined(CopyState, true);

            if (CopyState.IsEmptyElement)
            {
                CopyState.VisitBinary();
                return;
            }
            
            string CloseToParent = CopyState.GetToken();
            if (!CopyState.VisitBinary()) return;

            while (!CopyState.RepeatTest3(CloseToParent))
            {
                switch (CopyState.HomogenizeImpl())
                {
                    case "cacheSource":
                        DecodeCookie(CopyState);
                        break;
                    case "cacheFields":
                    case "cacheHierarchies":
                    case "kpis":
                    case "maps":
                    case "tupleCache":
                    case "dimensions":
                    case "calculatedItems":
                    case "calculatedMembers":
                    case "measureGroups":
                    case "extLst":
                    default:
                        VoidMethod.Add(
                            new CustomAssert(CopyState));
                        break;
                }
            }
        }

        private void DecodeCookie(IntParser TodayLower)
        {
            string LocalClose = TodayLower.GetAttribute("type");
            if (LocalClose == "external")
            {
                VoidMethod.Add(new CustomAssert(TodayLower));
                return;
            }

            if (TodayLower.IsEmptyElement)
            {
                TodayLower.VisitBinary();
                return;
            }
            
            string HomeAddress = TodayLower.GetToken();
            long ConnectionId = TodayLower.ParseThenBy("connectionId", -1);

            if (!TodayLower.VisitBinary()) return;

            XmlModeInfo Typehint = new XmlModeInfo(LocalClose, ConnectionId);

            VoidMethod.Add(Typehint);

            while (!TodayLower.RepeatTest3(HomeAddress))
            {
                switch (TodayLower.HomogenizeImpl())
                {
                    case "consolidation":
                        AsActionResult(TodayLower, Typehint);
                        break;
                    case "worksheetSource":
                        RunSingle(TodayLower, Typehint);
                        break;
                    case "extLst":
                    default:
                        UsingNamespace.MatchMethod(ref Typehint.Initializing, new CaseExpr(TodayLower));
                        break;
                }
            }
        }

        private void AsActionResult(IntParser MenuBar, XmlModeInfo FilePattern)
        {
            FilePattern.SumName = new ColumnMapper();
            FilePattern.SumName.IsNullableType(MenuBar);
        }

        private void RunSingle(IntParser ExitFlag, XmlModeInfo TokenValidator)
        {
            TokenValidator.RecursionDepth = new ChromedEnpoint();
            TokenValidator.RecursionDepth.SetUnchecked(ExitFlag);
        }

        internal override PopOperation<CustomAssert> HandleOrderBy(FakePolicy3 DayData)
        {
            Numbers tth = (Numbers)base.HandleOrderBy(DayData);
            tth.NameSpace = NameSpace;
            return tth;
        }
    }

    internal class CustomAssert : ConsoleLogger
    {
        internal CustomAssert(IntParser NormalizedUri) : base(NormalizedUri) {}
    }

    internal class XmlModeInfo : CustomAssert
    {
        private readonly string REGION;
        private readonly long TaskCount;

        internal ChromedEnpoint RecursionDepth;
        internal ColumnMapper SumName;
        internal UsingNamespace Initializing;

        public XmlModeInfo(string FirstExtent, long Association) : base(null)
        {
            REGION = FirstExtent;
            TaskCount = Association;
        }

        internal override void TryDequeue(Router3 TypeFormat)
        {
            TypeFormat.WndProc("cacheSource");
            TypeFormat.CompileModule("type", REGION);
            if (TaskCount > 0)
                TypeFormat.FromHex("connectionId", TaskCount, 0);

            if (RecursionDepth != null)
            {
                RecursionDepth.TestAddGet(TypeFormat);
            }

            if (SumName != null)
            {
                SumName.CreateTestCase(TypeFormat);
            }
                
            TypeFormat.MaybeType(Initializing);

            TypeFormat.ForAll();
        }

        internal override void TestClassMap(TXlsCellRange CursorPosition, int WindowCommands, int LastLineNumber, FakePolicy3 AllTasks)
        {
            if (RecursionDepth != null)
                RecursionDepth.BoolToInt(CursorPosition, WindowCommands, LastLineNumber, AllTasks);

            if (SumName != null)
                SumName.ToStringTest(CursorPosition, WindowCommands, LastLineNumber, AllTasks);
        }

        internal override void TestSet(TXlsCellRange Sprites, int FieldHandle, int PreviousLevel, FakePolicy3 TotalAmount)
        {
            if (RecursionDepth != null)
                RecursionDepth.SpriteImages(Sprites, FieldHandle, PreviousLevel, TotalAmount);

            if (SumName != null)
                SumName.AmbiguousType(Sprites, FieldHandle, PreviousLevel, TotalAmount);
        }

        internal override void IsPrimType(string OptionOne, string AppliesTo)
        {
            if (RecursionDepth != null)
                RecursionDepth.JoinInto(OptionOne, AppliesTo);

            if (SumName != null)
                SumName.TestUnaryPlus(OptionOne, AppliesTo);
        }

        internal override void ModifyWith(int XamlSource, int Stylesheet, DynamicSchema IsPointer)
        {
            if (RecursionDepth != null)
                RecursionDepth.EnterBusy(XamlSource, Stylesheet, IsPointer);
        }
    }

    internal class ColumnMapper
    {
        private string DELEGATE;
        private readonly List<SymWriter> ReplayFromByte;
        private bool AuthOffset;

        public ColumnMapper() 
        {
            ReplayFromByte = new List<SymWriter>();
        }

        internal void CreateTestCase(Router3 FormsService)
        {
            FormsService.WndProc("consolidation");
            FormsService.SetupProcess("autoPage", AuthOffset);
            if (!string.IsNullOrEmpty(DELEGATE))
                FormsService.CompleteTypes(DELEGATE);

            if (ReplayFromByte.Count > 0)
            {
                FormsService.WndProc("rangeSets");
                FormsService.GetPrefix("count", ReplayFromByte.Count);
                foreach (var x in ReplayFromByte)
                    x.RenameArea(FormsService);
                FormsService.ForAll();
            }

            FormsService.ForAll();
        }

        internal void IsNullableType(IntParser SpaRoom8)
        {
            AuthOffset = SpaRoom8.TryHandleRedo("autoPage", false);

            if (SpaRoom8.IsEmptyElement)
            {
                SpaRoom8.VisitBinary();
                return;
            }
            string CloseToParent = SpaRoom8.GetToken();
            if (!SpaRoom8.VisitBinary()) return;

            while (!SpaRoom8.RepeatTest3(CloseToParent))
            {
                switch (SpaRoom8.HomogenizeImpl())
                {
                    case "pages":
                        DELEGATE = SpaRoom8.InnerRun();
                        break;
                    case "rangeSets":
                        FixObjectType(SpaRoom8);
                        break;
                    default:
                        SpaRoom8.InnerRun();
                        break;
                }
            }
        }

        private void FixObjectType(IntParser EventMinute)
        {
            if (EventMinute.IsEmptyElement)
            {
                EventMinute.VisitBinary();
                return;
            }

            string CloseToParent = EventMinute.GetToken();
            if (!EventMinute.VisitBinary()) return;

            while (!EventMinute.RepeatTest3(CloseToParent))
            {
                switch (EventMinute.HomogenizeImpl())
                {
                    case "rangeSet":
                        ReplayFromByte.Add(SymWriter.WithEventType(EventMinute));
                        break;
                    default:
                        EventMinute.InnerRun();
                        break;
                }
            }
        }

        internal void ToStringTest(TXlsCellRange Afternoon, int LengthInMeters, int RemoveDevices, FakePolicy3 Sensitive)
        {
            foreach (var x in ReplayFromByte)
                x.BeforeRollback(Afternoon, LengthInMeters, RemoveDevices, Sensitive);
        }

        internal void AmbiguousType(TXlsCellRange SampleSize, int VimHost, int CtorParams, FakePolicy3 Invoked)
        {
            foreach (var x in ReplayFromByte)
                x.ColumnCount(SampleSize, VimHost, CtorParams, Invoked);
        }

        internal void TestUnaryPlus(string DbAccessor, string QBitCount)
        {
            foreach (var x in ReplayFromByte)
                x.ParseLineRange(DbAccessor, QBitCount);
        }
    }
}
