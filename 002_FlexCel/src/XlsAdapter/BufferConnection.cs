/*
 * Holds a list of parsed elements, each with its own list of child items, and passes notifications
 * from the outer list to each element and then to each child, skipping null entries. KeyMapping is
 * the outer list. GetGuidFunc stores an element's leftover attributes and children and writes them
 * back out. RetryEx reads one element, resolving its cacheId through a lookup and turning each
 * child tag into an item; "location" children become CastEnumerable. Computer and LeafReal32
 * describe a source with an optional range, a name and a sheet, and CastEnumerable holds a range
 * plus header and page counts. Copies are made through WriteBinary, which copies the children into
 * a fresh instance.
 */
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{

	/// <summary>
	/// Outer list of elements. Null slots stay where they are: every broadcast skips them, and
	/// IsLiteralMatch copies them as nulls.
	/// </summary>
	internal class KeyMapping<K, T> where K: ZoomBlurEffect where T : GetGuidFunc<K>
	{
        private readonly List<T> HmacSha1;

        internal KeyMapping()
        {
            HmacSha1 = new List<T>();
        }

        /// <summary>
        /// Returns the live list itself, not a snapshot, so callers add and remove elements on it
        /// directly.
        /// </summary>
        internal List<T> IDontWork
        {
            get { return HmacSha1; }
        }


        /// <summary>
        /// Forwards the arguments unchanged to each non-null element's GetString, which in turn
        /// calls GetRepository on each of its children.
        /// </summary>
        internal void StoreTrigger(TXlsCellRange UserInfo, int TypeInstance, int CurrentContext, HorzJoinRec CANCELLED)
        {
            for (int i = 0; i < IDontWork.Count; i++)
            {
                T Atkn = IDontWork[i];
                if (Atkn != null) Atkn.GetString(UserInfo, TypeInstance, CurrentContext, CANCELLED);
            }
        }

        /// <summary>
        /// Same fan-out as StoreTrigger, ending in each child's SetEndLocation.
        /// </summary>
        internal void TrackTraceEx(TXlsCellRange Booking, int SmallInteger, int WasSuccessful, HorzJoinRec FontFamily)
        {
            for (int i = 0; i < IDontWork.Count; i++)
            {
                T Atkn = IDontWork[i];
                if (Atkn != null) Atkn.AutoFormatter(Booking, SmallInteger, WasSuccessful, FontFamily);
            }
        }

        /// <summary>
        /// Ends in each child's PerformDelete. For a Computer child this renames its worksheet
        /// source when the stored name equals the first string, ignoring case.
        /// </summary>
        internal void OnRowChanged(string IsPublic, string TargetFolder)
        {
            for (int i = 0; i < IDontWork.Count; i++)
            {
                T Atkn = IDontWork[i];
                if (Atkn != null) Atkn.EnumParamProps(IsPublic, TargetFolder);
            }
        }

        /// <summary>
        /// Appends to AuthorName's list rather than replacing it, so the target should start empty.
        /// A null element is added as default(T), which keeps positions aligned. The cast holds
        /// because WriteBinary builds its result with GetLength, and RetryEx's GetLength returns a
        /// RetryEx.
        /// </summary>
        internal virtual void IsLiteralMatch(KeyMapping<K, T> AuthorName, HorzJoinRec LabeledLatLngs)
        {
            for (int i = 0; i < HmacSha1.Count; i++)
            {
                AuthorName.HmacSha1.Add(HmacSha1[i] == null ? default(T) : (T)HmacSha1[i].WriteBinary(LabeledLatLngs));
            }
        }

        /// <summary>
        /// Ends in each child's OnDelete.
        /// </summary>
        internal void IsSubclassOf(int LayoutNames, int InitString, TrackedSegment SuggestedState)
        {
            for (int i = 0; i < IDontWork.Count; i++)
            {
                T Atkn = IDontWork[i];
                if (Atkn != null) Atkn.AnalyzeMethod(LayoutNames, InitString, SuggestedState);
            }
        }
	}

	internal abstract class GetGuidFunc<T> where T: ZoomBlurEffect
	{
        /// <summary>
        /// Attributes kept from the input, minus those handled specially. This stays null until
        /// GetIndexerTest runs, and OutputTypes writes nothing while it is null.
        /// </summary>
        private TXlsxAttribute[] IsAdded;
        /// <summary>
        /// Child items, kept in the order they were read or added.
        /// </summary>
        protected List<T> MaxGeneration;

		/// <summary>
		/// Value written in place of any stored cacheId attribute.
		/// </summary>
		internal abstract long IgnoredIfNull { get; }

		/// <summary>
		/// Must return a new, empty instance of the same concrete type. WriteBinary fills it to
		/// make the copy.
		/// </summary>
		internal abstract GetGuidFunc<T> GetLength();

        protected GetGuidFunc()
        {
            MaxGeneration = new List<T>();
        }

        /// <summary>
        /// Rebuilds IsAdded from the reader's attributes. The names id, invalid, refreshOnLoad and
        /// upgradeOnRefresh are dropped, so an "invalid" from the input never survives. When
        /// TimeFormatDay is set, a fresh invalid="true" is placed first instead. cacheId is kept
        /// here and replaced only at output time.
        /// </summary>
        protected void GetIndexerTest(LeafNestTypeEx PaddingBottom, bool TimeFormatDay)
        {
            var StringAnalyzers = new List<TXlsxAttribute>();
            if (TimeFormatDay) StringAnalyzers.Add(new TXlsxAttribute("", "invalid", "true", ""));
            foreach (TXlsxAttribute A in PaddingBottom.ReadSize())
            {
                switch (A.OpenFoldings)
                {
                    case "id":
                    case "invalid":
                    case "refreshOnLoad":
                    case "upgradeOnRefresh":
                        //attribute to treat in a special way.
                        break;

                    default:
                        StringAnalyzers.Add(A);
                        break;
                }
            }
            IsAdded = StringAnalyzers.ToArray();
        }

        internal void OutputTypes(CtorDelegate CallLocation, string ModelResult, bool Tenant)
        {
            // If GetIndexerTest never ran, none of the calls below happen, so the children are not
            // written either.
            if (IsAdded == null) return;

            CallLocation.RequestNull(ModelResult, true);

            foreach (TXlsxAttribute A in IsAdded)
            {
                // Namespace-declaration attributes are skipped.
                if (A.HashHandle == "http://www.w3.org/2000/xmlns/") continue;

                // cacheId is written from the current IgnoredIfNull, not from the text that was
                // read. For RetryEx that value is -1 when no cache was resolved.
                if (A.OpenFoldings == "cacheId")
                {
                    CallLocation.RegisterVar("cacheId", IgnoredIfNull);
                    continue;
                }

                CallLocation.RemoveAccent(A.CurrentStatus, A.HashHandle, A.OpenFoldings, A.SliceSize);
            }

            // Both flags were dropped on read, so they reappear only when Tenant asks for them.
            if (Tenant)
            {
                CallLocation.ReleaseHandle("refreshOnLoad", true);
                CallLocation.ReleaseHandle("upgradeOnRefresh", true);
            }

            // Children are written after all attributes, in list order.
            foreach (T A in MaxGeneration)
            {
                A.FindOperator(CallLocation);
            }

            CallLocation.ReadReference();
        }

        /// <summary>
        /// GetString, AutoFormatter, EnumParamProps and AnalyzeMethod are the second level of
        /// KeyMapping's fan-out: each passes its arguments unchanged to every non-null child.
        /// </summary>
        internal void GetString(TXlsCellRange DebuggerCore, int RouteName, int EmptyMember, HorzJoinRec MappedType)
        {
            for (int i = 0; i < MaxGeneration.Count; i++)
            {
                T Res = MaxGeneration[i];
                if (Res != null) Res.GetRepository(DebuggerCore, RouteName, EmptyMember, MappedType);
            }
        }

        internal void AutoFormatter(TXlsCellRange RotateCW, int IsWrapper, int ExpiresColumn, HorzJoinRec RightMost)
        {
            for (int i = 0; i < MaxGeneration.Count; i++)
            {
                T Res = MaxGeneration[i];
                if (Res != null) Res.SetEndLocation(RotateCW, IsWrapper, ExpiresColumn, RightMost);
            }
        }

        internal void EnumParamProps(string OtherId, string Street)
        {
            for (int i = 0; i < MaxGeneration.Count; i++)
            {
                T Res = MaxGeneration[i];
                if (Res != null) Res.PerformDelete(OtherId, Street);
            }
        }

        internal void AnalyzeMethod(int GroupKeyword, int QueueId, TrackedSegment TestDatabase)
        {
            for (int i = 0; i < MaxGeneration.Count; i++)
            {
                T Atkn = MaxGeneration[i];
                if (Atkn != null) Atkn.OnDelete(GroupKeyword, QueueId, TestDatabase);
            }
        }

        /// <summary>
        /// Builds an empty copy with GetLength and adds each non-null child after passing it
        /// through SetUpFixture.EmitEmbedded. Unlike KeyMapping, nulls are dropped here, so child
        /// positions can shift. The attribute array is new, but it holds the same entries.
        /// </summary>
        internal virtual GetGuidFunc<T> WriteBinary(HorzJoinRec MergeLayerDown)
		{
			GetGuidFunc<T> QueryParser = GetLength();
			for (int i = 0; i < MaxGeneration.Count; i++)
			{
				T Atkn = MaxGeneration[i];
                if (Atkn != null) QueryParser.MaxGeneration.Add((T)SetUpFixture.EmitEmbedded(Atkn, MergeLayerDown));
			}
			// A null IsAdded stays null, so the copy also writes nothing in OutputTypes.
			if (IsAdded != null)
			{
                QueryParser.IsAdded = new TXlsxAttribute[IsAdded.Length];
                for (int j = 0; j < IsAdded.Length; j++)
                {
                    QueryParser.IsAdded[j] = IsAdded[j];
                }
            }

			return QueryParser;
		}
	}

	/// <summary>
	/// Child type that only passes the reader on to its base.
	/// </summary>
	internal class OutputBehavior : ZoomBlurEffect
	{
        internal OutputBehavior(LeafNestTypeEx FullNameCache) : base(FullNameCache) { }
    }

	/// <summary>
	/// Source description written as a "cacheSource" element, with a type, an optional connectionId
	/// and an optional worksheet source.
	/// </summary>
	internal class Computer: OutputBehavior
	{
		private readonly string ValueComparer;
		private readonly long InsertModeImpl;

		/// <summary>
		/// These are filled in from outside after construction. Every use of the first two checks
		/// for null, but ReceivingLock is handed to TestPush even when it is null.
		/// </summary>
		internal LeafReal32 LoggedInName = null;
		internal AspNetResponse WorkingSet64 = null;
		internal TypeDefProps ReceivingLock = null;

		/// <summary>
		/// Passes a null reader to the base, because this object is built in code, not read.
		/// </summary>
		public Computer(string CurrentChar, long OptionTwo): base(null)
		{
			ValueComparer = CurrentChar;
			InsertModeImpl = OptionTwo;
		}

		internal override void FindOperator(CtorDelegate AllVariables)
		{
			AllVariables.ShortDateTest("cacheSource");
			AllVariables.InState("type", ValueComparer);
			// connectionId is written only when it is positive; zero or a negative value leaves it
			// out.
			if (InsertModeImpl > 0) AllVariables.ReadTokenFrom("connectionId", InsertModeImpl, 0L);
            LoggedInName?.SelectCalendar(AllVariables);
            WorkingSet64?.InsertAll(AllVariables);
            AllVariables.TestPush(ReceivingLock);

			AllVariables.MultiFileWrite();
		}

		/// <summary>
		/// Range notifications are passed on only to the two optional members that are set.
		/// </summary>
		internal override void GetRepository(TXlsCellRange ReleaseNotes, int HasUsers, int ShouldBeMapped, HorzJoinRec TokenStoreData)
		{
			LoggedInName?.NotNullOrEmpty(ReleaseNotes, HasUsers, ShouldBeMapped, TokenStoreData);
            WorkingSet64?.RenderTile(ReleaseNotes, HasUsers, ShouldBeMapped, TokenStoreData);
        }

        internal override void SetEndLocation(TXlsCellRange RequestCountry, int FailureReason, int Localities, HorzJoinRec DaysFormat)
		{
			LoggedInName?.RShiftLong(RequestCountry, FailureReason, Localities, DaysFormat);
            WorkingSet64?.ToSubdomain(RequestCountry, FailureReason, Localities, DaysFormat);
        }

        internal override void PerformDelete(string PackageName, string SpaceAsPlus)
		{
			LoggedInName?.FindAllUsers(PackageName, SpaceAsPlus);
            WorkingSet64?.VarWrapsVar(PackageName, SpaceAsPlus);
        }

        /// <summary>
        /// Only the worksheet source reacts to OnDelete.
        /// </summary>
        internal override void OnDelete(int KeyUpdates, int ReadMore, TrackedSegment KeyNonceStore)
		{
			LoggedInName?.AllText(KeyUpdates, ReadMore, KeyNonceStore);
		}

	}

	/// <summary>
	/// Worksheet source with an optional range, a name and a sheet. Each field stays null until
	/// DefineMethod reads it.
	/// </summary>
	internal class LeafReal32
	{
		private  TXlsCellRange MetaRead = null;
		private string NoCodecs = null;
		private string ReorderEvents = null;

		public LeafReal32()
		{
		}

		internal void SelectCalendar(CtorDelegate AllTargets)
		{
			// Wraps the three attributes written by RestartEvery in a "worksheetSource" element.
			AllTargets.ShortDateTest("worksheetSource");
			RestartEvery(AllTargets);
			AllTargets.MultiFileWrite();
		}

		internal void RestartEvery(CtorDelegate CamelCased)
		{
			CamelCased.ParseOrderBy("ref", MetaRead, false);
			CamelCased.InState("name", NoCodecs);
			CamelCased.InState("sheet", ReorderEvents);
		}

		/// <summary>
		/// Reads the attributes, then calls TextSpecBasics on the reader, in the same order as
		/// CastEnumerable.Compose.
		/// </summary>
		internal void CreatePopup(LeafNestTypeEx ExplainEndKey)
		{
			DefineMethod(ExplainEndKey);
			ExplainEndKey.TextSpecBasics();
		}

		internal void DefineMethod(LeafNestTypeEx OrderReference)
		{
			MetaRead = OrderReference.GetRope("ref", false);
			NoCodecs = OrderReference.GetAttribute("name");
			ReorderEvents = OrderReference.GetAttribute("sheet");
		}

		internal void NotNullOrEmpty(TXlsCellRange PhysicalPath, int Component2, int ImportAction, HorzJoinRec County)
		{
			// A source without a range has nothing to adjust.
			if (MetaRead == null) return;

			// Acts only when the sheet name looked up through Ptrmode equals the stored sheet,
			// ignoring case. For example, a stored "Data" matches "DATA".
			if (!string.Equals(County.AppDomains.FetchHostKey(County.Ptrmode), ReorderEvents, System.StringComparison.OrdinalIgnoreCase)) return;

            AddressOp.CreateTextMap(MetaRead, PhysicalPath, Component2, ImportAction, 0);
		}

		/// <summary>
		/// Same checks as NotNullOrEmpty, but hands the range to AddressOp.AreSame.
		/// </summary>
		internal void RShiftLong(TXlsCellRange WhileToken, int BuildNumber, int ParameterCount, HorzJoinRec PaddingRight)
		{
			if (MetaRead == null) return;

            if (!string.Equals(PaddingRight.AppDomains.FetchHostKey(PaddingRight.Ptrmode), ReorderEvents, System.StringComparison.OrdinalIgnoreCase)) return;

			AddressOp.AreSame(MetaRead, WhileToken, BuildNumber, ParameterCount);
		}
 
		/// <summary>
		/// For example, with NoCodecs "Sales", the call ("SALES", "Revenue") changes it to
		/// "Revenue". Any non-matching name leaves it unchanged.
		/// </summary>
		internal void FindAllUsers(string TargetPort, string AuthorCountry)
        {
            if (string.Equals(TargetPort, NoCodecs, System.StringComparison.OrdinalIgnoreCase)) NoCodecs = AuthorCountry;
		}

        /// <summary>
        /// Looks up the stored name in GrowLimit; a negative index means it was not found. When
        /// InferredTypes is false, the entry at that index is removed with TestExcept and then
        /// given to its own TryGetKey.
        /// </summary>
        internal void AllText(int PersistCommit, int LanguageParser, TrackedSegment SearchTerm)
		{
			if (NoCodecs == null) return;

			int y = -1;
            int nr = SearchTerm.GrowLimit.TotalCycle(y, NoCodecs);

			if (nr < 0) return;

			if (!SearchTerm.InferredTypes)
            {
                BuilderBase Atkn = SearchTerm.GrowLimit[nr];
                SearchTerm.TestExcept(nr);
                Atkn.TryGetKey(SearchTerm);
			}
		}
	}

    /// <summary>
    /// Reads one element: its attributes, a cacheId resolved to a cache object, and the child
    /// items.
    /// </summary>
    internal sealed class RetryEx: GetGuidFunc<ContainsASrc>
	{
		internal override GetGuidFunc<ContainsASrc> GetLength()
		{
			// The copy shares the same cache reference. Its children and attributes are filled in
			// afterwards by WriteBinary.
			return new RetryEx() {TimeTriggers = TimeTriggers};	
		}

        private CaseInputModel TimeTriggers = null;

        internal CaseInputModel FciEnergy
        {
            get { return TimeTriggers; }
        }

        /// <summary>
        /// Returns -1 when no cache was resolved, and OutputTypes writes that value as cacheId.
        /// </summary>
        internal override long IgnoredIfNull
        {
            get
            {
                if (TimeTriggers == null) return -1;
                return TimeTriggers.IgnoredIfNull;
            }
        }


        /// <summary>
        /// Attributes are collected first and cacheId resolved next. If ConsumedData is set,
        /// ReleaseLock is called and no children are read. Otherwise children are read while
        /// ReleaseLock returns true, until TestTwoEs matches the value saved from ParseHexString.
        /// </summary>
        internal void GetParser(LeafNestTypeEx IsImported, SnToolTask WelcomeAboard)
        {
            GetIndexerTest(IsImported, false);

            // A missing cacheId gives -1, which leaves TimeTriggers null.
            long P = IsImported.TestContains("cacheId", -1);
            if (P >= 0) TimeTriggers = WelcomeAboard.FirstReadMore(P);
            
            if (IsImported.ConsumedData)
            {
                IsImported.ReleaseLock();
                return;
            }
            

            string OValue = IsImported.ParseHexString();

            if (IsImported.ReleaseLock()) while (!IsImported.TestTwoEs(OValue))
            {
                // Only "location" gets its own parser. Every other tag, listed or not, reaches the
                // default branch and is stored as a generic ContainsASrc.
                switch (IsImported.EnqueueEvents())
                {
                    case "location":
                        PrepareCache(IsImported);
                        break;
                    case "rowItems":
                    case "colItems":
                    case "pivotFields":
                    case "rowFields":
                    case "colFields":
                    case "pageFields":
                    case "dataFields":
                    case "formats":
                    case "filters":
                    case "conditionalFormats":
                    case "chartFormats":
                    case "pivotHierarchies":
                    case "pivotTableStyleInfo":
                    case "rowHierarchiesUsage":
                    case "colHierarchiesUsage":
                    case "extLst":
                    default:
                        MaxGeneration.Add(new ContainsASrc(IsImported));
                        break;
                }
            }
        }

        /// <summary>
        /// Adds the parsed location to the same child list as the generic items.
        /// </summary>
        private void PrepareCache(LeafNestTypeEx RememberMe)
        {
            MaxGeneration.Add(CastEnumerable.Compose(RememberMe));
        }
	}

	/// <summary>
	/// Generic child item built from the reader.
	/// </summary>
	internal class ContainsASrc: ZoomBlurEffect
	{
        internal ContainsASrc(LeafNestTypeEx EmployerIds): base(EmployerIds)
        {
        }
    }

	/// <summary>
	/// Location child with a range, header and data offsets, and page counts.
	/// </summary>
	internal class CastEnumerable: ContainsASrc
	{
		private TXlsCellRange LiveQueue = null;
		private int SameBundle = 0;
		private int UrlTemplate = 0;
		private int InsertSql = 0;
		private int OpBytes = 0;
		private int ReadBatchSize = 0;

        /// <summary>
        /// Private, so instances come only from Compose.
        /// </summary>
        private CastEnumerable() : base(null)
		{
		}

		/// <summary>
		/// A missing integer attribute becomes 0. TextSpecBasics is called on the reader after all
		/// values are read.
		/// </summary>
		internal static CastEnumerable Compose(LeafNestTypeEx DecimalValue)
		{
			CastEnumerable Result = new CastEnumerable();

			Result.LiveQueue = DecimalValue.GetRope("ref", false);
			Result.SameBundle = DecimalValue.TestDbMetadata("firstHeaderRow", 0);
			Result.UrlTemplate = DecimalValue.TestDbMetadata("firstDataRow", 0);
			Result.InsertSql = DecimalValue.TestDbMetadata("firstDataCol", 0);
			Result.OpBytes = DecimalValue.TestDbMetadata("rowPageCount", 0);
			Result.ReadBatchSize = DecimalValue.TestDbMetadata("colPageCount", 0);
			DecimalValue.TextSpecBasics();
			return Result;
		}

		/// <summary>
		/// The three offsets are always written, even when 0. The page counts go through IsSaneTest
		/// with 0 as the extra argument.
		/// </summary>
		internal override void FindOperator(CtorDelegate FireCount)
		{
			FireCount.ShortDateTest("location");
			FireCount.ParseOrderBy("ref", LiveQueue, false);
			FireCount.StringReverse("firstHeaderRow", SameBundle);
			FireCount.StringReverse("firstDataRow", UrlTemplate);
			FireCount.StringReverse("firstDataCol", InsertSql);
			FireCount.IsSaneTest("rowPageCount", OpBytes, 0);
			FireCount.IsSaneTest("colPageCount", ReadBatchSize, 0);

			FireCount.MultiFileWrite();
		}

		internal override void GetRepository(TXlsCellRange NextRowKey, int InlineCssFiles, int NotNullOne, HorzJoinRec OPIdentifier)
		{
			// Acts only when Ptrmode equals WowBuffer, rather than comparing sheet names as
			// LeafReal32 does. The final argument is 1 here and 0 in LeafReal32.
			if (OPIdentifier.Ptrmode != OPIdentifier.WowBuffer) return;

            AddressOp.CreateTextMap(LiveQueue, NextRowKey, InlineCssFiles, NotNullOne, 1);
		}

		internal override void SetEndLocation(TXlsCellRange FontStyle, int EmailHash, int NamedProperty, HorzJoinRec BytesSent)
		{
			if (BytesSent.Ptrmode != BytesSent.WowBuffer) return;

			AddressOp.AreSame(LiveQueue, FontStyle, EmailHash, NamedProperty);
		}
	}

	/// <summary>
	/// Abstract contract with seven members and no shared state.
	/// </summary>
	internal abstract class GeneralAdorner
	{
		internal abstract void ValidateTypes(FlexCel.Core.TObjectProperties NLogDir);

        internal abstract void ExecuteHook(SystemMessage TextBackground, bool LayoutName);

        internal abstract TXlsxChartRefFormula MovePosition();

		internal abstract void MixinImportant(DatePrompt ServerCount, int Pooled, string UserStateId, ListBlobEntry RequiredText);

		internal abstract void ReleaseReader(Secret ArrayRank);
		internal abstract void TestMapReduce(StringOperator SerializedType, int DirectionToken);

        internal abstract FlexCel.Core.EntityWithNoId ScenarioSetup();
	}

    /// <summary>
    /// Factory contract that builds a GeneralAdorner from a reader and an ExcelFile.
    /// </summary>
    internal abstract class TcpConnection
    {
        internal abstract GeneralAdorner OnCanceled(LeafNestTypeEx KnownKeys, FlexCel.Core.ExcelFile ObjectCount);
    }
}
