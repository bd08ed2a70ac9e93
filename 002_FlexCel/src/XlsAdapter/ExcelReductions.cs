/*
 * Holds record classes built on LayerManager and PropertyProps, plus a generic entry list,
 * ProxyDetector<T>, and two subclasses that keep their entries sorted and write them out. The list
 * is re-sorted lazily: appends clear the MaxLocal flag, and the next search, write or range scan
 * sorts it again. ModelType filters on SourceLevel against a range's Top/Bottom and on Max_Rows,
 * while SCM_ACCESS uses RemoveOn against Left/Right and Max_Columns. UserEx groups optional parts
 * whose byte sizes are summed and whose writes run in the same order and under the same
 * conditions. LeafModifier keeps bit flags at offset 19 of a 23-byte buffer.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region XLS guts
    /// <summary>
    /// Passes its id, data and helper unchanged to LayerManager; the two methods have no body.
    /// </summary>
    internal class ProductShort: LayerManager
	{

		internal ProductShort(int PDFPath, byte[] ArrayAssigned, PortsHelper AddDevProperties) : base(PDFPath, ArrayAssigned, AddDevProperties)
		{
        }


        internal void ExecuteNext(TXlsCellRange StartCon, int HtmlSmartTabLayout, int EntranceDate, MessageSender OkDebug)
        {
        }


        internal void GetMemberList(TXlsCellRange Actuals, int Physics, int ArgumentExistsException, MessageSender Reverse)
		{
        }

    }

    internal class ScriptBundle: LayerManager
	{

		internal ScriptBundle(int PDFAdapter, byte[] SimpleString, PortsHelper SetPort) : base(PDFAdapter, SimpleString, SetPort)
		{
        }
    }
    internal class HttpMessage : LayerManager
	{
		internal HttpMessage(int NextUrl, byte[] FormData, PortsHelper StatusChanging) : base(NextUrl, FormData, StatusChanging)
		{
        }
    }
    internal class EqualAdapter : LayerManager
	{

		internal EqualAdapter(int HttpContent, byte[] NameNeed, PortsHelper ClaimProviderName) : base(HttpContent, NameNeed, ClaimProviderName)
		{
        }
    }
    internal class Assigner : LayerManager
	{
		internal Assigner(int JavaScript, byte[] ValueCode, PortsHelper AddInDevProperty) :
            base(JavaScript, ValueCode, AddInDevProperty)
		{
        }
    }

    /// <summary>
    /// Entry list where MinorVersion caps how many entries are written and sized, and AuthorityType
    /// is the id passed to MiDarkBlue when the list is written.
    /// </summary>
    internal abstract class ProxyDetector<T> : ParentClass where T: Installation
    {
        protected int MinorVersion;
        protected int AuthorityType;
        /// <summary>
        /// True only while EmptyNode is known to be sorted; set by AsHtml, cleared by any append or
        /// indexed assignment.
        /// </summary>
        protected bool MaxLocal;

        /// <summary>
        /// Probe entry reused by CheckTarget: only its HeaderView is changed before each binary
        /// search.
        /// </summary>
        protected T Floatpkg;

        protected List<T> EmptyNode;

        /// <summary>
        /// Replacing an entry can break sort order, so MaxLocal is cleared to force a re-sort
        /// before the next search.
        /// </summary>
        protected void IsTypeNullable(T SpaRoom7, int Checkin)
        {
            EmptyNode[Checkin] = SpaRoom7;
            MaxLocal = false;
        }

        internal T this[int CrossStreet]
        {
            get
            {
                return EmptyNode[CrossStreet];
            }
            set
            {
                IsTypeNullable(value, CrossStreet);
            }
        }

        public Installation UpdateRelease(int OnlyFor)
        {
            return EmptyNode[OnlyFor];
        }

        public int TestEvalNoArgs()
        {
            return EmptyNode.Count;
        }

        /// <summary>
        /// Number of entries that will actually be written: with 1100 entries and MinorVersion 1023
        /// this gives 1023, with 40 entries it gives 40.
        /// </summary>
        public int ReadFlyweight()
        {
            return EmptyNode.Count < MinorVersion ? EmptyNode.Count : MinorVersion;
        }

        /// <summary>
        /// True when some entries would be dropped by the MinorVersion cap.
        /// </summary>
        public bool TestDeepClone()
        {
            return EmptyNode.Count > MinorVersion;
        }

        internal void NDCTopTestTest()
        {
            EmptyNode.Clear();
        }

        public abstract void NumberCast(int ClientMode, int OutputCount, int FaqBlank, bool GroupByAlias);

        internal ProxyDetector(int WriteRole)
        {
            MinorVersion = WriteRole;
            MaxLocal = false;
            EmptyNode = new List<T>();
        }

        internal void AsHtml()
        {
            EmptyNode.Sort();
            MaxLocal = true;
        }

        /// <summary>
        /// Sorts first when needed, because BinarySearch assumes sorted input. MappedType ends as
        /// the match index, or the insertion point that keeps order.
        /// </summary>
        internal bool CheckTarget(int MagicDate, out int MappedType)
        {
            if (!MaxLocal) AsHtml();

            Floatpkg.HeaderView = MagicDate;
            // A null comparer makes BinarySearch use Comparer<T>.Default, so ordering comes from
            // T's own comparison. A miss returns the complement of the next larger index.
            MappedType = EmptyNode.BinarySearch(0, EmptyNode.Count, Floatpkg, null);
            bool Found = MappedType >= 0;
            // Example: if the probe sorts between the entries at index 0 and 1, BinarySearch
            // returns -2 and ~(-2) gives 1.
            if (MappedType < 0) MappedType = ~MappedType;

            return Found;
        }


        /// <summary>
        /// Writes SomeField1 entries starting at index NameList; zero or negative counts write
        /// nothing. The count and the length are narrowed to ushort.
        /// </summary>
        private void AdjustBy(ProductsModule EncodedValue, DockToolButton ChangeSets, int NameList, int SomeField1)
        {
            if (SomeField1 <= 0) return;

            // Sorting is needed here so entries are emitted in order even if items were appended
            // since the last search.
            AsHtml();
            int c = SomeField1;

            // The length passed here is 2 bytes for the count plus OffsetWidth bytes per entry,
            // which is 4 less than HeadTags reports for the same count.
            EncodedValue.MiDarkBlue((ushort)AuthorityType, (ushort)(2 + SomeField1 * Installation.OffsetWidth));
            EncodedValue.CommitSingle((ushort)c);

            for (int i = NameList; i < NameList + SomeField1; i++)
            {
                EncodedValue.IsExtension(EmptyNode[i].SelectTrigger(), Installation.OffsetWidth);
            }


        }

        /// <summary>
        /// The base version only sorts and marks the start index as unset with -1. Subclasses fill
        /// in start and count, and callers pass count in as 0.
        /// </summary>
        protected virtual void CreatePrepared(TXlsCellRange OnLabel, ref int PaintBrushes, ref int NeedLocation)
        {

            AsHtml();

            PaintBrushes = -1;
        }

        /// <summary>
        /// Size for n written entries: 0 when n is 0, otherwise 6 + n * OffsetWidth, so 3 entries
        /// with OffsetWidth w give 6 + 3w.
        /// </summary>
        internal static long HeadTags(int IsByReference)
        {
            if (IsByReference == 0) return 0;
            return (long)(6 + IsByReference * Installation.OffsetWidth);
        }

        /// <summary>
        /// A null range means the whole list; otherwise only the entries inside the range are
        /// written. This mirrors the Stopped sizing method.
        /// </summary>
        internal void TestQueryNin(ProductsModule Street2, DockToolButton HeadRevision, TXlsCellRange LowerDashes)
        {
            if (LowerDashes == null)
            {
                ValidateCopier(Street2, HeadRevision);
            }
            else
            {
                Detect(Street2, HeadRevision, LowerDashes);
            }
        }

        internal void ValidateCopier(ProductsModule ExtentWidth, DockToolButton Param1)
        {
            // Count here is the full list, not the capped one, so the check fires whenever entries
            // beyond MinorVersion exist. The write below still sends only the first
            // ReadFlyweight() entries.
            if (TestEvalNoArgs() > MinorVersion)
            {
                // With SendEmails set, RESTCommand.GetSubSystem is called with
                // ErrTooManyPageBreaks; a trace entry is added independently of that setting.
                if (Param1.SendEmails)
                {
                    RESTCommand.GetSubSystem(XlsErr.ErrTooManyPageBreaks);
                }
                if (FlexCelTrace.Enabled)
                {
                    FlexCelTrace.SetCursor(new TXlsTooManyPageBreaksError(RESTCommand.WrapAccessor(XlsErr.ErrTooManyPageBreaks), ExtentWidth.ClientSample));
                }
            }

            AdjustBy(ExtentWidth, Param1, 0, ReadFlyweight());
        }

        internal void Detect(ProductsModule CompleteCalled, DockToolButton CanEvaluate, TXlsCellRange NullByteArray)
        {
            int testStart = 0;
            int testCount = 0;
            // testStart and testCount come back from the subclass range scan; with no entries in
            // range both are 0 and AdjustBy writes nothing.
            CreatePrepared(NullByteArray, ref testStart, ref testCount);
            if (testCount > MinorVersion)
            {
                if (CanEvaluate.SendEmails)
                {
                    RESTCommand.GetSubSystem(XlsErr.ErrTooManyPageBreaks);
                }
                else
                {
                    // Without SendEmails the count is clamped to MinorVersion instead, so the
                    // write stays within the limit.
                    testCount = MinorVersion;
                }
                if (FlexCelTrace.Enabled)
                {
                    FlexCelTrace.SetCursor(new TXlsTooManyPageBreaksError(RESTCommand.WrapAccessor(XlsErr.ErrTooManyPageBreaks), CompleteCalled.ClientSample));
                }
            }


            AdjustBy(CompleteCalled, CanEvaluate, testStart, testCount);
        }

        /// <summary>
        /// Must give the size of what TestQueryNin writes for the same range, since both pick the
        /// whole list for null and the range otherwise.
        /// </summary>
        internal long Stopped(TXlsCellRange StringB)
        {
            if (StringB == null)
            {
                return SaveModule();
            }
            else
            {
                return TestNestedOr(StringB);
            }
        }

        internal long SaveModule()
        {
            return HeadTags(ReadFlyweight());
        }

        /// <summary>
        /// Uses the same range scan as Detect and the same clamp to MinorVersion, so the size
        /// matches the entries written.
        /// </summary>
        internal long TestNestedOr(TXlsCellRange IconFile)
        {
            int testStart = 0;
            int testCount = 0;
            CreatePrepared(IconFile, ref testStart, ref testCount);
            if (testCount > MinorVersion)
            {
                testCount = MinorVersion;

            }

            return HeadTags(testCount);
        }
    }

    /// <summary>
    /// Sorted list of AcmeResponse entries matched on SourceLevel, capped at 1023 written entries
    /// and written under id 27.
    /// </summary>
    internal class ModelType: ProxyDetector<AcmeResponse>
    {
        internal ModelType()
            : base(1023)
        {
            AuthorityType = 27;
            Floatpkg = new AcmeResponse(0, 0, 0, false, false);
        }

        /// <summary>
        /// Scans the first ReadFlyweight() entries. Start is the first with SourceLevel &gt;= Top,
        /// and last is the last with SourceLevel &lt;= Bottom. Example: levels [2,5,9,14] with Top
        /// 4 and Bottom 10 give start 1, last 2 and count 2.
        /// </summary>
        protected override void CreatePrepared(TXlsCellRange PauseSession, ref int TabIndex, ref int EmptyContent)
        {
            base.CreatePrepared(PauseSession, ref TabIndex, ref EmptyContent);

            int last = -1;
            for (int i = 0; i < ReadFlyweight(); i++)
            {
                if (TabIndex < 0 && EmptyNode[i].SourceLevel >= PauseSession.Top) TabIndex = i;

                if (
                    EmptyNode[i].SourceLevel <= PauseSession.Bottom)
                {
                    last = i;
                }

            }

            // If nothing is in range, or the start lies past the last match, both outputs are
            // reset to 0 so AdjustBy writes nothing.
            if (TabIndex >= 0 && last >= 0 && TabIndex <= last)
            {
                EmptyContent = last - TabIndex + 1;
            }
            else
            {
                TabIndex = 0;
                EmptyContent = 0;
            }
        }

        /// <summary>
        /// Inserts at the binary-search position, so order is kept and MaxLocal can stay true. Keys
        /// already present are skipped, so no duplicates are added.
        /// </summary>
        internal void ReadDictionary(CustomStore SkipFrames)
        {
            for (int i = 0; i < SkipFrames.Hamiltonian; i++)
            {
                int loc;
                if (!CheckTarget(SkipFrames.IntersectEdges(i), out loc))
                {
                    EmptyNode.Insert(loc, SkipFrames.AppendDispose(i));
                }
            }
        }

        internal void Test1x1x0(int GuidProperty, bool NameChanged)
        {
            int loc;
            if (!CheckTarget(GuidProperty, out loc))
            {
                // New entries get 0 and FlxConsts.Max_Columns as their second and third values.
                // NameChanged goes in as the last flag.
                EmptyNode.Insert(loc, new AcmeResponse(GuidProperty, 0, FlxConsts.Max_Columns, false, NameChanged));
            }
        }

        /// <summary>
        /// Appends without keeping order, which is why MaxLocal is cleared and the next search
        /// re-sorts.
        /// </summary>
        public override void NumberCast(int EventTimestamp, int IntValues, int HasLayoutInfo, bool AffectedEntity)
        {
            EmptyNode.Add(new AcmeResponse(EventTimestamp, IntValues, HasLayoutInfo, false, AffectedEntity));
            MaxLocal = false;
        }

        internal void ExecuteHook(int OAuthTokens)
        {
            int loc;
            if (CheckTarget(OAuthTokens, out loc))
            {
                EmptyNode.RemoveAt(loc);
            }
        }

        /// <summary>
        /// Appends a MatchTags() copy of each entry from the other list. Passing a list that shares
        /// this EmptyNode leads to a GetSubSystem call with ErrInternal.
        /// </summary>
        internal void MapIdField(ModelType IntValue)
        {
            if (IntValue == null) return;
            if (ReferenceEquals(IntValue.EmptyNode, EmptyNode))
            {
                RESTCommand.GetSubSystem(XlsErr.ErrInternal);
            }
            for (int i = 0; i < IntValue.TestEvalNoArgs(); i++)
            {
                EmptyNode.Add(IntValue[i].MatchTags());
            }

        }

        /// <summary>
        /// Passes SourceLevel, by ref, to WhileStatement.MatchDelegate with the offset, Max_Rows
        /// and ErrTooManyRows. This covers every entry from the key's position to the end.
        /// </summary>
        internal void ReadOffset(int DefaultCreator, int DirectionToken)
        {
            int loc;
            CheckTarget(DefaultCreator, out loc);
            // An entry exactly at the key with VerifierBox set is skipped, so it keeps its value
            // while later ones move.
            if (loc < TestEvalNoArgs() && loc >= 0 && EmptyNode[loc].VerifierBox && EmptyNode[loc].SourceLevel == DefaultCreator) loc++;

            for (int i = loc; i < TestEvalNoArgs(); i++)
            {
                WhileStatement.MatchDelegate(ref EmptyNode[i].SourceLevel, DirectionToken, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
            }
        }

        /// <summary>
        /// Walks backward so RemoveAt never shifts an index still to be visited. Example: levels
        /// [8,11,15] with SortFly 10 and DefaultModel 3 remove 11 (below 13), turn 15 into 12, and
        /// leave 8, giving [8,12].
        /// </summary>
        internal void EnsureDBSetup(int SortFly, int DefaultModel)
        {
            int loc;
            CheckTarget(SortFly, out loc);
            if (loc < TestEvalNoArgs() && loc >= 0 && EmptyNode[loc].VerifierBox && EmptyNode[loc].SourceLevel == SortFly) loc++;

            for (int i = TestEvalNoArgs() - 1; i >= loc; i--)
            {
                if (EmptyNode[i].SourceLevel < SortFly + DefaultModel)
                {
                    EmptyNode.RemoveAt(i);
                }
                else
                {
                    EmptyNode[i].SourceLevel -= DefaultModel;
                }
            }
        }

        /// <summary>
        /// Only reports whether an entry with the key exists; the position found is discarded.
        /// </summary>
        internal bool RemoveTask(int TrueExpr)
        {
            int loc;
            return CheckTarget(TrueExpr, out loc);
        }
    }

    /// <summary>
    /// Column counterpart of ModelType: DockPosition entries matched on RemoveOn, capped at 1023
    /// written entries and written under id 26.
    /// </summary>
    internal class SCM_ACCESS : ProxyDetector<DockPosition>
    {
        internal SCM_ACCESS()
            : base(1023)
        {
            AuthorityType = 26;
            Floatpkg = new DockPosition(0, 0, 0, false, false);
        }

        /// <summary>
        /// Same scan as ModelType but against Left/Right. Example: RemoveOn [1,4,6] with Left 2 and
        /// Right 5 give start 1 and count 1.
        /// </summary>
        protected override void CreatePrepared(TXlsCellRange NumberUpdated, ref int Component1, ref int OtherIds)
        {
            base.CreatePrepared(NumberUpdated, ref Component1, ref OtherIds);

            int last = -1;
            for (int i = 0; i < ReadFlyweight(); i++)
            {
                if (Component1 < 0 && EmptyNode[i].RemoveOn >= NumberUpdated.Left) Component1 = i;

                if (
                    EmptyNode[i].RemoveOn <= NumberUpdated.Right)
                {
                    last = i;
                }

            }

            if (Component1 >= 0 && last >= 0 && Component1 <= last)
            {
                OtherIds = last - Component1 + 1;
            }
            else
            {
                Component1 = 0;
                OtherIds = 0;
            }
        }

        /// <summary>
        /// Inserts each of RoleId's entries whose key is absent at its sorted position, keeping the
        /// list ordered.
        /// </summary>
        internal void CloneToken(Compiler RoleId)
        {
            for (int i = 0; i < RoleId.UsageTypes; i++)
            {
                int loc;
                if (!CheckTarget(RoleId.AssertConstant(i), out loc))
                {
                    EmptyNode.Insert(loc, RoleId.TestFalseFalse(i));
                }
            }
        }

        internal void CheckObject(int MinSize, bool WasSuccessful)
        {
            int loc;
            if (!CheckTarget(MinSize, out loc))
            {
                // New entries get 0 and FlxConsts.Max_Rows as their second and third values,
                // mirroring the ModelType version with rows and columns swapped.
                EmptyNode.Insert(loc, new DockPosition(MinSize, 0, FlxConsts.Max_Rows, false, WasSuccessful));
            }
        }

        public override void NumberCast(int CurrentVal, int SetOnly, int APIToken, bool ShowTitleBar)
        {
            EmptyNode.Add(new DockPosition(CurrentVal, SetOnly, APIToken, false, ShowTitleBar));
            MaxLocal = false;
        }

        internal void Delete2(int FilePattern)
        {
            int loc;
            if (CheckTarget(FilePattern, out loc))
            {
                EmptyNode.RemoveAt(loc);
            }
        }

        /// <summary>
        /// Same self-copy guard as MapIdField; each entry is added through SystemType().
        /// </summary>
        internal void SetAliases(SCM_ACCESS SchemaProvider)
        {
            if (SchemaProvider == null) return;
            if (ReferenceEquals(SchemaProvider.EmptyNode, EmptyNode))
            {
                RESTCommand.GetSubSystem(XlsErr.ErrInternal);
            }
            for (int i = 0; i < SchemaProvider.TestEvalNoArgs(); i++)
            {
                EmptyNode.Add(SchemaProvider[i].SystemType());
            }
        }

        /// <summary>
        /// Shifts RemoveOn for entries at or after the key, bounded by Max_Columns with
        /// ErrTooManyColumns. An exact match with VerifierBox set is left in place.
        /// </summary>
        internal void IsBaseMethod(int LastCallToGo, int IntoVariable)
        {
            int loc;
            CheckTarget(LastCallToGo, out loc);
            if (loc < TestEvalNoArgs() && loc >= 0 && EmptyNode[loc].VerifierBox && EmptyNode[loc].RemoveOn == LastCallToGo) loc++;

            for (int i = loc; i < TestEvalNoArgs(); i++)
            {
                WhileStatement.MatchDelegate(ref EmptyNode[i].RemoveOn, IntoVariable, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
            }
        }

        /// <summary>
        /// Backward pass that removes entries below PresetBorder + FauxHomePath and lowers the rest
        /// by FauxHomePath.
        /// </summary>
        internal void StartPlugins(int PresetBorder, int FauxHomePath)
        {
            int loc;
            CheckTarget(PresetBorder, out loc);
            if (loc < TestEvalNoArgs() && loc >= 0 && EmptyNode[loc].VerifierBox && EmptyNode[loc].RemoveOn == PresetBorder) loc++;

            for (int i = TestEvalNoArgs() - 1; i >= loc; i--)
            {
                if (EmptyNode[i].RemoveOn < PresetBorder + FauxHomePath)
                {
                    EmptyNode.RemoveAt(i);
                }
                else
                {
                    EmptyNode[i].RemoveOn -= FauxHomePath;
                }
            }
        }

        internal bool NormalCurve(int StartsWithAny)
        {
            int loc;
            return CheckTarget(StartsWithAny, out loc);
        }

    }


    /// <summary>
    /// Holds optional parts; any null field is simply skipped when sizing and writing.
    /// </summary>
    internal class UserEx

	{
		internal TextAnchorTree ShiftRight;
		internal SparkleBackend MAKEREF;
		internal ExitProcessor ParentModule;
		internal CV_integral GetMore;
		internal LeafModifier InnerIndent;
		internal AnyNode RepeatPattern;

		internal UserEx()
		{
			RepeatPattern = new();
		}


		/// <summary>
		/// Clears every part; RepeatPattern is emptied through SkipTakeSource rather than replaced.
		/// </summary>
		internal void TDivEx()
		{
			ShiftRight = null;
			MAKEREF = null;
			ParentModule = null;
			GetMore = null;
			InnerIndent = null;
			RepeatPattern.SkipTakeSource();
		}

		/// <summary>
		/// Returns a new instance holding copies made by RopeTextSource.GetSpaces for each part,
		/// plus a CloseAsync copy of RepeatPattern. A null source yields an empty instance.
		/// </summary>
		internal static UserEx GetScheduler(UserEx PreviewLink, MessageSender EndTag)
		{
			UserEx c = new();
			if (PreviewLink != null)
			{
				c.ShiftRight = (TextAnchorTree)RopeTextSource.GetSpaces(PreviewLink.ShiftRight, EndTag);
				c.MAKEREF = (SparkleBackend)RopeTextSource.GetSpaces(PreviewLink.MAKEREF, EndTag);
				c.ParentModule = (ExitProcessor)RopeTextSource.GetSpaces(PreviewLink.ParentModule, EndTag);
				c.GetMore = (CV_integral)RopeTextSource.GetSpaces(PreviewLink.GetMore, EndTag);
				c.InnerIndent = (LeafModifier)RopeTextSource.GetSpaces(PreviewLink.InnerIndent, EndTag);
				c.RepeatPattern = PreviewLink.RepeatPattern.CloseAsync();
			}
			return c;
		}

		/// <summary>
		/// Sums the sizes of the parts PostOrder writes, under the same conditions, so any change
		/// to one must be made to the other.
		/// </summary>
		internal int FileNotFound()
		{
			int res = 0;
			if (ShiftRight != null && ShiftRight.ReturnToken) res += ShiftRight.PrintByteArray();
			if (MAKEREF != null) res += MAKEREF.PrintByteArray();
			if (ParentModule != null && ParentModule.ReturnToken) res += ParentModule.PrintByteArray();
			if (GetMore != null && GetMore.WrittenEvents) res += GetMore.PrintByteArray();

			return res;
		}

		/// <summary>
		/// Size counterpart of VariablesTest1: only ShiftRight and GetMore.
		/// </summary>
		internal int Test2x2x1()
		{
			int res = 0;
			if (ShiftRight != null && ShiftRight.ReturnToken) res += ShiftRight.PrintByteArray();
			if (GetMore != null && GetMore.WrittenEvents) res += GetMore.PrintByteArray();

			return res;
		}

		/// <summary>
		/// Size counterpart of DeleteLayout: InnerIndent plus each RepeatPattern item through
		/// HomeController.AddOrderBy.
		/// </summary>
		internal int ParseOnes()
		{
			int res = 0;
			if (InnerIndent != null) res += InnerIndent.PrintByteArray();
			for (int i = 0; i < RepeatPattern.NavPage2; i++) res += HomeController.AddOrderBy(RepeatPattern[i]);

			return res;
		}

		/// <summary>
		/// Writes in a fixed order: ShiftRight, MAKEREF, ParentModule, then GetMore.
		/// </summary>
		internal void PostOrder(ProductsModule IsAvailable, DockToolButton PreviousPage)
		{
			if (ShiftRight != null && ShiftRight.ReturnToken) ShiftRight.FindKey(IsAvailable, PreviousPage, 0);
			if (MAKEREF != null) MAKEREF.FindKey(IsAvailable, PreviousPage, 0);
			if (ParentModule != null && ParentModule.ReturnToken) ParentModule.FindKey(IsAvailable, PreviousPage, 0);
			if (GetMore != null && GetMore.WrittenEvents) GetMore.FindKey(IsAvailable, PreviousPage, 0);
		}

		internal void VariablesTest1(ProductsModule IssuedUtc, DockToolButton RawImage)
		{
			if (ShiftRight != null && ShiftRight.ReturnToken) ShiftRight.FindKey(IssuedUtc, RawImage, 0);
			if (GetMore != null && GetMore.WrittenEvents) GetMore.FindKey(IssuedUtc, RawImage, 0);
		}

		internal void DeleteLayout(ProductsModule CaseToken, DockToolButton PropInt)
		{
			if (InnerIndent != null) InnerIndent.FindKey(CaseToken, PropInt, 0);

			for (int i = 0; i < RepeatPattern.NavPage2; i++)
			{
				HomeController.GetAndSet(CaseToken, RepeatPattern[i]);
			}

		}


	}

	/// <summary>
	/// The buffer must be at least 23 bytes because the flag value at offset 19 is read and
	/// written.
	/// </summary>
	internal class LeafModifier : PropertyProps
	{
		internal LeafModifier(int AnyChar, byte[] AllValues, PortsHelper RetentionDays) : base(AnyChar, AllValues, RetentionDays)
		{
			// A short buffer is replaced by 23 zero bytes with byte 19 set before the copy, so
			// input of 20 to 22 bytes overwrites that byte. UpdateMessage then rewrites the fixed
			// fields.
			if (LChevron.Length < 23)
			{
                LChevron = new byte[23];
                
                LChevron[19] = 0x44;
                Array.Copy(AllValues, 0, LChevron, 0, AllValues.Length);


				UpdateMessage();
			}
		}

		/// <summary>
		/// Writes fixed values at offsets 0, 11 and 15.
		/// </summary>
		internal void UpdateMessage()
		{
			IsUnsigned(0, 0x867);
            OnCodeChanging(11, 0x1000200L);
            OnCodeChanging(15, 0xFFFFFFFFL);
        }

		internal LeafModifier() : base(0x867, new byte[23], null)
		{
			UpdateMessage();
			// Set after UpdateMessage so byte 19 ends as 0x44 whatever UpdateMessage wrote.
			LChevron[19] = 0x44;
		}

		/// <summary>
		/// Tests one bit of the value read at offset 19: if that value is 0x44, bits 2 and 6 are
		/// set, so 2 gives true and 3 gives false.
		/// </summary>
		internal bool AddAnnotation(int TargetProperty)
		{
			int options = DoInsert(19);
			return ((options & (1 << TargetProperty)) != 0);
		}


		/// <summary>
		/// Reads the value at offset 19, then sets (true) or clears (false) the one bit, leaving
		/// the other bits unchanged.
		/// </summary>
		internal void AddWidget(int NewEventStatus, bool IsDesktopWin32)
		{
			if (IsDesktopWin32)
			{
				int options = DoInsert(19);
				IsUnsigned(19, options | (1 << NewEventStatus));
			}
			else
			{
				int options = DoInsert(19);
				IsUnsigned(19, options & ~(1 << NewEventStatus));
			}
		}
    }

    internal class LazySeq : LayerManager
	{
		internal LazySeq(int InputFile, byte[] CopiedFiles, PortsHelper VisualLines) : base(InputFile, CopiedFiles, VisualLines)
		{
        }

		/// <summary>
		/// Two-byte record with id 0x1BC; the value at offset 0 starts as 0.
		/// </summary>
		internal LazySeq() : base(0x1BC, new byte[2], null)
		{
        }


		internal LazySeq(int ActionName): this()
		{
            IsUnsigned(0, ActionName);
        }


        /// <summary>
        /// Null or empty text stores 0; otherwise the result of SymWriter.EndOpWithCatch is
        /// narrowed to int and stored at offset 0.
        /// </summary>
        internal void FrozenCopy(string StreetNumber)
        {
            if (StreetNumber == null || StreetNumber.Length == 0)
            {
                IsUnsigned(0, 0);
            }
            else
            {
                IsUnsigned(0, (int)SymWriter.EndOpWithCatch(StreetNumber));
            }
        }
    }


    #endregion //XLS Guts




}
