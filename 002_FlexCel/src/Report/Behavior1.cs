using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    /// <summary>
    /// A DataSet with a parent table and a CacheDataSet that represent detail records in this very same dataset.
    /// 
    /// </summary>
    internal class Behavior1 : IDisposable
    {
        private VirtualDataTable PreviewPlace;
        private VirtualDataTableState ReadBatchSize;
        private TMasterDetailLink[] AbStreams;
        internal TSplitLink Isunaligned;
        private string Albatross;
        /// <summary>
        /// Creates a new dataset object.
        /// </summary>
        public Behavior1(string NotAString, VirtualDataTable ImagePath, RoutingState ResponseText, RoutingState TheBool2, IndexBased ElseToken, string IsOverridable, FieldFill Cronexpression)
        {
            Isunaligned = null;

            IndexBased Local_ibc = ElseToken;
            UserValidator Local_rels = new UserValidator();
            // Walks every enclosing band outward and collects links from real relations, from a
            // split on this table, and from manual relations.
            while (Local_ibc != null)
            {
                if (Local_ibc.SlidingTimeout != null)
                {
                    TRelation Local_rel = Local_ibc.SlidingTimeout.PreviewPlace.GetRelationWith(ImagePath);
                    if (Local_rel != null) Local_rels.Attach(Local_ibc.SlidingTimeout.ReadBatchSize, Local_rel);

                    TypeUris Local_cachedDataSet = Local_ibc.SlidingTimeout.ReadBatchSize as TypeUris;
                    if (Local_cachedDataSet != null && string.Equals(Local_cachedDataSet.EffectiveName, NotAString, StringComparison.CurrentCultureIgnoreCase)) //You can have no relations with a split
                    {
                        // A split data set may have only one master. A second match throws.
                        if (Isunaligned != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, NotAString, Local_cachedDataSet.TableName, Isunaligned.ParentDataSource.TableName);
                        Isunaligned = new TSplitLink(Local_cachedDataSet, Local_cachedDataSet.IsFinal);
                    }

                    GetTableOk(Cronexpression, ImagePath, ResponseText, Local_ibc, Local_rels);
                    GetTableOk(Cronexpression, ImagePath, TheBool2, Local_ibc, Local_rels);
                }

                Local_ibc = Local_ibc.ViewModelPath;
            }
            AbStreams = Local_rels.ToArray();

            PreviewPlace = ImagePath;
            ReadBatchSize = ImagePath.CreateState(IsOverridable, AbStreams, Isunaligned);
            ReadBatchSize.OrderId = NotAString;
            Albatross = NotAString;
        }

        private static void GetTableOk(FieldFill IdleWaitTime, VirtualDataTable HandleColumn, RoutingState RestartMessage, IndexBased CurrentPath, UserValidator ProcessedItems)
        {
            foreach (AccountCreated Local_rel in RestartMessage)
            {
                ChainsawTarget Local_masterDataSet = IdleWaitTime.TrickyCast1(Local_rel.AllSchedulers);
                if (Local_masterDataSet == null || Local_masterDataSet.Param1 == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, Local_rel.AllSchedulers);

                ChainsawTarget Local_detailDataSet = IdleWaitTime.TrickyCast1(Local_rel.VirtualMember);
                if (Local_detailDataSet == null || Local_detailDataSet.Param1 == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, Local_rel.VirtualMember);

                // The relation is used only when its detail is this table, or a table it was
                // created from, and its master is this band's table or one of its sources.
                if (!InternalLog(Local_detailDataSet.Param1, HandleColumn) || !InternalLog(Local_masterDataSet.Param1, CurrentPath.SlidingTimeout.PreviewPlace)) continue;


                // These calls are made only to validate that the named columns exist in the
                // original data sets, and they throw when one is missing.
                SetFieldRVA(Local_masterDataSet.Param1, Local_rel.LibraryVersion, true);
                SetFieldRVA(Local_detailDataSet.Param1, Local_rel.AddressLine1, true);

                int[] Local_ch = SetFieldRVA(HandleColumn, Local_rel.AddressLine1, false);
                int[] Local_pr = SetFieldRVA(CurrentPath.SlidingTimeout.PreviewPlace, Local_rel.LibraryVersion, false);

                // The filtered view may have dropped a key column. In that case the relation is
                // skipped instead of failing.
                if (Local_ch == null || Local_pr == null) continue;

                ProcessedItems.Attach(CurrentPath.SlidingTimeout.ReadBatchSize, new TRelation(CurrentPath.SlidingTimeout.PreviewPlace, HandleColumn, Local_pr, Local_ch));
            }
        }

        private static int[] SetFieldRVA(VirtualDataTable Address, string[] Member6, bool ExcludePaths)
        {
            int[] Local_result = new int[Member6.Length];

            for (int Local_i = 0; Local_i < Local_result.Length; Local_i++)
            {
                int Local_c = Address.GetColumn(Member6[Local_i]);
                if (Local_c < 0)
                {
                    if (ExcludePaths) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, Member6[Local_i], Address.TableName);
                    return null;
                }
                Local_result[Local_i] = Local_c;
            }
            return Local_result;
        }

        private static bool InternalLog(VirtualDataTable IsCancelled, VirtualDataTable Caching)
        {
            // Follows the CreatedBy chain. Tables match by name, and two null tables count as a
            // match.
            if (Caching == null) return IsCancelled == null;
            if (IsCancelled == null) return false;
            if (IsCancelled.TableName == Caching.TableName) return true;
            return InternalLog(IsCancelled, Caching.CreatedBy);
        }

        /// <summary>
        /// Same as GetColumn() when using a <see cref="VirtualDataTable"/> object.
        /// </summary>
        public int IsDelimiter(string Callstack)
        {
            int Local_column = PreviewPlace.GetColumn(Callstack);
            if (Local_column < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, Callstack, NextMarker);
            return Local_column;
        }

        /// <summary>
        /// Same as Column() when using a <see cref="VirtualDataTable"/> object, except it gives no error when the column name is
        /// not found.
        /// </summary>
        /// <param name="InnerStream"></param>
        /// <returns></returns>
        public int Present(string InnerStream)
        {
            return PreviewPlace.GetColumn(InnerStream);
        }

        public VirtualDataTable OpenConnection()
        {
            return PreviewPlace;
        }

        /// <summary>
        /// Same as VirtualDataTable.Locale.
        /// </summary>
        public CultureInfo ConsumerId { get { return PreviewPlace.Locale; } }


        /// <summary>
        /// Returns the full dataset associated with this one. If this object is not a <see cref="WrappingReader"/>, null is returned.
        /// </summary>
        public WrappingReader IsOneInteger { get { return PreviewPlace as WrappingReader; } }

        #region ICloneableRecordSet Members
        /// <summary>
        /// Number of rows in the dataset. If you switch between detail bands you may get a different number.
        /// </summary>
        internal int AddRow()
        {
            return ReadBatchSize.FilteredRowCount(AbStreams);
        }

        public void TestSetByName()
        {
            ReadBatchSize.MoveMasterRecord(AbStreams, Isunaligned);
        }

        public int AllValues
        {
            get { return ReadBatchSize.RowCount; }
        }

        public int ShowMinButton
        {
            get
            {
                return ReadBatchSize.Position;
            }
        }

        public void VisitBinding()
        {
            ReadBatchSize.MarkLabel();
        }

        public void DoCreate()
        {
            ReadBatchSize.PointToPalette();
        }

        public bool DoMouseMove()
        {
            return ReadBatchSize.Eof();
        }

        /// <summary>
        /// An index of -1 returns the row count. Negative indexes are special fields, and only
        /// FalseValue, the current position, is supported.
        /// </summary>
        public object BackpatchSize(int PresetValues)
        {
            if (PresetValues == -1) return ReadBatchSize.RowCount;

            if (DoMouseMove()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);

            if (PresetValues < 0) // Not found
            {
                switch ((Int64Enum)PresetValues)
                {
                    case Int64Enum.FalseValue: return ReadBatchSize.Position;
                    default: FlxMessages.ThrowException(FlxErr.ErrInternal); break;
                }
            }

            return ReadBatchSize.GetValue(PresetValues);
        }

        /// <summary>
        /// Returns the value of the field at the specified row. RowIndex Starts at 0.
        /// </summary>
        /// <param name="MatchCaseText">Row Index to retrieve.</param>
        /// <param name="OnSerializing">Column Index to retrieve.</param>
        /// <returns></returns>
        public object TestFunction(int MatchCaseText, int OnSerializing)
        {
            if (OnSerializing == -1) return ReadBatchSize.RowCount;
            if (MatchCaseText >= AllValues) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            if (MatchCaseText < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);

            if (OnSerializing >= HasOutModifier) FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, OnSerializing);
            if (OnSerializing < 0) // Not found
            {
                switch ((Int64Enum)OnSerializing)
                {
                    case Int64Enum.FalseValue: return ReadBatchSize.Position;
                    default: FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, OnSerializing); break;
                }
            }
			// The current row is read directly. Any other row goes through the indexed lookup.
			if (MatchCaseText == ReadBatchSize.Position) return ReadBatchSize.GetValue(OnSerializing);
            return ReadBatchSize.GetValue(MatchCaseText, OnSerializing);
        }

        /// <summary>
        /// Number of columns in this dataset. Be careful with diferent versions of a CASDataSet at detail bands,
        /// they may not have the same number and type of columns.
        /// </summary>
        public int HasOutModifier { get { return PreviewPlace.ColumnCount; } }

        public int Fragment { get { return PreviewPlace.FullDataSetColumnCount; } }

        internal int OnLeaveScript(int PreviousTool) { return PreviewPlace.GetFullDataSetColumn(PreviousTool); }

        /// <summary>
        /// Returns the name of the field with specified index.
        /// </summary>
        /// <param name="Contact">Index of the column to retireve.</param>
        /// <returns></returns>
        public string TryWithKey(int Contact)
        {
            return PreviewPlace.GetColumnCaption(Contact);
        }

        public string NextMarker { get { return Albatross; } }

        /// <summary>
        /// Release Resources.
        /// </summary>
        public void Dispose()
        {
            // Only the state is disposed here. The table belongs to the ChainsawTarget that
            // created it.
            if (ReadBatchSize != null)
            {
                ReadBatchSize.Dispose();
            }
            ReadBatchSize = null;
            GC.SuppressFinalize(this);
        }

        internal VirtualDataTable RemoveUnary(string RChevronToken, VirtualDataTable TextSnapshot)
        {
            return PreviewPlace.GetDetail(RChevronToken, TextSnapshot);
        }
        #endregion

        internal bool WaitForDestroy(TAggregateType BigNumber, int RunningSince, out double? IsBoolean)
        {
            return ReadBatchSize.TryAggregate(BigNumber, RunningSince, out IsBoolean);
        }

        internal bool LineDown2()
        {
            return ReadBatchSize.Eof();
        }
    }
}
