/*
 * Wraps a VirtualDataTable together with a cursor state that follows its master tables. The
 * constructor walks the StubBehavior chain of enclosing bands and gathers relations to this table:
 * those each ancestor's table declares, plus manual ones from two InfoNode lists. It also picks at
 * most one split master, whose Opener matches this entity's name. These links are handed to the
 * state the table creates. The remaining members read rows, columns and positions through that
 * state or the table. Dispose releases the state, so it must come after the last read.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class TableEntity : IDisposable
    {
        #region Variables

        private VirtualDataTable MaxRadix;
        private VirtualDataTableState FHasInlAsm;
        private TMasterDetailLink[] NextQueueNum;
        internal TSplitLink Authors;
        /// <summary>
        /// Name given at construction; VimBuffer returns it, and it appears in column-not-found
        /// messages.
        /// </summary>
        private string Chain;

        #endregion

        public TableEntity(string IsDouble, VirtualDataTable MessageOrdinal, InfoNode UseRegex, InfoNode LastIndexSize, StubBehavior RChevron, string Router, JobKey IsResolved)
        {
            Authors = null;

            // Starts at RChevron and follows Immediate; only entries that have a Personal entity
            // contribute.
            StubBehavior f = RChevron;

            Wrapper3 CausedByTag = new Wrapper3();

            while (f != null)
            {
                if (f.Personal != null)
                {
                    // Relation from the ancestor's table to this one, stored together with the
                    // ancestor's state.
                    TRelation GetEventLog = f.Personal.MaxRadix.GetRelationWith(MessageOrdinal);
                    if (GetEventLog != null)
                    {
                        CausedByTag.GetEventLog(f.Personal.FHasInlAsm, GetEventLog);
                    }

                    GuidConverter sp = f.Personal.FHasInlAsm as GuidConverter;
                    // The name comparison ignores case under the current culture, and a second
                    // matching ancestor raises ErrSplitNeedsOnlyOneMaster.
                    if (sp != null && string.Equals(sp.Opener, IsDouble, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (Authors != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, IsDouble, sp.TableName, Authors.ParentDataSource.TableName);
                        Authors = new TSplitLink(sp, sp.SubProperty1);
                    }

                    // Manual relations from both lists are checked against every ancestor.
                    DoCommute(IsResolved, MessageOrdinal, UseRegex, f, CausedByTag);
                    DoCommute(IsResolved, MessageOrdinal, LastIndexSize, f, CausedByTag);
                }

                f = f.Immediate;
            }

            NextQueueNum = CausedByTag.ToArray();
            MaxRadix = MessageOrdinal;

            // The state receives the collected links and the split link, so both must be complete
            // before this point.
            FHasInlAsm = MessageOrdinal.CreateState(Router, NextQueueNum, Authors);
            FHasInlAsm.TestField1 = IsDouble;
            Chain = IsDouble;
        }


        /// <summary>
        /// Each StreamInfo names a master dataset (RequiredText, with columns ConsumerKey) and a
        /// detail dataset (AreaUrl, with columns ReservationId). Both must resolve to a non-null
        /// dataset, or ErrInvalidManualRelationshipDatasetNull is raised.
        /// </summary>
        private static void DoCommute(JobKey Subdomain, VirtualDataTable MinLevel, InfoNode ABoolean, StubBehavior MidName, Wrapper3 CausedByTag)
        {
            foreach (StreamInfo var in ABoolean)
            {
                OptionAction CmpResult = Subdomain.TrickyCast3(var.RequiredText);
                if (CmpResult == null || CmpResult.MsDateLocal == null)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, var.RequiredText);
                }

                OptionAction ThisParameter = Subdomain.TrickyCast3(var.AreaUrl);
                if (ThisParameter == null || ThisParameter.MsDateLocal == null)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, var.AreaUrl);
                }

                // Applies only when the declared detail is this table or one it was created from,
                // and the declared master matches the ancestor's table in the same way.
                if (AppendLabel(ThisParameter.MsDateLocal, MinLevel) && AppendLabel(CmpResult.MsDateLocal, MidName.Personal.MaxRadix))
                {
                    // The columns must exist in the declared datasets, or ErrColumNotFound is
                    // raised.
                    GetProfile(CmpResult.MsDateLocal, var.ConsumerKey, true);
                    GetProfile(ThisParameter.MsDateLocal, var.ReservationId, true);

                    // In the actual tables, a missing column gives null and the relation is
                    // dropped without an error.
                    int[] EncLog = GetProfile(MinLevel, var.ReservationId, false);
                    int[] HandleText = GetProfile(MidName.Personal.MaxRadix, var.ConsumerKey, false);

                    if (EncLog != null && HandleText != null) CausedByTag.GetEventLog(MidName.Personal.FHasInlAsm, new TRelation(MidName.Personal.MaxRadix, MinLevel, HandleText, EncLog));
                }
            }
        }

        /// <summary>
        /// Maps names to column indexes in order. A missing name throws when CreditCard is true;
        /// otherwise the whole result is null, never a partial array.
        /// </summary>
        private static int[] GetProfile(VirtualDataTable IsBsonDateTime, string[] FaultedReason, bool CreditCard)
        {
            int[] ToCall = new int[FaultedReason.Length];
            for (int TemplateFilePath = 0; TemplateFilePath < ToCall.Length; TemplateFilePath++)
            {
                int TransLayer = IsBsonDateTime.GetColumn(FaultedReason[TemplateFilePath]);
                if (TransLayer < 0)
                {
                    if (CreditCard) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, FaultedReason[TemplateFilePath], IsBsonDateTime.TableName);
                    return null;
                }
                ToCall[TemplateFilePath] = TransLayer;
            }

            return ToCall;
        }

        /// <summary>
        /// True when ThisParameter's TableName equals that of Flags64 or of any table up Flags64's
        /// CreatedBy chain, compared ordinally. For example, Orders against a table created from
        /// Orders matches on the second step. Both arguments null gives true; a null ThisParameter
        /// alone gives false.
        /// </summary>
        private static bool AppendLabel(VirtualDataTable ThisParameter, VirtualDataTable Flags64)
        {
            if (Flags64 == null) return ThisParameter == null;
            if (ThisParameter == null) return false;
            if (ThisParameter.TableName == Flags64.TableName) return true;

            return AppendLabel(ThisParameter, Flags64.CreatedBy);
        }

        public int ReadAsDecimal(string AlphaOnly)
        {
            int MsDateLocal = MaxRadix.GetColumn(AlphaOnly);
            // Unlike OnEveryDay, which returns the negative index, a missing column raises
            // ErrColumNotFound naming this entity.
            if (MsDateLocal < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, AlphaOnly, VimBuffer);
            return MsDateLocal;
        }

        public int OnEveryDay(string ReturnType)
        {
            return MaxRadix.GetColumn(ReturnType);
        }

        public VirtualDataTable StringifyHtml()
        {
            return MaxRadix;
        }

        public CultureInfo TriggerKey
        {
            get { return MaxRadix.Locale; }
        }

        public TakeClause VirtualPaths
        {
            get { return MaxRadix as TakeClause; }
        }

        internal int NextQueueHash()
        {
            // Row count after the master links filter the data.
            return FHasInlAsm.FilteredRowCount(NextQueueNum);
        }

        public void NoData()
        {
            // Repositions the state to follow the current master records and the split link.
            FHasInlAsm.MoveMasterRecord(NextQueueNum, Authors);
        }

        public int OtherGuid
        {
            get
            {
                return FHasInlAsm.RowCount;
            }
        }

        public int Extrainfo
        {
            get
            {
                return FHasInlAsm.Position;
            }
        }

        public void InvokeToString()
        {
            FHasInlAsm.OnResumed();
        }

        public void WhenStopped()
        {
            FHasInlAsm.TypeListEquals();
        }

        public bool CollapseText()
        {
            return FHasInlAsm.Eof();
        }

        public object ResolveForIL(int DeletedCount)
        {
            // A value of -1 gives the row count even at EOF, while any other read at EOF raises
            // ErrReadAfterEOF. Other negative values are StopOption codes: IfRequired returns the
            // current position and anything else raises ErrInternal. A value of zero or more reads
            // that column of the current row.
            if (DeletedCount == -1) return FHasInlAsm.RowCount;
            if (CollapseText()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            if (DeletedCount < 0)
            {
                StopOption SafeViewHandler = (StopOption)DeletedCount;
                if (SafeViewHandler == StopOption.IfRequired) return FHasInlAsm.Position;
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }

            return FHasInlAsm.GetValue(DeletedCount);
        }

        public object TearDownBase(int OnDeserialized, int VerticalRuler)
        {
            // Uses the same codes for access by row and column. Rows must lie between 0 and
            // OtherGuid minus 1, and columns must be below TileHeight. A row equal to the current
            // position is read through the single-argument GetValue.
            if (VerticalRuler == -1) return FHasInlAsm.RowCount;
            if (OnDeserialized >= OtherGuid) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            if (OnDeserialized < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
            if (VerticalRuler >= TileHeight) FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, VerticalRuler);
            if (VerticalRuler < 0)
            {
                StopOption SafeViewHandler = (StopOption)VerticalRuler;
                if (SafeViewHandler == StopOption.IfRequired) return FHasInlAsm.Position;
                FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, VerticalRuler);
            }

            if (OnDeserialized == FHasInlAsm.Position) return FHasInlAsm.GetValue(VerticalRuler);
            return FHasInlAsm.GetValue(OnDeserialized, VerticalRuler);
        }

        public int TileHeight
        {
            get
            {
                return MaxRadix.ColumnCount;
            }
        }

        public int LChevron
        {
            // Column count of the whole data set, as opposed to TileHeight's ColumnCount.
            get { return MaxRadix.FullDataSetColumnCount; }
        }

        internal int MatchLastAndBr(int AllowedMethods)
        {
            return MaxRadix.AddLeaseAction(AllowedMethods);
        }

        public string FSharpDocument(int SocketTimeout)
        {
            return MaxRadix.GetColumnCaption(SocketTimeout);
        }

        public string VimBuffer
        {
            get { return Chain; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (FHasInlAsm != null) FHasInlAsm.Dispose();
            // The field is nulled, so a second Dispose does nothing.
            FHasInlAsm = null;

            GC.SuppressFinalize(this);
        }

        #endregion

        internal VirtualDataTable ReadAsText(string CodeValue1, VirtualDataTable SourceFilePath)
        {
            return MaxRadix.GetDetail(CodeValue1, SourceFilePath);
        }

        internal bool CalcNewSizes(TAggregateType WriteTimeout, int FontSize, out double? Protocol)
        {
            return FHasInlAsm.TryAggregate(WriteTimeout, FontSize, out Protocol);
        }

        internal bool CreateFromType()
        {
            // Gives the same result as CollapseText.
            return FHasInlAsm.Eof();
        }
    }
}
