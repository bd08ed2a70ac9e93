/*
 * Presents several tables as one, one after another: rows of the first table come first, then
 * those of the next, and so on. Each table keeps its own state, and the total row count is the sum
 * of their counts. The columns requested are looked up by name in each table through a column map.
 * Missing columns read as null. Sequential reads use CurrentTable with a map rebuilt on each table
 * switch, while random access by row locates the owning table every time.
 */
namespace FlexCel.Report
{
    using System;
    using System.Collections.Generic;

    internal class PlacedSurface : VirtualDataTableState
    {
        /* Fields */
        private List<VirtualDataTableState> TableStates;
        /// <summary>
        /// Requested columns; their NoChange value is the name passed to GetColumn in every table.
        /// </summary>
        private CV_prmode[] Columns;
        private int FRowCount;
        private int CurrentTable;
        /// <summary>
        /// Column indexes in the current table for each requested column; -1 or any negative value
        /// means absent. It is only set once MoveFirst or MoveNext has run.
        /// </summary>
        private int[] ColumnMap;

        /* Constructors */
        public PlacedSurface(VirtualDataTable aTableData, CV_prmode[] aColumns, List<VirtualDataTable> aTables, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        : base(aTableData)
        {
            // The row count is summed after the states are added, and MoveMasterRecord
            // recalculates it.
            this.TableStates = new List<VirtualDataTableState>( aTables.Count );
            this.Columns = aColumns;
            for( int t = 0; t < aTables.Count; t++ )
            {
                this.TableStates.Add(aTables[t].CreateState(sort, masterDetailLinks, splitLink));
            }
            CalcRowCount();
        }

        /* Properties */
        public override int RowCount
        {
            get
            {
                return FRowCount;
            }
        }

        /* Methods */
        public override object GetValue(int column)
        {
            VirtualDataTableState curState = TableStates[CurrentTable];
            if (curState == null) return null;
            if (curState.Eof()) return null;
            if (ColumnMap[column] < 0) return null;
            return curState.GetValue(ColumnMap[column]);
        }

        /// <summary>
        /// The absolute row is turned into a table and a local row before reading.
        /// </summary>
        public override object GetValue(int row, int column)
        {
            int firstRow;
            int[] map;

            VirtualDataTableState nextState = FindState(row, out firstRow, out map);
            if (nextState == null) return null;
            if (nextState.Eof()) return null;
            if (map[column] < 0) return null;
            return nextState.GetValue(row - firstRow, map[column]);
        }

        /// <summary>
        /// Walks the tables and subtracts their counts until the row falls inside one. With counts
        /// 3 and 5, row 4 lands in the second table with firstRow 3, giving local row 1. A row past
        /// the end gives a null state and an empty map.
        /// </summary>
        private VirtualDataTableState FindState(int row, out int firstRow, out int[] stateColumnMap)
        {
            VirtualDataTableState nextState = null;
            firstRow = 0;
            for (int t = 0; t < TableStates.Count; t++)
            {
                int cr = TableStates[t].RowCount;
                if (row - firstRow < cr)
                {
                    nextState = TableStates[t];
                    break;
                }
                firstRow += cr;
            }

            stateColumnMap = GetColumnMap(nextState);
            return nextState;
        }

        /// <summary>
        /// Starts at the first table and skips empty ones, calling LoadMenu on each state reached.
        /// It stops at the last table even if that one is empty too.
        /// </summary>
        public override void MoveFirst()
        {
            CurrentTable = 0;
            TableStates[0].LoadMenu();
            while (TableStates[CurrentTable].RowCount == 0 && CurrentTable < TableStates.Count - 1)
            {
                CurrentTable++;
                TableStates[CurrentTable].LoadMenu();
            }
            UpdateColumnMap();
        }

        /// <summary>
        /// Moves within the current table while it has rows left; otherwise it moves on to the next
        /// non-empty table. On the last row of the last table nothing changes.
        /// </summary>
        public override void MoveNext()
        {
            if (TableStates[CurrentTable].Position < TableStates[CurrentTable].RowCount - 1)
            {
                TableStates[CurrentTable].TestFileDoes();
                return;
            }

            while (CurrentTable < TableStates.Count - 1)
            {
                CurrentTable++;
                UpdateColumnMap();
                TableStates[CurrentTable].LoadMenu();
                if (TableStates[CurrentTable].RowCount > 0) break;
            }
        }

        private void UpdateColumnMap()
        {
            ColumnMap = GetColumnMap(TableStates[CurrentTable]);
        }

        /// <summary>
        /// A null state yields an empty map.
        /// </summary>
        private int[] GetColumnMap(VirtualDataTableState state)
        {
            if (state == null) return new int[0];
            int[] result = new int[Columns.Length];
            for (int t = 0; t < result.Length; t++)
            {
                result[t] = state.TableData.GetColumn(Columns[t].NoChange);
            }

            return result;
        }

        /// <summary>
        /// Every table is re-linked to the new master record, so the cached sum must be recomputed
        /// afterwards.
        /// </summary>
        public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            for (int t = 0; t < TableStates.Count; t++)
            {
                TableStates[t].MoveMasterRecord(masterDetailLinks, splitLink);
            }
            CalcRowCount();
        }

        private void CalcRowCount()
        {
            FRowCount = 0;
            for (int t = 0; t < TableStates.Count; t++)
            {
                FRowCount += (TableStates[t].RowCount);
            }
        }

        public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
        {
            int res = 0;
            for (int t = 0; t < TableStates.Count; t++)
            {
                res += TableStates[t].FilteredRowCount(masterDetailLinks);
            }
            return res;
        }

        /// <summary>
        /// Disposes each non-null per-table state after the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                foreach (VirtualDataTableState oa in TableStates)
                {
                    if (oa != null) oa.Dispose();
                }
            }
        }
    }
}
