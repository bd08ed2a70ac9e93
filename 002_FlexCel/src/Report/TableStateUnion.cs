/*
 * Iterates the record states of several tables one after another as if they were one record set.
 * The row count is the sum of the child row counts. A union column is mapped to each child's own
 * column index by name, and a child that lacks the column returns null for it. The position is
 * tracked as the current table plus that child's own cursor. Random access by record number walks
 * the children's row counts to find the owning table. Master-detail moves are forwarded to every
 * child, and the children are disposed with this state.
 */
using System;
using System.Collections.Generic;



namespace FlexCel.Report
{
    #region TableStateUnion
    internal class TableStateUnion: VirtualDataTableState
    {
        private List<VirtualDataTableState> TableStates;
        private ShellExecutor[] Columns;
        /// <summary>
        /// Cached sum of the children's row counts; it is refreshed only in the constructor and in
        /// MoveMasterRecord.
        /// </summary>
        private int CurrentCount;
        private int CurrentTable;
        /// <summary>
        /// For each union column, its index in the current table, or -1 when that table does not
        /// have it; it is set by MoveFirst and MoveNext.
        /// </summary>
        private int[] CurrentTableColumns;

        public TableStateUnion(VirtualDataTable parent, ShellExecutor[] columns, List<VirtualDataTable> dataTables, string recordNameSpace, TMasterDetailLink[] masterDetailLinks, TSplitLink masterLinkType): base(parent)
        {
            TableStates = new List<VirtualDataTableState>(dataTables.Count);
            this.Columns = columns;
            for (int i = 0; i < dataTables.Count; i++)
            {
                // Every child state gets the same record namespace and master-detail links.
                TableStates.Add(dataTables[i].CreateState(recordNameSpace, masterDetailLinks, masterLinkType));
            }
            // Runs after the child states are added; MoveMasterRecord recalculates it.
            CalcRowCount();
        }

        public override int RowCount
        {
            get
            {
                return CurrentCount;
            }
        }

        /// <summary>
        /// Reads from the current table at that child's own position, using the column map set by
        /// MoveFirst or MoveNext.
        /// </summary>
        public override object GetValue(int column)
        {
            VirtualDataTableState ds = TableStates[CurrentTable];
            if (ds == null) return null;
            if (ds.Eof()) return null;

            // With tables A(Id, Name) and B(Id, Date), reading Name on a row from B gives null.
            if (CurrentTableColumns[column] < 0) return null;

            return ds.GetValue(CurrentTableColumns[column]);
        }

        public override object GetValue(int recNo, int column)
        {
            int accRecCount;
            int[] accTableColumns;
            VirtualDataTableState ds = GetMatch(recNo, out accRecCount, out accTableColumns);

            if (ds == null) return null;

            if (ds.Eof()) return null;

            if (accTableColumns[column] < 0) return null;

            // With child row counts 3, 0 and 5, recNo 4 skips table 0 (4 < 3 fails, accRecCount
            // becomes 3) and table 1 (1 < 0 fails). It lands in table 2 at local row 1.
            return ds.GetValue(recNo - accRecCount, accTableColumns[column]);
        }

        /// <summary>
        /// Finds the child that owns the global recNo by subtracting row counts in list order. Past
        /// the total, ds stays null and the column map is empty.
        /// </summary>
        private VirtualDataTableState GetMatch(int recNo, out int accRecCount, out int[] accTableColumns)
        {
            VirtualDataTableState ds = null;
            accRecCount = 0;
            for (int i = 0; i < TableStates.Count; i++)
            {
                int l = TableStates[i].RowCount;
                if (recNo - accRecCount < l)
                {
                    ds = TableStates[i];
                    break;
                }
                accRecCount += l;
            }

            accTableColumns = GetTableColumns(ds);

            return ds;
        }


        public override void MoveFirst()
        {
            CurrentTable = 0;
            // Empty tables at the start are passed over, each reset on the way; CurrentTable
            // restarts at the first table with rows whatever was visited before.
            TableStates[0].TestPercentage();
            // Stops at the last table even if it is empty; checking the bound keeps CurrentTable a
            // valid index.
            while (TableStates[CurrentTable].RowCount == 0 && CurrentTable < TableStates.Count - 1)
            {
                CurrentTable++;
                TableStates[CurrentTable].TestPercentage();
            }
            UpdateCurrentTableColumns();
        }

        /// <summary>
        /// While the current child's Position is before its last row, only that child is told to
        /// move, with Donate. Otherwise the following tables are visited and those with no rows are
        /// skipped. On the last row of the last table the loop does not run and nothing changes.
        /// </summary>
        public override void MoveNext()
        {
            if (TableStates[CurrentTable].Position < TableStates[CurrentTable].RowCount - 1)
            {
                TableStates[CurrentTable].Donate();
                return;
            }

            while (CurrentTable < TableStates.Count - 1)
            {
                CurrentTable++;
                // The column map is refreshed for each table visited, before the row count check.
                UpdateCurrentTableColumns();
                TableStates[CurrentTable].TestPercentage();
                if (TableStates[CurrentTable].RowCount > 0) break;
            }
        }

        private void UpdateCurrentTableColumns()
        {
            CurrentTableColumns = GetTableColumns(TableStates[CurrentTable]);
        }

        /// <summary>
        /// Builds the name-to-index map for one child by asking that child's table for each union
        /// column name. A -1 from GetColumn makes GetValue return null.
        /// </summary>
        private int[] GetTableColumns(VirtualDataTableState dataState)
        {
            if (dataState == null) return new int[0];

            int[] colIndex = new int[Columns.Length];
            for (int i = 0; i < colIndex.Length; i++)
            {
                colIndex[i] = dataState.TableData.GetColumn(Columns[i].SchedSignaler);
            }

            return colIndex;
        }

        /// <summary>
        /// Child row counts can change with the master record, so the cached total is summed again
        /// after forwarding.
        /// </summary>
        public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink masterLinkType)
        {
            for(int i = 0; i < TableStates.Count; i++)
                TableStates[i].MoveMasterRecord(masterDetailLinks, masterLinkType);

            CalcRowCount();
        }


        private void CalcRowCount()
        {
            CurrentCount = 0;
            for (int i = 0; i < TableStates.Count; i++)
            {
                CurrentCount += TableStates[i].RowCount;
            }
        }

        /// <summary>
        /// Total across children, each filtering with the same clauses.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] FilterClauses)
        {
            int c = 0;
            for (int i = 0; i < TableStates.Count; i++)
                c += TableStates[i].FilteredRowCount(FilterClauses);
            return c;
        }


        protected override void Dispose(bool fDisposing)
        {
            base.Dispose(fDisposing);
            if (fDisposing)
            {
                // The child states were created by this object in its constructor and are disposed
                // here; null entries are skipped.
                foreach (VirtualDataTableState ts in TableStates)
                {
                    if (ts != null)
                        ts.Dispose();
                }
            }
        }
    }
    #endregion

}
