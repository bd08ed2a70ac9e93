/*
 * Wraps one band's VirtualDataTable together with the cursor state used to walk it, filtered by
 * its masters. The constructor walks the band chain upward through BTreeMatches. It gathers links
 * from relations the table reports and from the two manual relation lists, and records at most one
 * split master. The links and split link go to CreateState. Later cursor calls (SendBundle,
 * OraclePaging, MakePost, RunAndWait) forward to that state and pass the same link array. Column
 * metadata is read from the table. Dispose releases only the state.
 */
using System;
using System.Data;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal partial class IdMap2 : IDisposable
    {
        /// <summary>
        /// The table supplies column metadata; UITypeUri carries the position, row count and
        /// filtered values.
        /// </summary>
        VirtualDataTable XmlMetadata2;
        VirtualDataTableState UITypeUri;
        /// <summary>
        /// Fixed once built: the same array is given to CreateState, FilteredRowCount and
        /// MoveMasterRecord.
        /// </summary>
        TMasterDetailLink[] CheckSum;

        /// <summary>
        /// Non-null only when an ancestor's state is a ContinueKind whose LogOnProvider equals this
        /// band's name.
        /// </summary>
        internal TSplitLink EntityId;

        string SwitchPart;

        public IdMap2(string IfNoneMatch, VirtualDataTable IsNullableType, FirstChrome TokenValue, FirstChrome TestString, LastfmBase NumberOfHits, string IsCLSCompliant, ComLogManager SeatInfoId)
        {
            #region Read the detail relations.
            EntityId = null;
            LastfmBase Parent = NumberOfHits;
            FubuRequest RelateList = new FubuRequest();
            // Every ancestor with data contributes links, so the detail is filtered by the whole
            // master chain. Links from nearer bands are added first, and FubuRequest drops later
            // ones that name the same child field.
            while (Parent != null) 
            {
                if (Parent.IsFatalEnabled != null)
                {
                    TRelation Relat = Parent.IsFatalEnabled.XmlMetadata2.GetRelationWith(IsNullableType);
                    if (Relat != null) RelateList.GetTableLength(Parent.IsFatalEnabled.UITypeUri, Relat);                        

                    if (Parent.IsFatalEnabled.UITypeUri is ContinueKind && string.Equals(((ContinueKind)Parent.IsFatalEnabled.UITypeUri).LogOnProvider, IfNoneMatch, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // A second matching master raises ErrSplitNeedsOnlyOneMaster, naming this
                        // band and both tables.
                        if (EntityId != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster,IfNoneMatch, ((ContinueKind)Parent.IsFatalEnabled.UITypeUri).TableName, EntityId.ParentDataSource.TableName);
                        EntityId = new TSplitLink((ContinueKind)Parent.IsFatalEnabled.UITypeUri, ((ContinueKind)Parent.IsFatalEnabled.UITypeUri).IsDisabled);
                    }

                    // Both manual relation lists are tested against every ancestor, not only the
                    // direct parent.
                    FindImpl(SeatInfoId, IsNullableType, TokenValue, Parent, RelateList);
                    FindImpl(SeatInfoId, IsNullableType, TestString, Parent, RelateList);
                }
                Parent = Parent.BTreeMatches;
            }
            #endregion

            CheckSum = RelateList.ToArray();

            XmlMetadata2 = IsNullableType;
            // The state is created after all links are known; nothing can add links to it later.
            UITypeUri = IsNullableType.CreateState(IsCLSCompliant, CheckSum, EntityId);
            UITypeUri.InlineI = IfNoneMatch;
            SwitchPart = IfNoneMatch;
        }

        /// <summary>
        /// Each manual relation names a master and a detail dataset, resolved through ToSlaveOk; a
        /// missing one or a null SerializedType raises ErrInvalidManualRelationshipDatasetNull. The
        /// relation is used only when both tables match their datasets. Column names must exist in
        /// the datasets' own tables, or an error is raised, but they may be absent from the actual
        /// tables, and then the relation is skipped.
        /// </summary>
        private static void FindImpl(ComLogManager Discount, VirtualDataTable BlargPlus3, FirstChrome IsCovariant, LastfmBase Insertions, FubuRequest Flags64)
        {
            foreach (OuterGeneric Rel in IsCovariant)
            {
                SubDictionary CmdRef = Discount.ToSlaveOk(Rel.OnMissing);

                if (CmdRef == null || CmdRef.SerializedType == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, Rel.OnMissing);

                {

                    SubDictionary CmdId = Discount.ToSlaveOk(Rel.PathInfo);

                    if (CmdId == null || CmdId.SerializedType == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, Rel.PathInfo);

                    {

                        // The detail's table is BlargPlus3 and the master's is the ancestor's
                        // table; each must be the dataset's table or one created from it.
                        if (SaveSession(CmdId.SerializedType, BlargPlus3) &&
                            SaveSession(CmdRef.SerializedType, Insertions.IsFatalEnabled.XmlMetadata2))
                        {

                            WriteToAsync(CmdRef.SerializedType, Rel.DisabledMode, true);
                            WriteToAsync(CmdId.SerializedType, Rel.AssemblyNames, true);
                            // DisabledMode lists master columns and AssemblyNames detail columns;
                            // TRelation takes parent table, child table, then parent and child
                            // indexes.
                            int[] Id = WriteToAsync(BlargPlus3, Rel.AssemblyNames, false);
                            int[] Ref = WriteToAsync(Insertions.IsFatalEnabled.XmlMetadata2, Rel.DisabledMode, false);

                            if (Id != null && Ref != null)
                            {
                                Flags64.GetTableLength(Insertions.IsFatalEnabled.UITypeUri, new TRelation(Insertions.IsFatalEnabled.XmlMetadata2, BlargPlus3, Ref, Id));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps names to indexes in order, e.g. ["A","B"] with B at index 3 gives [indexOfA, 3].
        /// When Mapped1 is false, any missing name returns null rather than a partial array.
        /// </summary>
        private static int[] WriteToAsync(VirtualDataTable ClientState, string[] MetadataName, bool Mapped1)
        {
            int[] Res = new int[MetadataName.Length];
            for (int k = 0; k < Res.Length; k++)
            {
                int Col = ClientState.GetColumn(MetadataName[k]);
                if (Col < 0)
                {
                    if (Mapped1) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, MetadataName[k], ClientState.TableName);
                    else return null;
                }
                Res[k] = Col;
            }
            return Res;
        }

        /// <summary>
        /// Follows Integer's CreatedBy chain until a TableName equals IsBase's. Two nulls match; a
        /// null on one side only does not, which also ends the recursion at the chain's root.
        /// </summary>
        private static bool SaveSession(VirtualDataTable IsBase, VirtualDataTable Integer)
        {
            if (Integer == null)
                return IsBase == null;

            if (IsBase == null) return false;


            if (IsBase.TableName == Integer.TableName) return true;
            return SaveSession(IsBase, Integer.CreatedBy);
        }


        /// <summary>
        /// A missing column raises ErrColumNotFound naming this band; EventEntry returns the
        /// negative index instead.
        /// </summary>
        public int OnPostHalt(string IsThreadSafe)
        {
            int Column = XmlMetadata2.GetColumn(IsThreadSafe);
            if (Column < 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrColumNotFound, IsThreadSafe, ZoomIn);
            }
            return Column;
        }

        public int EventEntry(string SecretType)
        {
            return XmlMetadata2.GetColumn(SecretType);
        }

        public VirtualDataTable GetLineRange()
        {
            return XmlMetadata2;
        }

        public System.Globalization.CultureInfo IsFooBarred
        {
            get { return XmlMetadata2.Locale; }
        }

        public FuncUtil MetaObject
        {
            get { return XmlMetadata2 as FuncUtil; }
        }

        /// <summary>
        /// Row count after the master links are applied.
        /// </summary>
        internal int SendBundle()
        {
            return UITypeUri.FilteredRowCount(CheckSum);
        }

        /// <summary>
        /// Moves the state to follow the masters' current records, using the links and split link.
        /// </summary>
        public void OraclePaging()
        {
            UITypeUri.MoveMasterRecord(CheckSum, EntityId);
        }



        public int NewRangeStart
        {
            get { return UITypeUri.RowCount; }
        }

        public int AllFoldings
        {
            get { return UITypeUri.Position; }
        }

        public void GetCtorArgs()
        {
            UITypeUri.FillFrom();
        }

        public void ItemQuestion1()
        {
            UITypeUri.SetSingle();
        }

        public bool GetSplitValues()
        {
            return UITypeUri.Eof();
        }


        /// <summary>
        /// Reads the current row. -1 returns the row count even at end of data. After that, reading
        /// past the end raises ErrReadAfterEOF. The only other negative accepted is
        /// BsonMaxKey.InvalidCursor, which returns the position; any other negative raises
        /// ErrInternal.
        /// </summary>
        public object MakePost(int LastRecord)
        {


            if (LastRecord == -1) return UITypeUri.RowCount;
            if (GetSplitValues()) { FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF); }

            if (LastRecord < 0)
            {
                BsonMaxKey Pos = (BsonMaxKey)(int)LastRecord;
                if (Pos == BsonMaxKey.InvalidCursor) return UITypeUri.Position;
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            return UITypeUri.GetValue(LastRecord);
        }

        /// <summary>
        /// Reads any row. -1 returns the row count before CanAdd is checked, so it works for
        /// out-of-range rows too. CanAdd must lie in 0..RowCount-1, e.g. RowCount 4 with CanAdd 4
        /// raises ErrReadAfterEOF. The current row uses the one-argument GetValue.
        /// </summary>
        public object RunAndWait(int CanAdd, int HandlerEnd)
        {

            if (HandlerEnd == -1)
                return UITypeUri.RowCount;

            if (CanAdd >= NewRangeStart)
                FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);

            if (CanAdd < 0)
                FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);

            if (HandlerEnd < 0)
            {
                BsonMaxKey Pos = (BsonMaxKey)(int)HandlerEnd;

                if (Pos == BsonMaxKey.InvalidCursor)
                    return UITypeUri.Position;

                FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, HandlerEnd);
            }

            return CanAdd == UITypeUri.Position
                ? UITypeUri.GetValue(HandlerEnd)
                : UITypeUri.GetValue(CanAdd, HandlerEnd);
        }


        public int LoggedInUser
        {
            get { return XmlMetadata2.ColumnCount; }
        }

        public int ObjectName
        {
            get { return XmlMetadata2.FullDataSetColumnCount; }
        }

        internal int UseSetting(int Comments)
        {
            return XmlMetadata2.GetFullDataSetColumn(Comments);
        }

        public string TestPopLast(int InnerContent)
        {
            return XmlMetadata2.GetColumnCaption(InnerContent);
        }



        public string ZoomIn
        {
            get { return SwitchPart; }
        }
        #region IDisposable Members

        /// <summary>
        /// The table from the constructor is not disposed here. Clearing the field makes a repeated
        /// call release nothing more.
        /// </summary>
        public void Dispose()
        {
            if (UITypeUri != null) UITypeUri.Dispose();
            UITypeUri = null;
            GC.SuppressFinalize(this);
        }

        #endregion


    }

    internal partial class IdMap2
    {
        #region IViewConstants
        internal VirtualDataTable BeginLoad(string TagCacheData, VirtualDataTable BatchSize)
        {
            return XmlMetadata2.GetDetail(TagCacheData, BatchSize);
        }

        internal bool NestedLambda2(TAggregateType ReturnLabel, int EpochPosition, out double? SmallInteger)
        {
            return UITypeUri.TryAggregate(ReturnLabel, EpochPosition, out SmallInteger);
        }

        internal bool FindDraftOrder()
        {
            return UITypeUri.Eof();
        }
        #endregion
    }
}
