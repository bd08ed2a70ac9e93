/*
 * Wraps one VirtualDataTable and the VirtualDataTableState that walks its rows for one report
 * level. The constructor climbs the chain of PullOperation ancestors. It gathers master-detail
 * links into a FakePolicy from table relations and from the two manual relation lists, and it
 * finds at most one split link. It then creates the state with these. Later calls read, move and
 * aggregate through that state. MinimiseClick re-runs the state with the same links, ArrayFields
 * and CombinePath read values, and ContainsDate tests end of data. Dispose releases the state and
 * sets it to null, so no cursor member may be called afterwards.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// The data source of the FlexCelReport
    /// </summary>
    internal class EventModel : IDisposable
    {
        private readonly VirtualDataTable GlobalId;
        /// <summary>
        /// The cursor over GlobalId. It is created once in the constructor and cleared by Dispose.
        /// </summary>
        private VirtualDataTableState Refanyval;
        /// <summary>
        /// The links gathered from every ancestor, nearest ancestor first. The same array is passed
        /// to each state call that filters or moves by master.
        /// </summary>
        private readonly TMasterDetailLink[] UpdateName;
        /// <summary>
        /// Set only when an ancestor's data source is an AspNetRequest whose ArrayRank equals this
        /// source's name, ignoring case.
        /// </summary>
        internal readonly TSplitLink ClosesExprs;


        /// <summary>
        /// Also exposed as CheckpointData and used as the table name in ReadKey's error message.
        /// </summary>
        private readonly string DefaultMember;//Used only by click

        #region Construction
        public EventModel(string ThreadLocks, VirtualDataTable HasFixedSize, AccountStrings TestMember, AccountStrings PeopleList, PullOperation IsInitOnly, string ActionMethod, Compiler MailAddress)
        {
            ClosesExprs = null; //It has to be null

            // Walks from IsInitOnly up through SourceLevel. Levels with no data source add
            // nothing, but the walk still continues past them.
            PullOperation TmpReport = IsInitOnly;
            FakePolicy TmpSorts = new FakePolicy();

            while (TmpReport != null)
            {
                if (TmpReport.ModeKind != null)
                {
                    // A relation between the ancestor's table and this table becomes a link on the
                    // ancestor's state.
                    TRelation Rel = TmpReport.ModeKind.GlobalId.GetRelationWith(HasFixedSize);
                    if (Rel != null)
                        TmpSorts.AddSibling(TmpReport.ModeKind.Refanyval, Rel);

                    AspNetRequest AdoC = TmpReport.ModeKind.Refanyval as AspNetRequest;
                    if (AdoC != null && string.Equals(AdoC.ArrayRank, ThreadLocks, StringComparison.OrdinalIgnoreCase))
                    {
                        // A second matching ancestor throws ErrSplitNeedsOnlyOneMaster, naming
                        // both the new and the earlier master.
                        if (this.ClosesExprs != null)
                            FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, ThreadLocks,AdoC.TableName, this.ClosesExprs.ParentDataSource.TableName);

                        this.ClosesExprs = new TSplitLink(AdoC, AdoC.InheritsType);
                    }

                    // Manual relations from both lists are checked against this same ancestor and
                    // can add further links.
                    ReflectCoord(MailAddress, HasFixedSize, TestMember, TmpReport, TmpSorts);
                    ReflectCoord(MailAddress, HasFixedSize, PeopleList, TmpReport, TmpSorts);
                }

                TmpReport = TmpReport.SourceLevel;
            }

            UpdateName = TmpSorts.ToArray();

            GlobalId = HasFixedSize;
            Refanyval = HasFixedSize.CreateState(ActionMethod, UpdateName, ClosesExprs); //If VirtualDataTable is not a Table or an AspNet request VirtualDataTable will ignore filters.
            Refanyval.ActionEntries = ThreadLocks;
            DefaultMember = ThreadLocks;
        }

        /// <summary>
        /// For each manual relation, resolves the master and detail dataset names through
        /// SerializerType and throws ErrInvalidManualRelationshipDatasetNull if either is unknown
        /// or has no table. A link is added only when the detail dataset matches this table and the
        /// master matches the ancestor's table.
        /// </summary>
        private static void ReflectCoord(Compiler SerializerType, VirtualDataTable OriginalXri, AccountStrings TheProperty, PullOperation Pipeline, FakePolicy IsNestedFamily)
        {
            foreach (ExistsCommand Relation in TheProperty)
            {
                TypeCast MatchingMasterField = SerializerType.TestTrueTrue(Relation.CatchBlocks);
                if (MatchingMasterField == null || MatchingMasterField.OffLabel == null)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, Relation.CatchBlocks);
                TypeCast MatchingDetailField = SerializerType.TestTrueTrue(Relation.FilterString);
                if (MatchingDetailField == null || MatchingDetailField.OffLabel == null)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, Relation.FilterString);

                if (Breakpoint(MatchingDetailField.OffLabel, OriginalXri) && Breakpoint(MatchingMasterField.OffLabel, Pipeline.ModeKind.GlobalId))
                {
                    // These two calls throw ErrColumNotFound if a declared column is missing from
                    // the declared tables; their results are not kept.
                    TryGetProvider(MatchingMasterField.OffLabel, Relation.OptionTwo, true);
                    TryGetProvider(MatchingDetailField.OffLabel, Relation.LanguageParser, true);

                    //get columns. If any is missing, ignore this policy.
                    int[] IsChildContext = TryGetProvider(OriginalXri, Relation.LanguageParser, false);
                    int[] IsFeed = TryGetProvider(Pipeline.ModeKind.GlobalId, Relation.OptionTwo, false);
                    // Both column lists must resolve, otherwise the relation is silently skipped
                    // for this pair of tables.
                    if (IsChildContext != null && IsFeed != null)
                        IsNestedFamily.AddSibling(Pipeline.ModeKind.Refanyval, new TRelation(Pipeline.ModeKind.GlobalId, OriginalXri, IsFeed, IsChildContext));
                }
            }
        }

        /// <summary>
        /// Maps column names to column indexes in the same order. A missing name throws when AtTime
        /// is true, and returns null for the whole call otherwise. Example: names {"Id","Name"}
        /// with only Id present gives null when AtTime is false. An empty name array gives an empty
        /// result.
        /// </summary>
        private static int[] TryGetProvider(VirtualDataTable BigNumber, string[] IsChildContext, bool AtTime)
        {
            int[] Provider = new Int32[IsChildContext.Length];
            for (int k = 0; k < Provider.Length; k++)
            {
                int Col = BigNumber.GetColumn(IsChildContext[k]);
                if (Col < 0)
                {
                    if (AtTime)
                        FlxMessages.ThrowException(FlxErr.ErrColumNotFound, IsChildContext[k], BigNumber.TableName);
                    else
                        return null;
                }
                Provider[k] = Col;
            }

            return Provider;
        }

        /// <summary>
        /// True when Translator has the same TableName as PostComments or as any table reached
        /// through PostComments.CreatedBy. If both arguments are null it is true; a non-null
        /// Translator reaching the end of the chain gives false. Example: PostComments named D,
        /// created by a table named T, matches a Translator named T on the second step.
        /// </summary>
        private static bool Breakpoint(VirtualDataTable Translator, VirtualDataTable PostComments)
        {
            if (PostComments == null) return Translator == null;
            if (Translator == null) return false;
            if (Translator.TableName == PostComments.TableName) return true;

            return Breakpoint(Translator, PostComments.CreatedBy);
        }
        #endregion

        /// <summary>
        /// Unlike UsingJobData, a missing column throws ErrColumNotFound here instead of returning
        /// a negative index.
        /// </summary>
        public int ReadKey(string IdentityInsert)
        {
            int Col = GlobalId.GetColumn(IdentityInsert);
            if (Col < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, IdentityInsert, CheckpointData);
            return Col;
        }

        public int UsingJobData(string DoubleNull)
        {
            return GlobalId.GetColumn(DoubleNull);
        }

        /// <summary>
        /// It has to be used only from the designer, so no thread safety is implemented.
        /// </summary>
        public VirtualDataTable GetMaster()
        {
            return GlobalId;
        }

        public CultureInfo ExtraElements { get { return GlobalId.Locale; } }

        public Palette ZoomCollection { get { return GlobalId as Palette; } }

        internal int QueueSASTest()
        {
            // Uses the same links so the count reflects the current master record.
            return Refanyval.FilteredRowCount(UpdateName); //This considers RowsInPage and skip
        }

        public void MinimiseClick()
        {
            // Moves the state with the links and split link that it was created with.
            Refanyval.MoveMasterRecord(UpdateName, ClosesExprs);
        }

        public int CurrentPC { get { return Refanyval.RowCount; } }

        public int AutoDetect
        {
            get { return Refanyval.Position; }
        }

        public void FindError()
        {
            Refanyval.ValidateNull();
        }

        public void NestedGenerics()
        {
            Refanyval.ErrorMessage1();
        }

        public bool ContainsDate()
        {
            return Refanyval.Eof();
        }


        /// <summary>
        /// Special column codes: -1 returns the row count, even at end of data. -2 returns the
        /// current position, but only when not at end of data. Any other negative value throws
        /// ErrInternal. Example: ArrayFields(-2) at end of data throws ErrReadAfterEOF before -2 is
        /// checked.
        /// </summary>
        public object ArrayFields(int RetentionDays)
        {
            if (RetentionDays == -1) return Refanyval.RowCount;
            if (ContainsDate()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            if (RetentionDays < 0)
            {
                if (RetentionDays == -2) return Refanyval.Position;
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }

            return Refanyval.GetValue(RetentionDays);
        }

        /// <summary>
        /// Reads column Sensors of row Normalize. -1 returns the row count before any row check.
        /// Otherwise the row must lie in 0..CurrentPC-1, so row 5 of 5 rows throws ErrReadAfterEOF.
        /// Column -2 returns the position, and other negative columns throw ErrInvalidColumn.
        /// </summary>
        public object CombinePath(int Normalize, int Sensors)
        {
            if (Sensors == -1) return Refanyval.RowCount;
            if (Normalize >= CurrentPC) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            if (Normalize < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);

            if (Sensors < 0)
            {
                if (Sensors == -2) return Refanyval.Position;
                FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Sensors);
            }

            // For the current row, the state's single-argument read is used instead of the
            // row-and-column read.
            if (Normalize == Refanyval.Position) return Refanyval.GetValue(Sensors);

            return Refanyval.GetValue(Normalize, Sensors);
        }




        public int CreateStream
        {
            get { return GlobalId.ColumnCount; }
        }

        public int ParseQuery(int Durable)
        {
            return GlobalId.FullDataSetColumnCount(Durable);
        }

        internal int GetChangeSets(int Actual, int WhenExpression)
        {
            return GlobalId.GetFullDataSetColumn(Actual, WhenExpression);
        }

        /// <summary>
        /// Accepts either the bare full-dataset tag, which maps to the empty name, or a name
        /// followed by "." and the tag. Example: "Orders." followed by StrFullDs looks up the map
        /// id for "Orders" after trimming. Anything else throws ErrInternal.
        /// </summary>
        internal int OnViewCreate(string MergeLayerDown)
        {
            if (string.Equals(MergeLayerDown, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) || string.Equals(MergeLayerDown, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return GlobalId.GetFullDataSetMapId("");
            if (MergeLayerDown.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return GlobalId.GetFullDataSetMapId(MergeLayerDown.Substring(0, MergeLayerDown.Length - 1 - ReportTag.StrFullDs.Length).Trim());
            if (MergeLayerDown.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return GlobalId.GetFullDataSetMapId(MergeLayerDown.Substring(0, MergeLayerDown.Length - 1 - ReportTag.StrFullDsCaptions.Length).Trim());
            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return 0;
        }

        public string ReadCString(int HttpBadRequest)
        {
            return GlobalId.GetColumnCaption(HttpBadRequest);
        }

        public string CheckpointData { get { return DefaultMember; } }

        /// <summary>
        /// Only the state is disposed, not the table. A second call does nothing because the state
        /// is already null.
        /// </summary>
        public void Dispose()
        {
            if (Refanyval != null) Refanyval.Dispose();
            Refanyval = null;
            GC.SuppressFinalize(this);
        }

        internal VirtualDataTable WriteOid(string CompiledType, VirtualDataTable NewRangeStart)
        {
            return GlobalId.GetDetail(CompiledType, NewRangeStart);
        }

        internal bool GeoIntersects(TAggregateType MessageBuilder, int Relatives, out object IsNestedPublic)
        {
            // Returns whatever the state's TryAggregate returns; the result is in IsNestedPublic
            // only when true is returned.
            return Refanyval.TryAggregate(MessageBuilder, Relatives, out IsNestedPublic);
        }

        internal bool NoLayoutsTest()
        {
            return Refanyval.Eof();
        }
    }
}
