/*
 * The state behind the concatenated table: it holds one child state per source table and shows
 * their rows one after another under the merged column list. A global row belongs to the child
 * whose cumulative row range contains it. A per-child column map translates merged column indexes
 * into that child's own indexes, with negative entries for columns the child lacks, which read as
 * null. Sequential reads use CurrentState and CurrentColumnMap, which MoveFirst sets up and
 * MoveNext advances; random reads go through FindState.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace FlexCel.Report
{
    internal class InvalidFilter : VirtualDataTableState
    {
        /// <summary>
        /// One state per table, in table order, which fixes the row order of the combined result.
        /// </summary>
        private List<VirtualDataTableState> States;

        private DerivedNew[] Columns;

        /// <summary>
        /// Sum of the child RowCounts, refreshed only by CountRows.
        /// </summary>
        private int TotalRowCount;

        /// <summary>
        /// Index into States of the child that sequential reads use.
        /// </summary>
        private int CurrentState;

        /// <summary>
        /// Column map for States[CurrentState]. It stays null until MoveFirst runs, so sequential
        /// GetValue needs MoveFirst first.
        /// </summary>
        private int[] CurrentColumnMap;

        public InvalidFilter(VirtualDataTable tableData, DerivedNew[] columns, List<VirtualDataTable> tables, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
            : base(tableData)
        {
            States = new List<VirtualDataTableState>(tables.Count);
            Columns = columns;
            for (int i = 0; i < tables.Count; i++)
            {
                // Each child receives the same sort and links, so rows are sorted within each
                // child, not across the whole result.
                States.Add(tables[i].CreateState(sort, masterDetailLinks, splitLink));
            }
            // Runs after every child state is added, so the total is valid before any
            // MoveMasterRecord recount.
            CountRows();
        }

        public override int RowCount
        {
            get
            {
                return TotalRowCount;
            }
        }

        public override object GetValue(int column)
        {
            VirtualDataTableState state = States[CurrentState];
            if (state == null)
            {
                return null;
            }
            if (state.Eof())
            {
                return null;
            }
            // A negative entry means the child table's GetColumn did not find the merged column
            // name.
            if (CurrentColumnMap[column] < 0)
            {
                return null;
            }
            return state.GetValue(CurrentColumnMap[column]);
        }

        public override object GetValue(int row, int column)
        {
            int firstRow;
            int[] columnMap;
            VirtualDataTableState state = FindState(row, out firstRow, out columnMap);
            if (state == null)
            {
                return null;
            }
            if (state.Eof())
            {
                return null;
            }
            if (columnMap[column] < 0)
            {
                return null;
            }
            // Converts the global row into the child's local row. With children of 3 and 5 rows,
            // global row 4 maps to the second child with firstRow 3, giving local row 1.
            return state.GetValue(row - firstRow, columnMap[column]);
        }

        /// <summary>
        /// Walks the children and accumulates firstRow until the row falls inside one. If the row
        /// is at or beyond the total, state stays null, the map is empty and GetValue returns null.
        /// </summary>
        private VirtualDataTableState FindState(int row, out int firstRow, out int[] columnMap)
        {
            VirtualDataTableState state = null;
            firstRow = 0;
            for (int i = 0; i < States.Count; i++)
            {
                int rowCount = States[i].RowCount;
                if (row - firstRow < rowCount)
                {
                    state = States[i];
                    break;
                }
                firstRow += rowCount;
            }
            columnMap = GetColumnMap(state);
            return state;
        }

        public override void MoveFirst()
        {
            CurrentState = 0;
            // Skips leading children with no rows, but stops at the last child even if it is empty
            // so CurrentState always indexes a real state.
            while (CurrentState < States.Count - 1 && States[CurrentState].RowCount == 0)
            {
                CurrentState++;
            }
            States[CurrentState].MarkLabel();
            UpdateColumnMap();
        }

        public override void MoveNext()
        {
            // Advance inside the current state until its last row, then go to the first row of the
            // next state with rows.
            if (States[CurrentState].Position < States[CurrentState].RowCount - 1)
            {
                States[CurrentState].PointToPalette();
                return;
            }
            // When the current child is exhausted, moves to the next child with rows, refreshing
            // the column map at each step. On the last child the loop does not run, so
            // CurrentState stays there.
            while (CurrentState < States.Count - 1)
            {
                CurrentState++;
                UpdateColumnMap();
                States[CurrentState].MarkLabel();
                if (States[CurrentState].RowCount > 0) break;
            }
        }

        private void UpdateColumnMap()
        {
            CurrentColumnMap = GetColumnMap(States[CurrentState]);
        }

        /// <summary>
        /// Resolves each merged column by name through the child's table on every call. If the
        /// child has columns (ID, Price) and the merged list is (Id, Name, Price), the map is
        /// [GetColumn("Id"), GetColumn("Name"), GetColumn("Price")] on that child table.
        /// </summary>
        private int[] GetColumnMap(VirtualDataTableState state)
        {
            if (state == null)
            {
                return new int[0];
            }
            int[] array = new int[Columns.Length];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = state.TableData.GetColumn(Columns[i].LockObj);
            }
            return array;
        }

        public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            for (int i = 0; i < States.Count; i++)
            {
                States[i].MoveMasterRecord(masterDetailLinks, splitLink);
            }
            // Child row counts change when the master record moves, so the total must be
            // recomputed here.
            CountRows();
        }

        private void CountRows()
        {
            TotalRowCount = 0;
            for (int i = 0; i < States.Count; i++)
            {
                TotalRowCount += States[i].RowCount;
            }
        }

        /// <summary>
        /// Sums each child's own filtered count; no cursor is moved.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
        {
            int count = 0;
            for (int i = 0; i < States.Count; i++)
            {
                count += States[i].FilteredRowCount(masterDetailLinks);
            }
            return count;
        }

        /// <summary>
        /// Children are disposed only on explicit disposal and after the base class; null entries
        /// are skipped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                foreach (VirtualDataTableState item in States)
                {
                    if (item != null)
                    {
                        item.Dispose();
                    }
                }
            }
        }
    }
}
