/*
 * Joins several virtual tables side by side. The composite's columns are each source table's
 * columns laid one after another, and row i holds row i of every table. A child state is created
 * per table, and each composite column is bound to the state that owns it and to the index where
 * that table's columns start. The cursor advances all children together, and the row count is the
 * largest child count, so shorter tables give null once they run out.
 */
using System.Collections.Generic;
using FlexCel.Core;
using System.Data;

namespace FlexCel.Report
{
    internal class InputModel2 : VirtualDataTableState
    {
        private readonly List<VirtualDataTableState> states;

        private readonly MetroBinder[] columnMap;
        private int maxRowCount;

        public InputModel2(VirtualDataTable tableData,
            List<VirtualDataTable> tables, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
            : base(tableData)
        {
            states = new List<VirtualDataTableState>(tables.Count);

            // Sized from the table's column count and filled with one entry per column of every
            // source table, so the two totals have to match.
            columnMap = new MetroBinder[tableData.ColumnCount];
            maxRowCount = 0;

            int columnOffset = 0;
            int columnIndex = 0;
            for (int i = 0; i < tables.Count; i++)
            {
                states.Add(tables[i].CreateState(sort, masterDetailLinks, splitLink));
                if (states[i].RowCount > maxRowCount)
                    maxRowCount = states[i].RowCount;

                int ColumnCount = tables[i].ColumnCount;
                for (int j = 0; j < ColumnCount; j++)
                {
                    // Each column of table i stores the same state and start offset. With tables
                    // of 2 and 3 columns, composite column 3 maps to the second state at offset 2,
                    // which is local column 3 - 2 = 1.
                    columnMap[columnIndex] = new MetroBinder(states[i], columnOffset);
                    columnIndex++;
                }
                columnOffset += ColumnCount;
            }
        }

        public override int RowCount
        {
            get { return maxRowCount; }
        }

        private VirtualDataTableState FindColumnState(int column, out int columnOffset)
        {
            if (column < 0 || column >= columnMap.Length)
            {
                columnOffset = -1;
                return null;
            }

            // ViewCode holds the start offset and Rectyp the owning state, as the constructor set
            // them.
            columnOffset = columnMap[column].ViewCode;
            return columnMap[column].Rectyp;
        }

        public override object GetValue(int column)
        {
            int k;
            VirtualDataTableState s = FindColumnState(column, out k);

            if (s == null) return null;
            if (s.Eof()) return null;
            return s.GetValue(column - k);
        }

        public override object GetValue(int row, int column)
        {
            int k;
            VirtualDataTableState s = FindColumnState(column, out k);

            if (s == null) return null;
            // A row past a shorter table's end gives null instead of being passed to that table's
            // state.
            if (row >= s.RowCount) return null;
            return s.GetValue(row, column - k);
        }

        public override void MoveFirst()
        {
            for (int i = 0; i < states.Count; i++)
            {
                states[i].Copy4b();
            }

        }

        /// <summary>
        /// Only states not yet at Eof advance, so a table that has run out stays at its end while
        /// the longer ones go on.
        /// </summary>
        public override void MoveNext()
        {
            for (int i = 0; i < states.Count; i++)
            {
                if (!states[i].Eof())
                    states[i].IsEquals();
            }
        }

        private int CalcRowCount()
        {
            int Code = 0;
            for (int i = 0; i < states.Count; i++)
            {
                int Message = states[i].RowCount;
                if (Code < Message)
                    Code = Message;
            }
            return Code;
        }

        /// <summary>
        /// The maximum is recomputed after the move because each child's row count can change with
        /// the master record.
        /// </summary>
        public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            for (int i = 0; i < states.Count; i++)
            {
                states[i].MoveMasterRecord(masterDetailLinks, splitLink);
            }
            maxRowCount = CalcRowCount();
        }

        /// <summary>
        /// Takes the largest filtered count, in line with RowCount's maximum rather than a sum.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
        {
            int iFilteredRowCount = 0;
            for (int i = 0; i < states.Count; i++)
            {
                int tableRowCount = states[i].FilteredRowCount(masterDetailLinks);
                if (iFilteredRowCount < tableRowCount) iFilteredRowCount = tableRowCount;
            }

            return iFilteredRowCount;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                foreach (VirtualDataTableState tr in states)
                {
                    if (tr != null) tr.Dispose();
                }
            }
        }

    }

}
