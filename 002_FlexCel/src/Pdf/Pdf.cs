/*
 * Runs table-driven rules over a CachedRequest cursor of ushort items. TokenRole and CV_pmtype map
 * index lists to PossibleMatch entries and, at each cursor position, try that entry's subtables in
 * order until one reports a match. Subtables locate the current item through NonceDataTable
 * lookups (sorted values or sorted ranges) and then write replacement items (WarningRegions,
 * Reservation), add Win32Exception deltas (InstallCommand, GeneralDTO), or run nested entries
 * through KubernetesSpec, which stops recursion past depth 100. CancelStrings supplies the
 * per-item skip test used while matching context. Indent, HeaderRequest and ThingService are
 * separate helpers: a key-to-slot registry, an immutable drawing-state record, and a buffering CMS
 * signer.
 */
namespace FlexCel.Pdf {
    /// <summary>
    /// Both members throw unconditionally, so any caller that reaches them fails with the message
    /// about CFF font subsetting.
    /// </summary>
    internal class PdbConstant {
        internal void IsSwitchMode(PropertyRule CurrentFrame, uint VisualLines) {
            throw new System.NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
		}

		internal BindingProxy TestMovePoint(Indent HttpStatusCode) {
                    throw new System.NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }
    }
    /// <summary>
    /// Decides whether an item is passed over while matching, from the class AliasScope assigns to
    /// it and the flag bits of the current rule.
    /// </summary>
    internal class CancelStrings {

        public BehaviorGraph AliasScope;

        /// <summary>
        /// Returns true when SetupState must be skipped. The class of SetupState from AliasScope
        /// picks one bit of ByStream: RunOnce tests 2, Setupv2 tests 4, RemoveAccessor tests 8.
        /// Archive and MessageTypes are never skipped, and nothing is skipped while AliasScope is
        /// null. For example, ByStream = 6 skips RunOnce and Setupv2 items but keeps RemoveAccessor
        /// items.
        /// </summary>
        public bool ListQueuesImpl(ushort SetupState, ushort ByStream) {
			if (AliasScope == null) return false;

			switch ((Installer)AliasScope.SourceFor(SetupState))
			{
				case Installer.Archive:
					return false;
				case Installer.RunOnce:
					return (ByStream & 2) != 0;
				case Installer.Setupv2:
					return (ByStream & 4) != 0;
				case Installer.RemoveAccessor:
					return (ByStream & 8) != 0;
				case Installer.MessageTypes:
					return false;
				default:
					// A class value outside the listed cases stops in debug builds; release builds
					// treat the item as not skipped.
					System.Diagnostics.Debug.Assert(false);
					return false;
			}
		}


        /// <summary>
        /// True only when AliasScope gives HasCreatorMaps class number 3. Without a table the
        /// answer is false.
        /// </summary>
        internal bool SetFlyValue(ushort HasCreatorMaps) {
			if (AliasScope == null) return false;
			return AliasScope.SourceFor(HasCreatorMaps) == 3;
		}
    }
    internal class TokenRole : TeamsSample {
        /// <summary>
        /// Each entry of DifferentProp is mapped by TcpPortCmd.MapType to entry indices into
        /// CallerFilePath. Each index gets a full cursor pass; AddLayoutInfo(true) chooses between
        /// two cursor protocols (GetIdAsync/DeleteIndex/IsSingular or
        /// SetMetaInfo/CurriedLambda/CreateUrl). At every position, the entry's subtables are tried
        /// at depth 0.
        /// </summary>
        internal void HasBounds(CachedRequest Negotiate, CancelStrings FontColor) {
			NodeReplaced[] parsingOptions = Negotiate.DifferentProp;
			// A null or empty list leaves the request untouched.
			if (parsingOptions == null || parsingOptions.Length == 0) return;

			for (int i = 0; i < parsingOptions.Length; i++)
			{
				ushort[] nodes = TcpPortCmd.MapType(parsingOptions[i]);
				if (nodes != null)
				{
					for (int j = 0; j < nodes.Length; j++)
					{
						PossibleMatch type = CallerFilePath[nodes[j]];
						if (type.AddLayoutInfo(true))
						{
							Negotiate.GetIdAsync();
                            while (Negotiate.DeleteIndex())
							{
								for (int jj = 0; jj < type.AwaitingReady.Length; jj++)
								{
									SassCompiler action = type.AwaitingReady[jj];
									// The first subtable that returns true ends the search at this
									// position. The cursor advances afterwards whether or not any
									// subtable applied, and null slots are passed over.
									if (action != null) if (action.WithIndex(Negotiate, CallerFilePath, 0, FontColor, type.Before)) break;
								}
                                Negotiate.IsSingular();
							}
						}
						else
						{
							Negotiate.SetMetaInfo();
                            while (Negotiate.CurriedLambda())
							{
								for (int jj = 0; jj < type.AwaitingReady.Length; jj++)
								{
									SassCompiler action = type.AwaitingReady[jj];
									if (action != null) if (action.WithIndex(Negotiate, CallerFilePath, 0, FontColor, type.Before)) break;
								}
                                Negotiate.CreateUrl();
							}
						}
					}
				}
			}
		}
    }
    internal class CV_pmtype : TeamsSample {
        /// <summary>
        /// Same walk as TokenRole.HasBounds but over MemoSaveFail, always with the
        /// SetMetaInfo/CurriedLambda/CreateUrl protocol. It calls DeepEquals, which also carries
        /// IsShutdown and LBracketToken down to the subtables.
        /// </summary>
        internal void SetClusterDns(CachedRequest NumberMoved, int[] IsShutdown, int LBracketToken, CancelStrings IsFooBarred) {
			NodeReplaced[] parsingOptions = NumberMoved.MemoSaveFail;
			if (parsingOptions == null || parsingOptions.Length == 0) return;

			for (int i = 0; i < parsingOptions.Length; i++)
			{
				ushort[] nodes = TcpPortCmd.MapType(parsingOptions[i]);
				if (nodes != null)
				{
					for (int j = 0; j < nodes.Length; j++)
					{
						NumberMoved.SetMetaInfo();
                        while (NumberMoved.CurriedLambda())
						{
							PossibleMatch type = CallerFilePath[nodes[j]];
							for (int jj = 0; jj < type.AwaitingReady.Length; jj++)
							{
								SassCompiler action = type.AwaitingReady[jj];
								// Stops at the first subtable that reports a match for the current
								// position.
								if (action != null) if (action.DeepEquals(NumberMoved, CallerFilePath, 0, IsShutdown, LBracketToken, IsFooBarred, type.Before)) break;
							}
                            NumberMoved.CreateUrl();
						}
					}
				}
			}
		}
    }
    internal class Restrictions {

		private GenClass[] Validator;

		/// <summary>
		/// Replaces any earlier array with HttpsRequired fresh GenClass instances, so the indexer
		/// returns non-null entries. It must run before the indexer is used.
		/// </summary>
		internal void GetBlockList(int HttpsRequired)
		{
			Validator = new GenClass[HttpsRequired];
			for (int i=0; i < Validator.Length; i++)
			{
				Validator[i] = new GenClass();
			}
		}


		public GenClass  this[int Successor] {
			get {return Validator[Successor];}
		}

    }
    internal class SettingAmount {

		internal uint DateTimeNull;

		internal ushort[] Lookup;

			/// <summary>
			/// Keeps a reference to the caller's array rather than a copy, so later changes the
			/// caller makes to it are visible through Lookup.
			/// </summary>
			internal void Copy4b(ushort[] IsInDesignTool)
			{
				Lookup = IsInDesignTool;
			}
		
    }
    internal class WarningRegions : RgbaFixture {

        private int[] InstanceEvents;

            /// <summary>
            /// Allocates the replacement table; AddSetting fills it slot by slot afterwards.
            /// </summary>
            internal void GetLeaseState(int ProcessId) {
				InstanceEvents = new int[ProcessId];
			}
            /// <summary>
            /// Values are stored as short and written back as ushort in WithIndex, so the bit
            /// pattern survives: a stored -1 comes back as 65535.
            /// </summary>
            internal void AddSetting(int TypeFullName, short OptionalInput) {
				InstanceEvents[TypeFullName] = OptionalInput;
			}
            /// <summary>
            /// FlushCount maps item 0 to an index. A miss (negative) or an index outside the table
            /// means the subtable does not apply; otherwise item 0 is replaced by the value stored
            /// at that index.
            /// </summary>
            public override bool WithIndex(CachedRequest StrokeText, DbiHeader IsCData, int RepeatInterval, CancelStrings GetSnapshot, ushort RegexType) {
				int n = FlushCount.TrimLeft(StrokeText.NullNotInEnum(0));
				if (n < 0 || n >= InstanceEvents.Length) return false;
				StrokeText.FindLabel(0, (ushort)InstanceEvents[n]);
				return true;
			}
    }
    /// <summary>
    /// Orders ranges so that overlapping ones compare equal. A binary search with a one-point key
    /// (both bounds equal) then lands on the range that contains that point. TypeNames acts as the
    /// upper bound and SubSource as the lower.
    /// </summary>
    internal class FieldTreeNode : System.Collections.Generic.IComparer<PpidGeneration> {

        public static FieldTreeNode HttpEndpoint = new FieldTreeNode();

        public int Compare(PpidGeneration RemainingSeats, PpidGeneration Nester) {
				if (RemainingSeats.TypeNames < Nester.SubSource) return -1;
				if (Nester.TypeNames < RemainingSeats.SubSource) return 1;
				return 0;
			}
    }
    internal class KubernetesSpec : RgbaFixture {
        /// <summary>
        /// ImageSize is the nesting depth; anything above 100 throws ErrTooManyNestedObjects, which
        /// bounds recursion through entries that refer to each other. Each record's ContextKey
        /// selects an entry of TestLogger, and records whose key is not below EndTag are ignored.
        /// The entry's subtables run one level deeper, stopping at the first one that applies.
        /// </summary>
        protected void MarkFoldEnd(SearchResult[] FireInstanceId, CachedRequest SelectLambda, DbiHeader TestLogger, int ImageSize, int EmailSubject, CancelStrings IsLeaf) {
			if (ImageSize > 100) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);
			for (int i = 0; i < FireInstanceId.Length; i++)
			{
				SearchResult text = FireInstanceId[i];
				if (text.ContextKey < TestLogger.EndTag)
				{
					PossibleMatch outline = TestLogger[text.ContextKey];
					for (int j = 0; j < outline.AwaitingReady.Length; j++)
					{
						SassCompiler child = outline.AwaitingReady[j];
						if (child != null) if (child.WithIndex(SelectLambda, TestLogger, ImageSize + 1, IsLeaf, outline.Before)) break;
					}
				}
			}
		}

        /// <summary>
        /// Same nested dispatch as MarkFoldEnd, for the DeepEquals path. Once all records have run,
        /// AfterMap is called once with CacheDirectory.
        /// </summary>
        protected void ResolveCurrent(SearchResult[] Filename, CachedRequest SerializedType, DbiHeader IsMissing, int Unmute, int CacheDirectory, int[] Occupied, int IssueMarker, CancelStrings CanTimeout) {
			if (Unmute > 100) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);
			for (int i = 0; i < Filename.Length; i++)
			{
				SearchResult text = Filename[i];
				if (text.ContextKey < IsMissing.EndTag)
				{
					PossibleMatch outline = IsMissing[text.ContextKey];
					for (int j = 0; j < outline.AwaitingReady.Length; j++)
					{
						SassCompiler child = outline.AwaitingReady[j];
						if (child != null) if (child.DeepEquals(SerializedType, IsMissing, Unmute + 1, Occupied, IssueMarker, CanTimeout, outline.Before)) break;
					}
				}
			}
			SerializedType.AfterMap(CacheDirectory);
		}
    }
    internal class CeilFunction : KubernetesSpec {

        /// <summary>
        /// The three tables are optional class tables set through NotEmpty, HasAlias and ParseImpl.
        /// VnodeState also changes how SetDetails picks the rule group.
        /// </summary>
        BehaviorGraph SectionName;
		BehaviorGraph VnodeState;
        BehaviorGraph InpcProperty;
        readonly bool InnerList;
        /// <summary>
        /// Groups of rules. Build order is CommandRan3 for the group count, then GetFunction for
        /// each group's size, then Transition for each rule.
        /// </summary>
        ManualQueue[][] Refire;

		public CeilFunction(bool ErrorSubcode)
		{
			InnerList = ErrorSubcode;
		}

		internal void NotEmpty(BehaviorGraph AssignToken)
		{
			SectionName = AssignToken;
		}

		internal void HasAlias(BehaviorGraph IsWarning)
		{
			VnodeState = IsWarning;
		}

        internal void ParseImpl(BehaviorGraph RegisterUrl) {
			InpcProperty = RegisterUrl;
		}

        internal void CommandRan3(int SubJoinQuery) {
			Refire = new ManualQueue[SubJoinQuery][];
		}

        internal void GetFunction(int SpaRoom13, int FormKey) {
			Refire[SpaRoom13] = new ManualQueue[FormKey];
		}

        /// <summary>
        /// Each rule holds three ushort sequences and the nested records to run once the rule
        /// matches.
        /// </summary>
        internal void Transition(int Employee, int ScfEnergy, ushort[] Journal, ushort[] TriggerFlags, ushort[] Renderers, SearchResult[] DaysFormat) {
			Refire[Employee][ScfEnergy] = new ManualQueue();
			Refire[Employee][ScfEnergy].CopyId = Journal;
			Refire[Employee][ScfEnergy].KILLED= TriggerFlags;
			Refire[Employee][ScfEnergy].NumberToGet = Renderers;
			Refire[Employee][ScfEnergy].Callbacks = DaysFormat;
		}

        /// <summary>
        /// Rules in the chosen group are tested in order, starting at offset 1. The first rule
        /// whose TestAndNull succeeds runs its nested records with the count it returned; that ends
        /// the call with true.
        /// </summary>
        public override bool WithIndex(CachedRequest IsReusable, DbiHeader ColonToken, int LongPrimitive, CancelStrings Tooltip, ushort KnownTypeCode) {
			int BaseExt;
			if (!SetDetails(IsReusable, out BaseExt)) return false;
			ManualQueue[] group = Refire[BaseExt];
			for (var i = 0; i < group.Length; i++)
			{
				int Replicator;
				if (group[i].TestAndNull(IsReusable, 1, SectionName, VnodeState, InpcProperty, InnerList, Tooltip, KnownTypeCode, out Replicator))
				{
					MarkFoldEnd(group[i].Callbacks, IsReusable, ColonToken, LongPrimitive, Replicator, Tooltip);
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// DeepEquals counterpart of WithIndex, dispatching the matched rule's records through
        /// ResolveCurrent with MapFunction and ImportsClauses.
        /// </summary>
        public override bool DeepEquals(CachedRequest Criteria, DbiHeader CanShutdown, int NoInlining, int[] MapFunction, int ImportsClauses, CancelStrings SigningHost, ushort CryptoKey) {
			int RemappedToken;
			if (!SetDetails(Criteria, out RemappedToken)) return false;
			ManualQueue[] group = Refire[RemappedToken];
			for (var i = 0; i < group.Length; i++)
			{
				int Replicator;
				if (group[i].TestAndNull(Criteria, 1, SectionName, VnodeState,InpcProperty, InnerList, SigningHost, CryptoKey, out Replicator))
				{
					ResolveCurrent(group[i].Callbacks, Criteria, CanShutdown, NoInlining, Replicator, MapFunction, ImportsClauses, SigningHost);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Item 0 must first be found by FlushCount. When VnodeState is set, its class for item 0
		/// replaces the FlushCount index as the group number. For example, FlushCount index 2 but
		/// class 5 with four groups gives false.
		/// </summary>
		private bool SetDetails(CachedRequest HasThis, out int IsOpen)
		{
			IsOpen = FlushCount.TrimLeft(HasThis.NullNotInEnum(0));
			if (IsOpen < 0) return false;
			if (VnodeState != null) IsOpen = VnodeState.SourceFor(HasThis.NullNotInEnum(0));
			if (IsOpen < 0 || IsOpen >= Refire.Length) return false;
			return true;
		}

    }
    internal class MethodExpr : KubernetesSpec {

        /// <summary>
        /// These are per-position lookup lists. MemberIdString is required, because CreateForIL
        /// reads its length unconditionally; VideoGreeting and Log4jDateBase may stay null.
        /// </summary>
        NonceDataTable[] VideoGreeting;
        NonceDataTable[] MemberIdString;
        NonceDataTable[] Log4jDateBase;
        SearchResult[] FullVersion;

        internal void SetEllipsize(int CreationTime) {
			VideoGreeting = new NonceDataTable[CreationTime];
		}

        internal void ConvertBack(int CapturedScopes) {
			MemberIdString = new NonceDataTable[CapturedScopes];
		}

        internal void EmitAttribute(int MacKey) {
			Log4jDateBase = new NonceDataTable[MacKey];
		}

        internal void Grouping4(int InnerRoot, NonceDataTable Cronexpression) {
			VideoGreeting[InnerRoot] = Cronexpression;
		}

        internal void ThunkName(int TypeSpec, NonceDataTable IndentLevel) {
			MemberIdString[TypeSpec] = IndentLevel;
		}

        internal void UpdateMetadata(int IsCharSetAuto, NonceDataTable InitLocals) {
			Log4jDateBase[IsCharSetAuto] = InitLocals;
		}

        internal void PostPre(int StrokeShape) {
			FullVersion = new SearchResult[StrokeShape];
		}

        internal void VisitText(int RecurringId, SearchResult LuisServiceIds) {
			FullVersion[RecurringId] = LuisServiceIds;
		}

        public override bool WithIndex(CachedRequest IsNestedPublic, DbiHeader RequestQueue, int UploadScript, CancelStrings SubtypeId, ushort QuitMenuItem) {
			int j;
			if (!CreateForIL(IsNestedPublic, SubtypeId, QuitMenuItem, out j)) return false;
			// j + 1 counts the positions from 0 through the last item matched by MemberIdString.
			MarkFoldEnd(FullVersion, IsNestedPublic, RequestQueue, UploadScript, j + 1, SubtypeId);
			return true;
		}

        public override bool DeepEquals(CachedRequest PendingRequest, DbiHeader ParsedValue, int CancelAdjust, int[] ProjectItems, int SpanColor, CancelStrings FinallyBlock, ushort Whatever) {
			int n;
			if (!CreateForIL(PendingRequest, FinallyBlock, Whatever, out n)) return false;

			// n + 1 reaches AfterMap through ResolveCurrent as the span that was consumed.
			ResolveCurrent(FullVersion, PendingRequest, ParsedValue, CancelAdjust, n + 1, ProjectItems, SpanColor, FinallyBlock);
			return true;
		}

		/// <summary>
		/// Matches three runs of items around the cursor, passing over any item CancelStrings
		/// skips. The MemberIdString run is matched at positions 0, 1, 2, …; the VideoGreeting run
		/// at -1, -2, …; the Log4jDateBase run starts right after the last MemberIdString match.
		/// Any lookup miss, or RefreshHandler reporting the position unusable, gives false.
		/// </summary>
		private bool CreateForIL(CachedRequest LabelIndent, CancelStrings LessSource, ushort ExamplePrefix, out int QueryUri)
		{
			QueryUri = -1;
			int u = 0;
			// The loop runs on u, not i: a skipped item advances the position without consuming a
			// table. For example, with two tables and item 1 skipped, positions 0 and 2 are
			// matched and QueryUri ends at 2. With an empty MemberIdString, QueryUri stays -1.
			for (int i = 0; u < MemberIdString.Length; i++) {
				QueryUri += 1;
				if (LabelIndent.RefreshHandler(QueryUri)) return false;
				ushort d = LabelIndent.NullNotInEnum(QueryUri);
				if (!LessSource.ListQueuesImpl(d, ExamplePrefix))
				{
					if (MemberIdString[u].TrimLeft(d) < 0) return false;
					u++;
				}
			}

			if (VideoGreeting != null)
			{
				int t = 0;
				u = 0;
				for (int i = 0; u < VideoGreeting.Length; i++) {
					t -= 1;
					if (LabelIndent.RefreshHandler(t)) return false;
					ushort c = LabelIndent.NullNotInEnum(t);
					if (!LessSource.ListQueuesImpl(c, ExamplePrefix))
					{
						if (VideoGreeting[u].TrimLeft(c) < 0) return false;
						u++;
					}
				}
			}

			if (Log4jDateBase != null)
			{
				int h = QueryUri;
				u = 0;
				for (int i = 0; u < Log4jDateBase.Length; i++) {
					h += 1;
					if (LabelIndent.RefreshHandler(h)) return false;
					ushort x = LabelIndent.NullNotInEnum(h);
					if (!LessSource.ListQueuesImpl(x, ExamplePrefix))
					{
						if (Log4jDateBase[u].TrimLeft(x) < 0) return false;
						u++;
					}
				}
			}
			return true;
		}

    }
    /// <summary>
    /// Replaces item 0 with a value chosen by its FlushCount index, provided the items before and
    /// after it match the ConfirmName and NameContainer lists.
    /// </summary>
    internal class Reservation : RgbaFixture {

        private NonceDataTable[] ConfirmName;
        private NonceDataTable[] NameContainer;
        private ushort[] Origin;
        internal void XMLBody(int Ruleset) {
			ConfirmName = new NonceDataTable[Ruleset];
		}

        internal void SetRulersUnit(int AllowsAmount) {
			NameContainer = new NonceDataTable[AllowsAmount];
		}

        internal void DestroyIcon(int NuSpec, NonceDataTable BlobName) {
			ConfirmName[NuSpec] = BlobName;
		}

        internal void CopyFiles(int TotalBytes, NonceDataTable EventEntryHTML) {
			NameContainer[TotalBytes] = EventEntryHTML;
		}

        internal void GetFileType(int Repeat) {
			Origin = new ushort[Repeat];
		}

        internal void OnReceiving(int SpriteImage, ushort ContentToShow) {
			Origin[SpriteImage] = ContentToShow;
		}

        public override bool WithIndex(CachedRequest FooDependency, DbiHeader NullableDate, int NewLineChars, CancelStrings CaseSensitive, ushort CompiledRegex) {
			int n = FlushCount.TrimLeft(FooDependency.NullNotInEnum(0));
			// The index is checked against Origin before the context, so an uncovered item fails
			// without any context reads.
			if (n < 0 || n >= Origin.Length) return false;
			if (!FromNamespace(FooDependency, CaseSensitive, CompiledRegex)) return false;
			ushort j = Origin[n];
			FooDependency.FindLabel(0, j);
			return true;
		}

        /// <summary>
        /// ConfirmName is matched backwards from position -1 and NameContainer forwards from
        /// position 1. Skipped items move the position without consuming a table, and either list
        /// may be null.
        /// </summary>
        private bool FromNamespace(CachedRequest CategoryName, CancelStrings IsConditional, ushort CreatingStream) {
			if (ConfirmName != null)
			{
				int t = 0;
				for (int u = 0; u < ConfirmName.Length; )
				{
					t--;
					if (CategoryName.RefreshHandler(t)) return false;
					ushort i = CategoryName.NullNotInEnum(t);
					if (!IsConditional.ListQueuesImpl(i, CreatingStream))
					{
						if (ConfirmName[u].TrimLeft(i) < 0) return false;
						u++;
					}
				}
			}

			if (NameContainer != null)
			{
				int w = 0;
				for (int x = 0; x < NameContainer.Length; )
				{
					w += 1;
					if (CategoryName.RefreshHandler(w)) return false;
					ushort f = CategoryName.NullNotInEnum(w);
					if (!IsConditional.ListQueuesImpl(f, CreatingStream))
					{
						if (NameContainer[x].TrimLeft(f) < 0) return false;
						x++;
					}
				}
			}
			return true;
		}
    }
    internal struct Win32Exception {

		internal OwinHttpWriter HeaderAlign;

		internal short ThirdEventId;
		internal short Sources;
		internal short CaretPosition;
		internal short LeftThumb;

		/// <summary>
		/// Each of the four flag properties tests one bit of HeaderAlign and gates one of the four
		/// short deltas in GetJobBuilder.
		/// </summary>
		public bool KeyName
		{
			get {return(HeaderAlign & OwinHttpWriter.JustADouble) != 0;}
		}

		public bool CalendarBase
		{
			get {return (HeaderAlign & OwinHttpWriter.MessageLength) != 0;}
		}

		public bool CanUndo
		{
			get {return (HeaderAlign & OwinHttpWriter.TcpEnvelope) != 0;}
		}

		public bool Combiner
		{
			get {return (HeaderAlign & OwinHttpWriter.StreamId) != 0;}
		}

		/// <summary>
		/// Counts the set bits among the low 8 bits of the flags and returns two per bit. For
		/// example, a flag value of 5 (bits 0 and 2) gives 4.
		/// </summary>
		internal static int ScenarioSetup(OwinHttpWriter RangeStop)
		{
			int j = 0;
			uint b = 1;
			for (int i = 0; i < 8; i++)
			{
				if ((((uint)RangeStop) & b) != 0) j += 2;
				b <<= 1;
			}
			return j;
		}

		/// <summary>
		/// Reads the record at position ResponseFlags and adds each delta whose flag is set to the
		/// matching field. The result is written back with Cancel2; with no flags, nothing is
		/// written back.
		/// </summary>
		internal void GetJobBuilder(CachedRequest UseConfigLocal, int ResponseFlags)
		{
			CommonTypes target = UseConfigLocal.GoToDefinition(ResponseFlags);
			if ((int)HeaderAlign == 0) return;
			if (KeyName) target.ExplicitRole += ThirdEventId;
			if (CalendarBase) target.OffColumnEnd += Sources;
			if (CanUndo) target.UserToken += CaretPosition;
			if (Combiner) target.ApiKey += LeftThumb;
			UseConfigLocal.Cancel2(ResponseFlags,target);
		}
    }
    internal class InstallCommand : RgbaFixture {
        public Win32Exception AndAlso;
        /// <summary>
        /// Every item FlushCount finds receives the same single adjustment at position 0.
        /// </summary>
        public override bool DeepEquals(CachedRequest MyString, DbiHeader DesiredHeight, int VariableInfo, int[] OpenTime, int County, CancelStrings InputBindings, ushort ResourceId) {
			if (FlushCount.TrimLeft(MyString.NullNotInEnum(0)) < 0) return false;

			AndAlso.GetJobBuilder(MyString, 0);
			return true;
		}
    }
    /// <summary>
    /// Orders records by PtMaxPosition. OpenReplica relies on it, so each row of LessEqual must be
    /// sorted ascending by that field.
    /// </summary>
    internal class Ruleset : System.Collections.Generic.IComparer<SpinFunction> {

        public static Ruleset Outputs = new Ruleset();

        public int Compare(SpinFunction Altitude, SpinFunction Subtract) {
			return Altitude.PtMaxPosition.CompareTo(Subtract.PtMaxPosition);
		}
    }
    internal class GeneralDTO : RgbaFixture {
        /// <summary>
        /// Rows are allocated with AtomNonDigits and then NotEmptyGuid for each row.
        /// </summary>
        public SpinFunction[][] LessEqual;

        private BehaviorGraph AssignHash;
        private BehaviorGraph GripSize;

        internal void AtomNonDigits(int MatchIndex) {
			LessEqual = new SpinFunction[MatchIndex][];
		}

        internal void NotEmptyGuid(int InvertedList, int Representation) {
			LessEqual[InvertedList] = new SpinFunction[Representation];
		}

        internal void ShiftTest(BehaviorGraph TaskQueue) {
			AssignHash = TaskQueue;
		}

        internal void EvenSecondDate(BehaviorGraph PropertyChain) {
			GripSize = PropertyChain;
		}

        /// <summary>
        /// When AssignHash is set, the two values are classified by AssignHash and GripSize (both
        /// must be set), and the pair indexes LessEqual directly, with MsDateLocal ignored. The
        /// column bound is checked against row 0, so all rows are expected to share its length.
        /// Otherwise row MsDateLocal is binary-searched for the second value.
        /// </summary>
        private bool OpenReplica(int MsDateLocal, ushort OAuthConsumers, ushort ReadOnlyProxy, out SpinFunction TextContent) {
			if (AssignHash != null)
			{
				int i = AssignHash.SourceFor(OAuthConsumers);
				int d = GripSize.SourceFor(ReadOnlyProxy);
				if (LessEqual.Length < 1 || i < 0 || i >= LessEqual.Length || d < 0 || d >= LessEqual[0].Length) {
					TextContent = new SpinFunction();
					return false;
				}
				TextContent = LessEqual[i][d];
				return true;
			}

			SpinFunction key = new SpinFunction();
			key.PtMaxPosition = ReadOnlyProxy;
			int index = System.Array.BinarySearch(LessEqual[MsDateLocal], key, Ruleset.Outputs);
			if (index < 0)
			{
				TextContent = new SpinFunction();
				return false;
			}
			TextContent = LessEqual[MsDateLocal][index];
			return true;
		}

        public override bool DeepEquals(CachedRequest CloseAll, DbiHeader TestName, int UrlOverride, int[] PreviousPath, int HasParams, CancelStrings ActiveArgument, ushort Utilities) {
			// The FlushCount index of item 0 chooses the row in search mode.
			int i = FlushCount.TrimLeft(CloseAll.NullNotInEnum(0));
			if (i < 0 || i >= LessEqual.Length) return false;

			int j;
			// EscapedQuote yields j, the position of the paired item, using the skip rules of
			// ActiveArgument and Utilities.
			if (!CloseAll.EscapedQuote(ActiveArgument, Utilities, out j)) return false;

			SpinFunction d;
			if (!OpenReplica(i, (ushort)CloseAll.NullNotInEnum(0), (ushort)CloseAll.NullNotInEnum(j), out d)) return false;
			// The record's first adjustment goes to position 0 and the second to position j.
			d.ChunkFooter.GetJobBuilder(CloseAll, 0);
			d.Adress.GetJobBuilder(CloseAll, j);
			return true;
		}
    }
    internal class CharacterClass : RgbaFixture {
        private WithMode[] RemoteUrl;

        internal void Announce(int AddNewLines) {
			RemoteUrl = new WithMode[AddNewLines];
		}

        internal void BuildPartial(int FakeEvents, FubuRegistry MeetingLink) {
			RemoteUrl[FakeEvents].HasDefault = MeetingLink;
		}

        internal void UnsafeCode(int PropInt, FubuRegistry CountChanging) {
			RemoteUrl[PropInt].GlobalCounter = CountChanging;
		}

        /// <summary>
        /// Both items must be found by FlushCount: item 0 gives the entry slot i, and item j gives
        /// slot k.
        /// </summary>
        public override bool DeepEquals(CachedRequest NumberToSkip, DbiHeader NotAString, int CultureNames, int[] AllPlans, int FirstChild, CancelStrings DefaultClosed, ushort IsSynchronized) {
			int i = FlushCount.TrimLeft(NumberToSkip.NullNotInEnum(0));
			if (i < 0 || i >= RemoteUrl.Length) return false;

			int j;
			if (!NumberToSkip.RelocateSymURL(DefaultClosed, IsSynchronized, out j)) return false;
			int k = FlushCount.TrimLeft(NumberToSkip.NullNotInEnum(j));
			if (k < 0 || k >= RemoteUrl.Length) return false;

			// The exit entry of the item at j and the entry of the covered item take part, along
			// with the value derived from the item at j and AllPlans.
			RemoteUrl[k].GlobalCounter.Subsumes(RemoteUrl[i].HasDefault, NumberToSkip, Analytics.TypeChar(NumberToSkip.NullNotInEnum(j), AllPlans), FirstChild, j);
			return true;
		}

    }
    /// <summary>
    /// TrimLeft returns a non-negative index when the value is found; every caller treats a
    /// negative result as not found.
    /// </summary>
    internal abstract class NonceDataTable {

        public abstract int TrimLeft(ushort EqualsKeyword);

    }
    internal class PackageService : NonceDataTable {

        private ushort[] InferredType;
        public void DataConsumer(int CompileUnits) {
			InferredType = new ushort[CompileUnits];
		}

        public void VerifyFormat(int FilterStart, ushort IsLarge) {
			InferredType[FilterStart] = IsLarge;
		}

        /// <summary>
        /// InferredType must be sorted ascending. Array.BinarySearch returns the index on a hit and
        /// a negative complement on a miss: for [3, 7, 9], 7 gives 1 and 8 gives -3.
        /// </summary>
        public override int TrimLeft(ushort UseDBLocks) {
			return System.Array.BinarySearch(InferredType, UseDBLocks);
		}
    }
    /// <summary>
    /// Holds a range start, a range end and the index assigned to the range start.
    /// </summary>
    internal struct LeafEnum {

		public LeafEnum(ushort Stylizer, ushort Emptyweight, ushort DateOnly)
		{
			RandomSlug = Stylizer;
			Processing = Emptyweight;
			Dialect = DateOnly;
		}
        public ushort RandomSlug;
        public ushort Processing;
        public ushort Dialect;
    }
    internal class Artists : System.Collections.Generic.IComparer<LeafEnum> {

        public static Artists IsDBNullMethod = new Artists();

        public int Compare(LeafEnum IsPrivate, LeafEnum Warnings) {
			if (IsPrivate.Processing < Warnings.RandomSlug) return -1;
			if (Warnings.Processing < IsPrivate.RandomSlug) return 1;
			return 0;
		}
    }
    internal class EntityWithNoId : NonceDataTable {
        private LeafEnum[] Lookup95;
        public void GetUnmanaged(int ViewCache) {
			Lookup95 = new LeafEnum[ViewCache];
		}

        /// <summary>
        /// The one-point key finds the range that contains Program, and the result counts on from
        /// the range's base index. For the range (10, 20, 5), the value 13 gives 5 + 13 - 10 = 8.
        /// Ranges must be sorted and must not overlap.
        /// </summary>
        public override int TrimLeft(ushort Program) {
			LeafEnum key = new LeafEnum(Program, Program, 0);
			int i = System.Array.BinarySearch(Lookup95, key, Artists.IsDBNullMethod);
			if (i < 0) return -1;
			return Lookup95[i].Dialect + Program - Lookup95[i].RandomSlug;
		}

        internal void StoreElements(int GetName, ushort NIndexesWas, ushort NewToken, ushort HttpConflict) {
			Lookup95[GetName] = new LeafEnum(NIndexesWas, NewToken, HttpConflict);
		}
    }
    /// <summary>
    /// The base List constructor copies the collection's elements, so later changes to ParentNode
    /// are not seen.
    /// </summary>
    internal class XmlBamlElement : System.Collections.Generic.List<ushort> {
        internal XmlBamlElement(System.Collections.Generic.ICollection<ushort> ParentNode) : base(ParentNode) {
        }
    }
    internal class Indent {

		/// <summary>
		/// Builds the reverse map, slot to key. This relies on the stored values being the distinct
		/// numbers 0 to Count - 1: {100→0, 42→1} gives [100, 42].
		/// </summary>
		internal int[] AddTopLevel() {
			int[] entries = new int[DatabaseOpener.Count];
			foreach (int key in DatabaseOpener.Keys)
			{
				entries[DatabaseOpener[key]] = key;
			}
			return entries;
		}

		internal bool OpenReadAsync(int OnceOnly) {
			return DatabaseOpener.ContainsKey(OnceOnly);
		}

		public int RememberMeText {
			get { return DatabaseOpener.Count; }
		}

		internal bool DeleteNonce(int CheckedToken, out int NamingStyle) {
			return DatabaseOpener.TryGetValue(CheckedToken, out NamingStyle);
		}

		/// <summary>
		/// Dictionary.Add throws on a key that is already present.
		/// </summary>
		internal void WriteLeb128(int Events, int MsDateUtc) {
			DatabaseOpener.Add(Events, MsDateUtc);
		}

		/// <summary>
		/// Registers the key-to-slot pair and then hands the slot and DeltaSinceLast to
		/// PathNotFound.
		/// </summary>
		internal void ForSourceType(int Extent, int ThreadPoolType, MemberRefProps DeltaSinceLast) {
			WriteLeb128(Extent, ThreadPoolType);
			PathNotFound.UserSetupUrl(ThreadPoolType, DeltaSinceLast);
		}

		/// <summary>
		/// Returns the largest key, or 0 when the dictionary is empty or no key is positive.
		/// </summary>
		internal int DeleteDefault() {
			int restoreFour = 0;
			foreach (int font in DatabaseOpener.Keys)
				if (font > restoreFour) restoreFour = font;
			return restoreFour;
		}

		internal void SetLineLength(FlexCel.Core.DockObject TryBlock) {
			// Keys are cast to uint, so a negative key would arrive as a large value.
			foreach (int key in DatabaseOpener.Keys)
				TryBlock.Add((uint)key);
		}


		internal System.Collections.Generic.Dictionary<int, int> DatabaseOpener = new System.Collections.Generic.Dictionary<int, int>();

		internal CV_LineSection PathNotFound = new CV_LineSection();
    }
    internal class HeaderRequest
	{
        internal readonly FlexCel.Core.TUIColor StateMouseOver;
		internal readonly TaskEx SyncObject;
		internal readonly FlexCel.Core.TUIHatchStyle FullSize;
		internal readonly FlexCel.Core.TUIColor JobDetail;
		internal readonly double Applicables;
		internal readonly FlexCel.Core.TUIDashStyle FindId;
		internal readonly FlexCel.Core.TLineCap LineTerminator;
		internal readonly FlexCel.Core.TLineJoin StateUnfocused;
		internal readonly double CbSize;
		internal double[] CellSize;

		internal HeaderRequest(FlexCel.Core.TUIColor Poweroutput, TaskEx SendEmails, FlexCel.Core.TUIHatchStyle RegexValidator, FlexCel.Core.TUIColor RawImage, double RotationZ, FlexCel.Core.TUIDashStyle Duration,
			FlexCel.Core.TLineCap SkipFrames, FlexCel.Core.TLineJoin DateTimeLocal, double IfMatchETag, double[] Discount)
		{
			StateMouseOver = Poweroutput;
			FullSize = RegexValidator;
			JobDetail = RawImage;
			Applicables = RotationZ;
			SyncObject = SendEmails;
			FindId = Duration;
			LineTerminator = SkipFrames;
			StateUnfocused = DateTimeLocal;
			CbSize = IfMatchETag;
			// The array is cloned, so later changes the caller makes to Discount do not alter this
			// record; Discount must not be null.
			CellSize = (double[])Discount.Clone();
		}
	}
    internal class ThingService : TPdfSigner {
        /// <summary>
        /// Buffers every byte passed to Write until GetSignature signs them.
        /// </summary>
        private System.IO.MemoryStream DurableField;
        [FlexCel.Core.Borrower]
        private System.Security.Cryptography.Pkcs.CmsSigner VariableRefA;

        internal ThingService(System.Security.Cryptography.Pkcs.CmsSigner Inline) {
            DurableField = new System.IO.MemoryStream();
            VariableRefA = Inline;
        }
        /// <summary>
        /// Gets a <see cref="System.Security.Cryptography.Pkcs.CmsSigner">CmsSigner</see> with the signing options. You can use this object to set additional properties.
        /// </summary>        
        public System.Security.Cryptography.Pkcs.CmsSigner Steppers {
            get { return VariableRefA; }
        }
        /// <inheritdoc/>
        public override void Write(byte[] FastDecode, int DoubleProperty, int DeleteAllTasks) {
            DurableField.Write(FastDecode, DoubleProperty, DeleteAllTasks);
        }

        /// <inheritdoc/>
        public override byte[] GetSignature() {
            // The signature is detached: it covers the buffered bytes without embedding them. The
            // buffer is closed and released before signing, so GetSignature can be used only once,
            // and Write fails after it.
            System.Security.Cryptography.Pkcs.SignedCms signedCms = new System.Security.Cryptography.Pkcs.SignedCms(new System.Security.Cryptography.Pkcs.ContentInfo(this.DurableField.ToArray()), detached: true);
            this.DurableField.Close();
            this.DurableField = null;
            signedCms.ComputeSignature(VariableRefA, true);
            return signedCms.Encode();
        }
        /// <inheritdoc/>
        public override int EstimateLength() {
            // Signs three placeholder bytes only to measure the encoded size. Because the
            // signature is detached, the content size does not enter the result, but each call
            // performs a real signing operation.
            System.Security.Cryptography.Pkcs.SignedCms signedCms = new System.Security.Cryptography.Pkcs.SignedCms(new System.Security.Cryptography.Pkcs.ContentInfo(new byte[] { 1, 2, 3 }), detached: true);
            signedCms.ComputeSignature(VariableRefA, true);
            return signedCms.Encode().Length;
        }

        protected override void Dispose(bool EmitCount)
		{
			base.Dispose(EmitCount);
			// The buffer may already have been released by GetSignature, hence the null check.
			if (EmitCount && DurableField != null)
			{
				DurableField.Close();
				DurableField = null;
			}
        }

    }
}
