/*
 * Presents several data tables as one table whose rows are the rows of each table in turn.
 * TAppendedRowsDataTable builds a merged column list once from all tables, matching names without
 * regard to case, and creates a TAppendedRowsDataTableState that holds one child state per table.
 * The state's row count is the sum of the children's row counts. It walks the children in order
 * through MoveFirst and MoveNext, keeping a map from merged column positions to the current
 * child's columns. Random access by row finds the child and its row offset on each call, and
 * moving the master record recomputes the total.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Pairs a column name with its caption, one entry per merged column.
    /// </summary>
    internal struct TColumnNameCaption
    {
        public string Name;
        public string Caption;

        public TColumnNameCaption(string aName, string aCaption)
        {
            Caption = aCaption;
            Name = aName;
        }
    }

	internal class TAppendedRowsDataTable: VirtualDataTable
	{
		/// <summary>
		/// Source tables in the order their rows appear; the constructor copies the given array
		/// into this list.
		/// </summary>
		internal List<VirtualDataTable> Tables;
	    /// <summary>
	    /// Merged columns, one per distinct name, in order of first appearance; every state created
	    /// from this table gets this array.
	    /// </summary>
	    private TColumnNameCaption[] Columns;
		/// <summary>
		/// Maps each merged column name to its position in Columns, ignoring case.
		/// </summary>
		private Dictionary<string, int> ColumnIndex;

		public TAppendedRowsDataTable(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable[] aTables): base(aTableName, aCreatedBy)
		{
			Tables = new List<VirtualDataTable>(aTables.Length);
			Tables.AddRange(aTables);

			// Must run after Tables is filled, since BuildColumns reads every table.
			BuildColumns();
		}
	
	    /// <summary>
	    /// A name already seen in an earlier table, in any case, is skipped, so the first table
	    /// that has it sets its position and caption. For example, tables A (Id, Name) and B (NAME,
	    /// Price) give Id=0, Name=1 and Price=2, with Name's caption taken from A.
	    /// </summary>
	    private void BuildColumns()
        {
		    ColumnIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		    List<TColumnNameCaption> df = new List<TColumnNameCaption>();

		    for (int j = 0; j < Tables.Count; j++)
            {
			    int n = Tables[j].ColumnCount;
			    for (int i = 0; i < n; i++)
			    {
				    string sColumName = Tables[j].GetColumnName(i);
				    if (!ColumnIndex.ContainsKey(sColumName))
				    {
					    ColumnIndex.Add(sColumName, ColumnIndex.Count);
					    df.Add(new TColumnNameCaption(sColumName, Tables[j].GetColumnCaption(i)));
				    }
			    }
		    }
		    Columns = df.ToArray();
	    }
	
		public override CultureInfo Locale
		{
			// Locale comes from the first table, so at least one table must be given.
			get {return Tables[0].Locale; }
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
            // Each call builds a new state with its own child states; Columns is passed so the
            // state can map merged names onto each child.
            return new TAppendedRowsDataTableState(this, Columns, Tables, sort, masterDetailLinks, splitLink);
		}

		public override int ColumnCount
		{
			get {return Columns.Length; }
		}

		public override int GetColumn(string columnName)
		{
			int i;
            // Unknown names give -1 rather than an error.
            return ColumnIndex.TryGetValue(columnName, out i) ? i : -1;
		}

		public override string GetColumnName(int columnIndex)
		{
			// Indexes outside 0 to ColumnCount-1 go to FlxMessages.ThrowException with
			// ErrInvalidColumn.
			if (columnIndex >= 0 && columnIndex < Columns.Length) return Columns[columnIndex].Name;

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}

		public override string GetColumnCaption(int columnIndex)
		{
			if (columnIndex >= 0 && columnIndex < Columns.Length) return Columns[columnIndex].Caption;
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}
    }

    /// <summary>
    /// Cursor over the appended rows: currentState is the index of the child being read, and
    /// currentColumnMap maps merged columns to that child's columns.
    /// </summary>
    internal class TAppendedRowsDataTableState: VirtualDataTableState
    {
        private readonly List<VirtualDataTableState> states;
        private readonly TColumnNameCaption[] columns;
        /// <summary>
        /// Sum of the children's RowCount, computed in the constructor and again after
        /// MoveMasterRecord.
        /// </summary>
        private int rowCount;
		private int currentState;
		private int[] currentColumnMap;

        public TAppendedRowsDataTableState(VirtualDataTable aTableData, TColumnNameCaption[] aColumns, List<VirtualDataTable> aTables, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
            : base(aTableData)
        {
            this.states = new List<VirtualDataTableState>(aTables.Count);
            this.columns = aColumns;
            // Each table creates its own state with the same sort and links, so every child is
            // sorted and filtered on its own, and rows are not sorted across tables.
            for (int i = 0; i < aTables.Count; i++)
            {
                this.states.Add(aTables[i].CreateState(sort, masterDetailLinks, splitLink));
            }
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
        /// Reads the current child at its own position; it returns null when that child is at Eof
        /// or when the map entry is negative because the child's table has no column of that name.
        /// </summary>
        public override object GetValue(int column)
        {
            VirtualDataTableState sub = this.states[currentState];
            if (sub == null) return null;
            if (sub.Eof()) return null;
            if (currentColumnMap[column] < 0) return null;

            return sub.GetValue(currentColumnMap[column]);
        }

        public override object GetValue(int row, int column)
        {
            int l;
            int[] j;
            // The row is counted across all children; FindStateForRow returns the child, the
            // number of rows before it, and that child's column map.
            VirtualDataTableState o = FindStateForRow(row, out l, out j);
            if (o == null) return null;
            if (o.Eof()) return null;
            if (j[column] < 0) return null;

            return o.GetValue(row - l, j[column]);
        }

        /// <summary>
        /// With children of 3 and 5 rows, row 4 skips the first child (the offset becomes 3) and
        /// lands in the second at local row 1. A row at or past the total leaves sub null, which
        /// gives an empty map and a null result.
        /// </summary>
        private VirtualDataTableState FindStateForRow(int row, out int rowOffset, out int[] columnMap)
        {
            VirtualDataTableState sub = null;
            rowOffset = 0;
            for (int i = 0; i < states.Count; i++)
            {
                int count = states[i].RowCount;
                if (row - rowOffset < count)
                {
                    sub = states[i];
                    break;
                }
                rowOffset += count;
            }

            columnMap = GetColumnMap(sub);

            return sub;
        }


        public override void MoveFirst()
        {
            // Only the first child with rows (and any empty children before it) is reset here; the
            // others are reset when MoveNext reaches them.
            currentState = 0;
            (this.states[0]).LoadPTables();
            // RowCount is tested before the bound, and the loop stops at the last child even if
            // that child is empty, so currentState stays a valid index.
            while ((this.states[currentState]).RowCount == 0 && currentState < states.Count - 1)
            {
                currentState++;
                (this.states[currentState]).LoadPTables();
            }
            // The map must follow the child chosen by the loop, not child 0.
            UpdateColumnMap();
        }

        public override void MoveNext()
        {
            // Moves inside the current child until its last row, then goes to the next child with
            // rows; on the last row of the last child nothing changes.
            if ((this.states[currentState]).Position < (this.states[currentState]).RowCount - 1)
            {
                (this.states[currentState]).CreateJson();
            }
            else
            {
                // Empty children are passed over, and UpdateColumnMap runs for each child visited
                // so the map follows currentState.
                while (currentState < states.Count - 1)
                {
                    currentState++;
                    UpdateColumnMap();
                    (this.states[currentState]).LoadPTables();
                    if ((this.states[currentState]).RowCount > 0) break;
                }
            }

        }

		private void UpdateColumnMap()
		{
            currentColumnMap = this.GetColumnMap(this.states[currentState]);
		}

        /// <summary>
        /// Looks each merged name up in the child's own table; a negative result makes the GetValue
        /// overloads return null for that column.
        /// </summary>
        private int[] GetColumnMap(VirtualDataTableState state)
        {
            if (state == null) return new int[0];

            int[] iCol = new int[columns.Length];
            for (int i = 0; i < iCol.Length; i++)
            {
                iCol[i] = state.TableData.GetColumn(columns[i].Name);
            }

            return iCol;
        }

        public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            for (int i = 0; i < states.Count; i++)
            {
                this.states[i].MoveMasterRecord(masterDetailLinks, splitLink);
            }
			// Child row counts can change with the new master record, so the cached total is
			// recomputed.
			CalcRowCount();
        }

        private void CalcRowCount()
        {
            rowCount = 0;
            for (int i = 0; i < states.Count; i++)
            {
                rowCount += this.states[i].RowCount;
            }
        }

        /// <summary>
        /// Adds up the children's filtered counts, just as RowCount adds up their rows.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
        {
            int total = 0;
            for (int i = 0; i < states.Count; i++)
            {
                total += states[i].FilteredRowCount(masterDetailLinks);
            }

            return total;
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
                    if (state != null)
                    {
                        state.Dispose();
                    }
                }
            }
        }
    }
}
