/*
 * Supplies the containers and data-source plumbing a report run works with: list and dictionary
 * wrappers, disposable records of hyperlinks and cell values, and a cursor over one data table.
 * RuntimeOS wraps a table and may replace it with a filtered or distinct copy, keeping a flag that
 * says whether it owns, and so disposes, that copy. AuthDialog keeps these RuntimeOS entries in a
 * case-insensitive registry, and any earlier owned entry is released before a new one is stored
 * under the same name. SettingsEvents walks the chain of CorpubPublish nodes through CodeColumn
 * and gathers master-detail relations from it, and then serves row and column reads through the
 * resulting VirtualDataTableState. Ensure classifies how two cell ranges overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;


namespace FlexCel.Report
{
    /// <summary>
    /// List of CorpubPublish, with index, insert, remove and count members that forward straight to
    /// List&lt;T&gt;, so out-of-range indexes fail the same way List&lt;T&gt; does.
    /// </summary>
    internal class TailWriter
    {
        protected List<CorpubPublish> PortCount = new List<CorpubPublish>();
        internal readonly static SystemHeaders ParentBundle = new SystemHeaders();

        internal TailWriter()
        {
        }

        internal void FieldRVA(CorpubPublish ByKeyword)
        {
            PortCount.Add(ByKeyword);

        }


        internal void AnalyzeMethod(int LineCount, CorpubPublish FileSummaries)
        {
            PortCount.Insert(LineCount, FileSummaries);
        }

        internal CorpubPublish this[int TagCacheData]
        {
            get
            {
                return PortCount[TagCacheData];
            }
            set
            {
                PortCount[TagCacheData] = value;
            }
        }

        internal int PromptText
        {
            get { return PortCount.Count; }
        }

        internal void CreateText(int DumbName)
        {
            PortCount.RemoveAt(DumbName);
        }

        internal void CheckType()
        {
            // Uses the default comparer, so List<T>.Sort throws InvalidOperationException unless
            // CorpubPublish can be compared.
            PortCount.Sort();
        }
    }

    /// <summary>
    /// Holds a hyperlink with its cell range, three cell values and an int, and disposes the three
    /// cell values exactly once.
    /// </summary>
    internal class IgeMacMenu : IDisposable
    {
        private readonly THyperLink AutocompleteIsOpen;
        private readonly TXlsCellRange PeopleNames;
        internal readonly TOneCellValue DisabledItems;
        internal readonly TOneCellValue TelnumTypes;
        internal readonly TOneCellValue ErrImg;
        internal readonly int JaliasConst;
        private bool EnumConstants;

        internal IgeMacMenu(THyperLink DotTs, TXlsCellRange PlevelColors, TOneCellValue TestInformation, TOneCellValue PageValue, TOneCellValue LargeRange, int RecordName)
        {
            AutocompleteIsOpen = DotTs;
            PeopleNames = PlevelColors;
            DisabledItems = TestInformation;
            TelnumTypes = PageValue;
            ErrImg = LargeRange;
            JaliasConst = RecordName;
        }

        internal THyperLink LoadMembers()
        {
            if (AutocompleteIsOpen == null) return null;
            // Returns a clone, so a caller can change the link without changing the one stored
            // here; with no link it returns null.
            return (THyperLink)AutocompleteIsOpen.Clone();
        }

        internal TXlsCellRange RemoveElevated(int JsonExample, int CreatedTypes)
        {
            // Adds the row and column deltas to the stored Top and Left before calling Offset, and
            // checked arithmetic turns int overflow into OverflowException.
            return PeopleNames.Offset(checked(PeopleNames.Top + JsonExample), checked(PeopleNames.Left + CreatedTypes));
        }


        protected virtual void Dispose(bool ObjectName)
        {
            // The flag makes a second Dispose do nothing, and the cell values are released only on
            // the explicit path (argument true).
            if (!EnumConstants)
            {
                if (ObjectName)
                {
                    if (DisabledItems != null) DisabledItems.Dispose();
                    if (TelnumTypes != null) TelnumTypes.Dispose();
                    if (ErrImg != null) ErrImg.Dispose();
                }
                EnumConstants = true;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }


        #endregion
    }

    /// <summary>
    /// Owns its IgeMacMenu entries, which only TestAsBoolean creates and adds, and disposes each
    /// one when it is disposed itself.
    /// </summary>
    internal class SqlQueryPager : IDisposable
    {
        private readonly List<IgeMacMenu> TellNumber = new List<IgeMacMenu>();

        #region IDisposable Members

        private bool InlineInput;
        protected virtual void Dispose(bool ByName)
        {
            if (!InlineInput)
            {
                if (ByName)
                {
                    for (int i = 0; i < TellNumber.Count; i = checked(i + 1))
                    {
                        if (TellNumber[i] != null) TellNumber[i].Dispose();
                    }
                }
                InlineInput = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion


        internal void TestAsBoolean(THyperLink FormUrl, TXlsCellRange RadioState, TOneCellValue TitleId, TOneCellValue JavaUrl, TOneCellValue FormattingError, int NtlmSupport)
        {
            TellNumber.Add(new IgeMacMenu(FormUrl, RadioState, TitleId, JavaUrl, FormattingError, NtlmSupport));
        }

        internal int Antonym
        {
            get { return TellNumber.Count; }
        }


        internal IgeMacMenu this[int CreatesType]
        {
            get
            {
                return TellNumber[CreatesType];
            }
        }
    }

    /// <summary>
    /// Disposes every non-null value when disposed; the TRichString keys are left alone.
    /// </summary>
    internal class FooEvent : Dictionary<TRichString, TOneCellValue>, IDisposable
    {
        #region IDisposable Members

        public void Dispose()
        {
            foreach (TOneCellValue val in Values)
            {
                if (val != null) val.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    internal class LeafBitfield : Dictionary<int, CorpubPublish>, IDisposable
    {
        /// <summary>
        /// The new indexer hides the base one, so a missing key gives null instead of
        /// KeyNotFoundException, but only when accessed through the LeafBitfield type.
        /// </summary>
        public new CorpubPublish this[int AdjustTime]
        {
            get
            {
                CorpubPublish outP;
                if (!TryGetValue(AdjustTime, out outP))
                    return null;
                return outP;
            }
            set { base[AdjustTime] = value; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion

    }

    internal class LessWeb : Dictionary<int, bool>
    {
        /// <summary>
        /// Reads of a missing key give false rather than throwing; the setter adds or overwrites
        /// the entry.
        /// </summary>
        public new bool this[int ElseBlock]
        {
            get
            {
                bool outP;
                if (!TryGetValue(ElseBlock, out outP))
                    return false;
                return outP;
            }
            set { base[ElseBlock] = value; }
        }

    }


    /// <summary>
    /// Cursor over one data table: the constructor collects the master links that restrict its
    /// rows, and the other members forward to the table or to its state.
    /// </summary>
    internal class SettingsEvents : IDisposable
    {
        private readonly VirtualDataTable Instantiator;
        private VirtualDataTableState AllStatistics;
        private readonly TMasterDetailLink[] LuisService;
        private readonly string NonVariant;
        internal readonly TSplitLink OpenCurlyBrace;

        public SettingsEvents(string IntRange, VirtualDataTable SharedSet, CStringId CurrentTool, CStringId BaseCodec, CorpubPublish BuiltInClient, string LogsDir, ToolBarImage CounterName)
        {
            OpenCurlyBrace = null;
            CorpubPublish current = BuiltInClient;
            _default ListId = new _default();
            // Walks the CodeColumn chain; every node that has a Descriptor can add an automatic
            // relation, a split link and manual relations.
            while (current != null)
            {
                if (current.Descriptor != null)
                {
                    TRelation r = current.Descriptor.Instantiator.GetRelationWith(SharedSet);
                    if (r != null) ListId.ToChar(current.Descriptor.AllStatistics, r);
                    LeafReal128 lListDev = current.Descriptor.AllStatistics as LeafReal128;
                    if (lListDev != null)
                    {
                        // A node whose LeafReal128 state has this table's name (case-insensitive)
                        // becomes the split master, and a second such node is reported as
                        // ErrSplitNeedsOnlyOneMaster.
                        if (String.Equals(lListDev.Interceptor, IntRange, StringComparison.OrdinalIgnoreCase))
                        {
                            if (OpenCurlyBrace != null)
                                FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, IntRange, lListDev.TableName, OpenCurlyBrace.ParentDataSource.TableName);
                            OpenCurlyBrace = new TSplitLink(lListDev, lListDev.OnlyInC);
                        }

                    }

                    // Manual relationships are tried from both name collections, and each one that
                    // matches adds a relation to the same list.
                    IsXmlMaster(CounterName, SharedSet, CurrentTool, current, ListId);
                    IsXmlMaster(CounterName, SharedSet, BaseCodec, current, ListId);
                }

                current = current.CodeColumn;
            }


            // The state is created only after the chain walk, because it needs the final link
            // array and split link.
            LuisService = ListId.ToArray();

            Instantiator = SharedSet;
            AllStatistics = SharedSet.CreateState(LogsDir, LuisService, OpenCurlyBrace);
            AllStatistics.ExpectedType = IntRange;
            NonVariant = IntRange;
                        
        }

        /// <summary>
        /// For each manual relationship, finds both named datasets and adds a master-to-detail
        /// relation when this table descends from the named detail table and the node's table
        /// descends from the named master.
        /// </summary>
        private static void IsXmlMaster(ToolBarImage QueryHost, VirtualDataTable JobStore, CStringId Multiply, CorpubPublish SourcePath, _default ListTypeIds)
        {
            foreach (LeafPointer m in Multiply)
            {
                RuntimeOS mDllDirect = QueryHost.MinusKey2(m.CallConcierge);
                if (mDllDirect == null || mDllDirect.LastSendTime == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, m.CallConcierge);

                RuntimeOS mSetBadge = QueryHost.MinusKey2(m.HasConstant);
                if (mSetBadge == null || mSetBadge.LastSendTime == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, m.HasConstant);

                if (IsInRole(mSetBadge.LastSendTime, JobStore) && IsInRole(mDllDirect.LastSendTime, SourcePath.Descriptor.Instantiator))
                {
                    // Calls with true validate the column names against the registered tables and
                    // report ErrColumNotFound; the result is thrown away.
                    BindConvert(mDllDirect.LastSendTime, m.AtTime, true);
                    BindConvert(mSetBadge.LastSendTime, m.Invoked, true);

                    // Against the actual tables a missing column gives null, and the relation is
                    // then skipped instead of reported.
                    int[] detail = BindConvert(JobStore, m.Invoked, false);
                    int[] master = BindConvert(SourcePath.Descriptor.Instantiator, m.AtTime, false);

                    if (detail != null && master != null)
                        ListTypeIds.ToChar(SourcePath.Descriptor.AllStatistics, new TRelation(SourcePath.Descriptor.Instantiator, JobStore, master, detail));
                }
            }
        }

        /// <summary>
        /// Maps each column name to its index, in the same order. The first missing name either
        /// reports ErrColumNotFound (when the flag is set) or makes the method return null; an
        /// empty name array gives an empty int[].
        /// </summary>
        private static int[] BindConvert(VirtualDataTable IsBoolean, string[] ImageFileName, bool IgnoreAreaUrl)
        {


            int[] lt = new int[ImageFileName.Length];
            for (int i = 0; i < lt.Length; i = checked(i + 1))
            {
                int c = IsBoolean.GetColumn(ImageFileName[i]);
                if (c < 0)
                {
                    if (IgnoreAreaUrl) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ImageFileName[i], IsBoolean.TableName);
                    return null;
                }
                lt[i] = c;
            }
            return lt;
        }

        /// <summary>
        /// True when ConsumedData, or any table reached through its CreatedBy chain, has the same
        /// TableName as TypeArgument, using case-sensitive ==. When ConsumedData is null, true only
        /// if both are null.
        /// </summary>
        private static bool IsInRole(VirtualDataTable TypeArgument, VirtualDataTable ConsumedData)
        {
            if (ConsumedData == null) return TypeArgument == null;
            if (TypeArgument == null) return false;
            if (TypeArgument.TableName == ConsumedData.TableName) return true;
            return IsInRole(TypeArgument, ConsumedData.CreatedBy);
        }

        /// <summary>
        /// Like OnInsert, but a negative index is reported as ErrColumNotFound with this table's
        /// name.
        /// </summary>
        public int TestAddNull(string Headliner)
        {
            int i = Instantiator.GetColumn(Headliner);
            if (i < 0)
                FlxMessages.ThrowException(FlxErr.ErrColumNotFound, Headliner, ShowRoot);

            return i;
        }



        public int OnInsert(string ParentSpaceId)
        {
            // Returns the raw GetColumn result, which callers test for being negative when the
            // column is missing.
            return Instantiator.GetColumn(ParentSpaceId);
        }


        public VirtualDataTable ConvertToList()
        {
            return Instantiator;
        }

        public System.Globalization.CultureInfo KeyMaker
        {
            get { return Instantiator.Locale; }
        }

        public NancyHost PixelGrid
        {
            get { return Instantiator as NancyHost; }
        }


        internal int TestReverse()
        {
            return AllStatistics.FilteredRowCount(LuisService);
        }

        public void CompareTypeTo()
        {
            AllStatistics.MoveMasterRecord(LuisService, OpenCurlyBrace);
        }

        public int IsAggregate
        {
            get { return AllStatistics.RowCount; }
        }

        public int FSyncTrue
        {
            get { return AllStatistics.Position; }
        }

        public void ToColor()
        {
            AllStatistics.SetToolTip();
        }

        public void ToReading()
        {
            AllStatistics.SaveToMemento();
        }

        public bool GetMachine()
        {
            return AllStatistics.Eof();
        }

        /// <summary>
        /// -1 returns RowCount, and it is checked before EOF so a count can be read past the end.
        /// Any other key first needs a current row; -2 returns Position, other negatives are
        /// ErrInternal, and column indexes read the current row.
        /// </summary>
        public object Rebuild(int FormKey)
        {
            if (FormKey == -1) return AllStatistics.RowCount;

            if (GetMachine()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);

            if (FormKey < 0)
            {
                if (FormKey == -2) return AllStatistics.Position;
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }

            return AllStatistics.GetValue(FormKey);
        }

        /// <summary>
        /// Same special columns as Rebuild, but the row must be in [0, RowCount). For example, with
        /// RowCount 3, row 3 gives ErrReadAfterEOF and row -1 gives ErrReadBeforeBOF. When the row
        /// equals Position the cheaper current-row GetValue is used.
        /// </summary>
        public object ScrollIntoView(int IdentityInsert, int MaxSideLength)
        {
            if (MaxSideLength == -1) return AllStatistics.RowCount;
            if (IdentityInsert >= IsAggregate) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            if (IdentityInsert < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
            if (MaxSideLength < 0)
            {
                if (MaxSideLength == -2) return AllStatistics.Position;
                FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, MaxSideLength);
            }

            if (IdentityInsert == AllStatistics.Position) return AllStatistics.GetValue(MaxSideLength);
            return AllStatistics.GetValue(IdentityInsert, MaxSideLength);
        }

        public int IsDisabled
        {
            get { return Instantiator.ColumnCount; }
        }

        public int StubFile(int ScheduledItems)
        {
            return Instantiator.FullDataSetColumnCount(ScheduledItems);
        }

        internal int EmptyComment(int UsingScope, int HasCoordinates)
        {
            return Instantiator.GetFullDataSetColumn(UsingScope, HasCoordinates);
        }


        /// <summary>
        /// The bare full-dataset tags map to the map id of the empty name. For a name ending in "."
        /// plus a tag, the Substring length removes the dot and the tag: if the text is "Orders."
        /// followed by the tag, it keeps "Orders" and trims it. The trailing return 0 gives every
        /// path a value.
        /// </summary>
        internal int TryMasterJoin(string ForeignKeysSql)
        {
            if (String.Equals(ForeignKeysSql, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) || String.Equals(ForeignKeysSql, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return Instantiator.GetFullDataSetMapId("");

            if (ForeignKeysSql.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return Instantiator.GetFullDataSetMapId(ForeignKeysSql.Substring(0, checked(ForeignKeysSql.Length - 1 - ReportTag.StrFullDs.Length)).Trim());

            if (ForeignKeysSql.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return Instantiator.GetFullDataSetMapId(ForeignKeysSql.Substring(0, checked(ForeignKeysSql.Length - 1 - ReportTag.StrFullDsCaptions.Length)).Trim());

            FlxMessages.ThrowException(FlxErr.ErrInternal);

            return 0; 
        }

        public string InfoException(int CurrentManager)
        {
            return Instantiator.GetColumnCaption(CurrentManager);
        }

        public string ShowRoot
        {
            get { return NonVariant; }
        }

        public void Dispose()
        {
            // The state is set to null so a repeated Dispose skips it; the table itself is not
            // disposed here.
            if (AllStatistics != null) AllStatistics.Dispose();
            AllStatistics = null;
            GC.SuppressFinalize(this);
        }

        internal VirtualDataTable StartImmortal(string MsDateUtc, VirtualDataTable ShowMinButton)
        {
            return Instantiator.GetDetail(MsDateUtc, ShowMinButton);
        }

        internal bool Resize(TAggregateType DoubleValue, int UniqueKey, out object NewStartDate)
        {
            return AllStatistics.TryAggregate(DoubleValue, UniqueKey, out NewStartDate);
        }

        internal bool TestLessThan()
        {
            return AllStatistics.Eof();
        }
    }

    /// <summary>
    /// Named dataset entry. It holds a table that may be a filtered or distinct copy, a text chosen
    /// from the constructor's arguments, and flags for ownership and release.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("Part of FlexCelReport")]
    [System.Diagnostics.CodeAnalysis.RequiresDynamicCode("Part of FlexCelReport")]
    internal class RuntimeOS
    {
        private readonly string OperatorsUnary;
        private readonly bool BuiltInNumber;
        private readonly bool SeatTypes;

        [Borrower]private VirtualDataTable NewEnd;
        private readonly ToolBarImage MongoOID;


        internal RuntimeOS(string SessionType, VirtualDataTable ModulePath, string DrawChart, string PaidDate, string OkCommand, bool PaddingTop, bool MaxSideLength, ToolBarImage QualifiedName)
        {
            bool AddToStart;
            // May replace ModulePath and set PaddingTop to true when it builds a new table, so the
            // stored ownership flag covers tables created here.
            ValidateOutput(ref ModulePath, DrawChart, ref PaddingTop, SessionType, out AddToStart);

            NewEnd = ModulePath;

            // When a distinct table was built, OkCommand is stored in place of PaidDate.
            OperatorsUnary = AddToStart ? OkCommand : PaidDate;
            BuiltInNumber = PaddingTop;
            SeatTypes = MaxSideLength;
            MongoOID = QualifiedName;
        }

        internal SettingsEvents GetLoggerFor(CorpubPublish IsSynthetic, CStringId LowerCase, CStringId Expect)
        {
            // Uses the first detail table any node in the chain provides under this entry's name,
            // otherwise its own table, and names the cursor after that table.
            VirtualDataTable Detail = TestTwoCs(IsSynthetic, NumberScanned, NewEnd);
            return new SettingsEvents(Detail.TableName, Detail, LowerCase, Expect, IsSynthetic, OperatorsUnary, MongoOID);

        }


        /// <summary>
        /// Returns the first non-null result of StartImmortal along the CodeColumn chain, or
        /// ProgressColour when no node has one.
        /// </summary>
        internal static VirtualDataTable TestTwoCs(CorpubPublish Alignment, string AsToken, VirtualDataTable ProgressColour)
        {

            CorpubPublish d = Alignment;
            while (d != null)
            {
                if (d.Descriptor != null)
                {
                    VirtualDataTable ChildDataSource = d.Descriptor.StartImmortal(AsToken, ProgressColour);
                    if (ChildDataSource != null) return ChildDataSource;
                }
                d = d.CodeColumn;
            }
			
            return ProgressColour;
        }

        internal string AllTasks
        {
            get { return OperatorsUnary; }
        }


        public string NumberScanned
        {
            get
            {
                return NewEnd.TableName;
            }
        }

        public VirtualDataTable LastSendTime
        {
            get { return NewEnd; }
            set { NewEnd = value; }
        }

        /// <summary>
        /// Empty filter text: a copy under the new name is made only when the names differ. Text of
        /// the form Distinct(cols) gives a distinct table. Any other text is used as a row filter.
        /// Each replacement disposes the previous table only if it was owned.
        /// </summary>
        private static void ValidateOutput(ref VirtualDataTable PolicyUrl, string Width, ref bool DataUri, string FormattedPhone, out bool CounterType)
        {
            CounterType = false;
            if (Width != null) Width = Width.Trim();
            if (String.IsNullOrEmpty(Width))
            {
                if (PolicyUrl.TableName != FormattedPhone)
                {
                    VirtualDataTable cdt = PolicyUrl.FilterData(FormattedPhone, null);
                    if (PolicyUrl != null && DataUri) PolicyUrl.Dispose();
                    PolicyUrl = cdt;
                    DataUri = true;
                }
                return;
            }


            int indexOpenParen = Width.IndexOf(ReportTag.StrOpenParen);
            // indexOpenParen > 2 requires a keyword before the parenthesis, and the close paren
            // must be the last character.
            if (indexOpenParen > 2 && String.Equals(Width.Substring(0, indexOpenParen).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
            {
                if (Width[Width.Length - 1] != ReportTag.StrCloseParen)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, Width);
                // The text between the parentheses drops the open paren and the final close paren,
                // hence the length minus indexOpenParen minus 2.
                VirtualDataTable Ds = PolicyUrl.GetDistinct(FormattedPhone, IsXmlTypeHint4(PolicyUrl, (Width.Substring(indexOpenParen + 1, Width.Length - indexOpenParen - 2))));
                if (PolicyUrl != null && DataUri) PolicyUrl.Dispose();
                PolicyUrl = Ds;
                DataUri = true;
                CounterType = true;

                return;
            }

            VirtualDataTable d = PolicyUrl.FilterData(FormattedPhone, Width);
            if (PolicyUrl != null && DataUri) PolicyUrl.Dispose();
            PolicyUrl = d;
            DataUri = true;
        }

        /// <summary>
        /// Counts the ParamDelim characters, then resolves count+1 column names. For example, with
        /// text X, ParamDelim, Y, count is 1, ret[0] comes from the trimmed X and ret[1] from the
        /// trimmed remainder Y. An unknown name reports ErrColumNotFound, and blank text reports
        /// ErrInvalidDistinctParams.
        /// </summary>
        private static int[] IsXmlTypeHint4(VirtualDataTable FloatGlobalId, string BaseAddress)
        {
            if (BaseAddress.Trim().Length == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);

            int idx = 0;
            int count = 0;
            do
            {
                idx = BaseAddress.IndexOf(ReportTag.ParamDelim, idx);
                if (idx > 0)
                {
                    count = checked(count + 1);
                    idx = checked(idx + 1);
                }
            }
            while (idx > 0);

            idx = 0;
            int current = 0;
            int[] ret = new int[checked(count + 1)];
            for (int i = 0; i < count; i = checked(i + 1))
            {
                idx = BaseAddress.IndexOf(ReportTag.ParamDelim, current);
                ret[i] = FloatGlobalId.GetColumn(BaseAddress.Substring(current, checked(idx - current)).Trim());

                if (ret[i] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, BaseAddress.Substring(current, checked(idx - current)).Trim(), FloatGlobalId.TableName);

                if (i < count) current = checked(idx + 1);
            }

            ret[count] = FloatGlobalId.GetColumn(BaseAddress.Substring(current).Trim());
            if (ret[count] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, BaseAddress.Substring(current).Trim(), FloatGlobalId.TableName);

            return ret;
        }

        /// <summary>
        /// Disposes the table only when this entry owns it, but always drops the reference, so
        /// LastSendTime is null afterward.
        /// </summary>
        public void CountedWrap()
        {
            if (NewEnd != null && BuiltInNumber) NewEnd.Dispose();
            NewEnd = null;
        }

        public bool ServiceClient
        {
            get { return SeatTypes; }
        }

        public bool RequiredText
        {
            get { return BuiltInNumber; }
        }
    }

    /// <summary>
    /// Case-insensitive registry of RuntimeOS entries by table name. The constructor flag turns on
    /// all releasing of entries: without it nothing is disposed or replaced-and-released.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("Part of FlexCelReport")]
    [System.Diagnostics.CodeAnalysis.RequiresDynamicCode("Part of FlexCelReport")]
    internal class AuthDialog : IDisposable
    {
        private readonly bool EntityNotFound;
        private readonly Dictionary<string, RuntimeOS> RxNull;
        private readonly ToolBarImage ColumnWidths;


        internal AuthDialog(bool HttpOnly, ToolBarImage OldState)
        {
            EntityNotFound = HttpOnly;
            RxNull = new Dictionary<string, RuntimeOS>(StringComparer.OrdinalIgnoreCase);
            this.ColumnWidths = OldState;

        }

        /// <summary>
        /// Releases every entry (only when the flag is set), then empties the registry in either
        /// case.
        /// </summary>
        internal void GetCode()
        {
            if (EntityNotFound)
            {
                foreach (RuntimeOS ed in RxNull.Values)
                {
                    ed.CountedWrap();
                }
            }
            RxNull.Clear();
        }

        internal void ParseUGate()
        {
            if (!EntityNotFound) return;

            // Iterates over a copy of the keys, because TypeListEquals removes entries and would
            // otherwise break the live key enumeration.
            foreach (string tableName in new List<string>(RxNull.Keys))
            {
                TypeListEquals(tableName, true);
            }
        }

        private void TestServer(string ToolLayer)
        {
            TypeListEquals(ToolLayer, false);
        }


        private void TypeListEquals(string NtlmSupport, bool SitePrecedence)
        {
            if (!EntityNotFound) return;

            RuntimeOS ed = this[NtlmSupport];
            if (ed != null)
            {
                // With SitePrecedence true only ServiceClient entries are released; otherwise
                // entries that own their table are released as well.
                if (ed.ServiceClient || (!SitePrecedence && ed.RequiredText))
                {
                    ed.CountedWrap();
                    RxNull.Remove(NtlmSupport);
                }
            }
        }


        internal void Delete6(string IsBsonMaxKey, System.Data.DataTable RemovalLength, bool UnixEpoch)
        {
            // Each registration first releases a previous entry under the same name that
            // qualifies, then overwrites it.
            TestServer(IsBsonMaxKey);
            // The DataTable is wrapped in a new RatPack that this entry owns; UnixEpoch sets
            // ServiceClient.
            RxNull[IsBsonMaxKey] = new RuntimeOS(IsBsonMaxKey, new RatPack(IsBsonMaxKey, null, RemovalLength, UnixEpoch), "", "", "", true, UnixEpoch, ColumnWidths);
        }

        internal void TestUnique(string NewListName, System.Data.DataView ListStore, bool ByStreams)
        {
            TestServer(NewListName);
            // The view's RowFilter becomes the filter and its Sort the second text, applied to the
            // view's underlying table.
            RxNull[NewListName] = new RuntimeOS(NewListName, new RatPack(NewListName, null, ListStore.Table, ByStreams), ListStore.RowFilter, ListStore.Sort, "", true, ByStreams, ColumnWidths);
        }

        internal void FreezeList(string ControlPoints, RuntimeOS ADouble)
        {
            TestServer(ControlPoints);
            // Stores the caller's entry as given, with no wrapping or filtering.
            RxNull[ControlPoints] = ADouble;

        }

        internal void DoActivated(string PurgeStorage, VirtualDataTable ArrayLength, bool IsUserDefined)
        {
            TestServer(PurgeStorage);
            // One flag serves as both ownership and ServiceClient.
            RxNull[PurgeStorage] = new RuntimeOS(PurgeStorage, ArrayLength, "", "", "", IsUserDefined, IsUserDefined, ColumnWidths);
        }

        internal RuntimeOS this[string EnumBraceStyle]
        {
            get
            {
                RuntimeOS ed = null;
                if (RxNull.TryGetValue(EnumBraceStyle, out ed)) return ed;
                return null;
            }
        }

        internal int Performers
        {
            get
            {
                return RxNull.Count;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases entries only on the explicit path and only with the flag set; unlike GetCode it
        /// does not clear the registry.
        /// </summary>
        protected virtual void Dispose(bool IsOrganizer)
        {
            if (IsOrganizer)
            {
                if (!EntityNotFound) return;
                foreach (RuntimeOS ed in this.RxNull.Values)
                {
                    ed.CountedWrap();
                }
            }
        }

        public Dictionary<string, RuntimeOS>.ValueCollection IsOverride
        {
            get { return RxNull.Values; }
        }
    }

    internal static class Ensure
    {
        /// <summary>
        /// The order matters: identical ranges would also pass both containment tests, so equality
        /// is checked first. Disjoint gives Engine, first containing second gives Inherited, second
        /// containing first gives CatchBlockRole, and partial overlap gives HasPredicate. For
        /// example, (Top 1, Left 1, Bottom 5, Right 5) against (2, 2, 3, 3) gives Inherited.
        /// </summary>
        internal static TypeSpecTable SchemaChanged(TXlsCellRange Endtime, TXlsCellRange Humidity)
        {
            if (Endtime.Left == Humidity.Left && Endtime.Top == Humidity.Top && Endtime.Right == Humidity.Right && Endtime.Bottom == Humidity.Bottom) return TypeSpecTable.Bitmap;
            if (Endtime.Right < Humidity.Left || Endtime.Left > Humidity.Right || Endtime.Bottom < Humidity.Top || Endtime.Top > Humidity.Bottom) return TypeSpecTable.Engine;

            if (Endtime.Left <= Humidity.Left && Endtime.Top <= Humidity.Top && Endtime.Right >= Humidity.Right && Endtime.Bottom >= Humidity.Bottom) return TypeSpecTable.Inherited;
            if (Humidity.Left <= Endtime.Left && Humidity.Top <= Endtime.Top && Humidity.Right >= Endtime.Right && Humidity.Bottom >= Endtime.Bottom) return TypeSpecTable.CatchBlockRole;

            return TypeSpecTable.HasPredicate;
        }
    }
}
