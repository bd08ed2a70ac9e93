/*
 * Reads several child states in parallel for the side-by-side table, so row n of the combined
 * table is row n of each child. RowCount is the largest child row count, and a child with fewer
 * rows yields null for its columns past its end. At construction each global column is tied to its
 * child state and to the number of columns in the tables before it, and reads subtract that
 * number. MoveFirst and MoveNext act on all children together, and MoveMasterRecord recomputes the
 * maximum.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TMultiColumnDataTableState: VirtualDataTableState
	{
		private readonly List<VirtualDataTableState> states;
		/// <summary>
		/// One entry per global column, each built from the child state that owns the column and
		/// the count of columns in earlier tables.
		/// </summary>
		private readonly TypePool[] cols;
        private int maxRowCount;
        public TMultiColumnDataTableState(VirtualDataTable Parent, List<VirtualDataTable> states, string Filter, TMasterDetailLink[] Params, TSplitLink MasterFields)
            : base(Parent)
        {
            this.states = new List<VirtualDataTableState>(states.Count);

            // Sized from Parent.ColumnCount, which for TMultiColumnDataTable is the sum of the
            // tables' columns, so t fills the array exactly.
            this.cols = new TypePool[Parent.ColumnCount];
            this.maxRowCount = 0;

            int l = 0;
            int t = 0;
            for (int i = 0; i < states.Count; i++)
            {
                // The sort and link arguments go to every child in the order CreateState takes
                // them.
                this.states.Add(states[i].CreateState(Filter, Params, MasterFields));
                if (this.states[i].RowCount > this.maxRowCount) this.maxRowCount = this.states[i].RowCount;

                int count = states[i].ColumnCount;
                for (int j = 0; j < count; j++)
                {
                    // With tables of 3 and 2 columns, cols 0 to 2 get offset 0 and cols 3 to 4 get
                    // offset 3.
                    cols[t] = new TypePool(this.states[i], l);
                    t++;
                }
                l += count;
            }
        }

        public override int RowCount
        {
            get
            {
                return maxRowCount;
            }
        }

        private VirtualDataTableState GetColumnState(int column, out int columnOffset)
        {
            // Out-of-range columns give offset -1 and a null state, which both GetValue overloads
            // turn into null.
            if (column < 0 || column >= cols.Length) { columnOffset = -1; return null; }
            columnOffset = cols[column].EndOfArray;
            return cols[column].ClusterDnsEnv;
        }

        public override object GetValue(int column)
        {
            int iBase;
            VirtualDataTableState sub = GetColumnState(column, out iBase);
            if (sub == null) return null;
            if (sub.Eof()) return null;
            // For example, global column 4 with offset 3 reads column 1 of the second child.
            return sub.GetValue(column - iBase);
        }

        public override object GetValue(int row, int column)
        {
            int iBase;
            VirtualDataTableState sub = GetColumnState(column, out iBase);
            if (sub == null) return null;
            // A shorter child returns null instead of reading past its last row.
            if (row >= sub.RowCount) return null;

            return sub.GetValue(row, column - iBase);
        }

        public override void MoveFirst()
        {
            for (int i = 0; i < states.Count; i++)
            {
                states[i].LoadPTables();
            }
        }

        public override void MoveNext()
        {
            for (int i = 0; i < states.Count; i++)
            {
                // Children whose Eof is true are not called, while longer children keep going.
                if (!states[i].Eof()) states[i].CreateJson();
            }
        }

        private int GetMaxRowCount()
        {
			int iMax = 0;
            for (int i = 0; i < states.Count; i++)
            {
                int count = states[i].RowCount;
                if (iMax < count) iMax = count;
            }
			return iMax;
        }

        public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            for (int i = 0; i < states.Count; i++)
            {
                states[i].MoveMasterRecord(masterDetailLinks, splitLink);
            }

            //states can have different row counts (unless it is a master detail relationship, and this makes gettin values very hard.
			maxRowCount = GetMaxRowCount();
        }

        /// <summary>
        /// Uses the largest child count, unlike the appended table, which adds the counts, because
        /// here the children share rows.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
        {
            int iMax = 0;
            for (int i = 0; i < states.Count; i++)
            {
                int count = states[i].FilteredRowCount(masterDetailLinks);
                if (iMax < count) iMax = count;
            }

            return iMax;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Child states are created by this state, so they are disposed with it when disposing
            // is true.
            if (disposing)
            {
                foreach (VirtualDataTableState state in states)
                {
                    if (state != null) state.Dispose();
                }
            }
        }

	}
}
