/*
 * Combines several virtual tables into one that lists their rows one after another. GsaslException
 * merges the column lists by name and gives each new state those merged columns and the source
 * tables. ThrowExpr creates one child state per source table and walks the children in order. For
 * the table it is on, it turns each merged column index into that table's own index for the same
 * name. Row counts and filtered counts are summed over the children, master moves go to every
 * child, and disposing the composite state disposes each child.
 */
using System;
using System.Data;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    /// <summary>
    /// Holds a merged column's name and the caption taken from the first source table that has that
    /// name.
    /// </summary>
    internal struct BazViewModel
    {
        public string FixedVariable;
        public string Escape;

        public BazViewModel(string name, string caption )
        {
            this.Escape = caption;
            this.FixedVariable = name;
        }
    }

    internal class GsaslException : VirtualDataTable
    {
        /// <summary>
        /// The order of the source tables sets the order their rows are listed in, the order of the
        /// merged columns, and which table supplies Locale.
        /// </summary>
        internal List<VirtualDataTable> Figures;
        private BazViewModel[] columns;
        /// <summary>
        /// Maps a column name to its position in columns, ignoring case, so "Name" and "name" count
        /// as one column.
        /// </summary>
        private Dictionary<string, int> columnIndexes;


        #region Constructors
        public GsaslException(string tableName, VirtualDataTable createdBy, VirtualDataTable[] tables)
            : base(tableName, createdBy)
        {
            Figures = new List<VirtualDataTable>(tables.Length);
            Figures.AddRange(tables);
            BuildColumns();
        }

        #endregion

        /// <summary>
        /// Walks the tables in order and keeps a name only the first time it appears, so positions
        /// follow first appearance and the caption comes from that first table. For tables A(Id,
        /// Name) and B(name, Price) the result is Id=0, Name=1, Price=2, and B's name is folded
        /// into Name with A's caption.
        /// </summary>
        private void BuildColumns()
        {
            columnIndexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            List<BazViewModel> columnList = new List<BazViewModel>();
            for (int i = 0; i < Figures.Count; i++)
            {
                int tableColumnCount = Figures[i].ColumnCount;
                for (int j = 0; j < tableColumnCount; j++)
                {
                    string columnName = Figures[i].GetColumnName(j);
                    if (!columnIndexes.ContainsKey(columnName))
                    {
                        columnIndexes.Add(columnName, columnIndexes.Count);
                        columnList.Add(new BazViewModel(columnName, Figures[i].GetColumnCaption(j)));
                    }
                }
            }

            columns = columnList.ToArray();
        }

        public override System.Globalization.CultureInfo Locale
        {
            get
            {
                // Taken from the first table only, so Figures needs at least one table here.
                return Figures[0].Locale;
            }
        }

        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            return new ThrowExpr(this, columns, this.Figures, sort, masterDetailLinks, splitLink);
        }

        public override int ColumnCount
        {
            get
            {
                return columns.Length;
            }
        }

        public override int GetColumn(string columnName)
        {
            Int32 iColumn;
            if (columnIndexes.TryGetValue(columnName, out iColumn))
                return iColumn;
            else
                return -1;
        }

        public override string GetColumnName(int columnIndex)
        {
            if (columnIndex >= 0 && columnIndex < columns.Length)
                return columns[columnIndex].FixedVariable;

            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
            return string.Empty;
        }

        public override string GetColumnCaption(int columnIndex)
        {
            if (columnIndex >= 0 && columnIndex < columns.Length)
                return columns[columnIndex].Escape;

            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
            return string.Empty;
        }
    }


    internal class ThrowExpr : VirtualDataTableState
    {
        private readonly List<VirtualDataTableState> states;

        /// <summary>
        /// The merged columns shared with the table; an index into this array is the composite
        /// column index that GetValue receives.
        /// </summary>
        private readonly BazViewModel[] columns;
        private int rowCount;
        /// <summary>
        /// Index into states of the table the cursor is on; currentColumnMap has to be rebuilt
        /// whenever this changes.
        /// </summary>
        private int currentTable;

        /// <summary>
        /// For each merged column, that name's index in the current table, or a negative value when
        /// the current table lacks the column.
        /// </summary>
        private int[] currentColumnMap;


        public ThrowExpr(VirtualDataTable tableData, BazViewModel[] columnList, 
            List<VirtualDataTable> tables, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
            : base(tableData)
        {
            states = new List<VirtualDataTableState>(tables.Count);
            columns = columnList;

            for (int i = 0; i < tables.Count; i++)
            {
                // Each source table gets its own state built with the same sort, master-detail
                // links and split link.
                states.Add(tables[i].CreateState(sort, masterDetailLinks, splitLink));
            }
            // Called after states is filled, and set to a sum again after MoveMasterRecord.
            CalcRowCount();
        }

        public override int RowCount
        {
            get
            {
                return rowCount;
            }
        }

        /// <summary>
        /// Reads from the current table's cursor, so a column that this table lacks gives null and
        /// never a value from another table.
        /// </summary>
        public override object GetValue(int column)
        {
            VirtualDataTableState s = states[currentTable];
            if (s == null) return null;
            if (s.Eof()) return null;
            if (currentColumnMap[column] < 0) return null;
            return s.GetValue(currentColumnMap[column]);
        }

        public override object GetValue(int row, int column)
        {
            int rowOffset;
            int[] columnMap;
            VirtualDataTableState s = FindRowState(row, out rowOffset, out columnMap);

            if (s == null) return null;
            if (s.Eof()) return null;
            if (columnMap[column] < 0) return null;
            return s.GetValue(row - rowOffset, columnMap[column]);
        }

        /// <summary>
        /// Subtracts each table's row count until the row falls inside one. With counts 3, 0 and 5,
        /// row 4 skips the first (offset 3) and the empty second (still 3), then lands in the third
        /// at local row 4 - 3 = 1. A row at or past the total leaves s null.
        /// </summary>
        private VirtualDataTableState FindRowState(int row, out int rowOffset, out int[] columnMap)
        {
            VirtualDataTableState s = null;
            rowOffset = 0;
            for (int i = 0; i < states.Count; i++)
            {
                int iRowCount = states[i].RowCount;
                if (row - rowOffset < iRowCount)
                {
                    s = states[i];
                    break;
                }
                else
                {
                    rowOffset += iRowCount;
                }
            }

            columnMap = GetColumnMap(s);
            return s;
        }

        /// <summary>
        /// Skips leading empty tables but stops at the last one even when it is empty, so
        /// currentTable always names an existing state and the map is built for it.
        /// </summary>
        public override void MoveFirst()
        {
            currentTable = 0;
            while (currentTable < states.Count - 1 && states[currentTable].RowCount == 0) currentTable++;
            states[currentTable].Copy4b();
            UpdateColumnMap();
        }

        public override void MoveNext()
        {
            // Advance within the current table until its last row, then go to the first row of the
            // next table that has rows. At the last row of the last table the call does nothing.
            if (states[currentTable].Position < states[currentTable].RowCount - 1)
            {
                states[currentTable].IsEquals();
            }
            else
            {
                // Steps past empty tables; if every later table is empty, the loop ends on the
                // last table. The map is rebuilt at each step so it always matches currentTable.
                while (currentTable < states.Count - 1)
                {
                    currentTable++;
                    UpdateColumnMap();
                    states[currentTable].Copy4b();
                    if (states[currentTable].RowCount > 0) break;
                }
            }
        }
        private void UpdateColumnMap()
        {
            currentColumnMap = GetColumnMap(states[currentTable]);
        }

        private int[] GetColumnMap(VirtualDataTableState state)
        {
            if (state == null)
            {
                // Reached when FindRowState found no table for the row; both GetValue overloads
                // return null on a null state before they index this map.
                return CustomLanguage.AppendLabel<int>();
            }

            int[] result = new int[columns.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = state.TableData.GetColumn(columns[i].FixedVariable);
            }

            return result;
        }

        /// <summary>
        /// Every child moves to the new master record, and the total is then recomputed because
        /// each child's row count can change.
        /// </summary>
        public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            for (int i = 0; i < states.Count; i++)
            {
                states[i].MoveMasterRecord(masterDetailLinks, splitLink);
            }
            CalcRowCount();

        }

        private void CalcRowCount()
        {
            rowCount = 0;
            for (int i = 0; i < states.Count; i++)
            {
                rowCount += states[i].RowCount;
            }

        }

        /// <summary>
        /// Sums the children's filtered counts, matching how their rows are concatenated.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
        {
            int iFilteredRowCount = 0;
            for (int i = 0; i < states.Count; i++)
            {
                iFilteredRowCount += states[i].FilteredRowCount(masterDetailLinks);
            }

            return iFilteredRowCount;
        }

        /// <summary>
        /// Disposes the child states the constructor created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                foreach (VirtualDataTableState ts in states)
                {
                    if (ts != null) ts.Dispose();
                }
            }
        }

    }

}
