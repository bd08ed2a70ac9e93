using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Alows to concatenate several VirtualDataTables that are master/related to the same table.
	/// </summary>
	internal class ConcatenatedVirtualDataTable: VirtualDataTable
	{
		internal List<VirtualDataTable> Tables;

		/// <summary>
		/// Creates a new ConcatenatedVirtualDataTable.
		/// </summary>
        /// <param name="tableName">The TableName to use for this VirtualDataTable</param>
		/// <param name="errorDataTable">An optional VirtualDataTable to show in the error message when the template does not match the virtual datatable. Can be null.</param>
        /// <param name="vTables">A list of VirtualDataTables to be reflected in this ConcatenatedVirtualDataTable.</param>
        public ConcatenatedVirtualDataTable(string tableName, VirtualDataTable errorDataTable, VirtualDataTable[] vTables)
			:base(tableName, errorDataTable)
		{
            // The tables are joined side by side, so column numbers run through each table in
            // order.
            Tables = new List<VirtualDataTable>(vTables.Length);
            Tables.AddRange(vTables);
		}

		/// <summary>
		/// The locale to be used in validation for this VirtualDataTable.
		/// </summary>
		public override CultureInfo Locale 
		{
			get 
			{
				// Uses the first table's locale, so an empty list throws here.
				return Tables[0].Locale;
			}
		}

		/// <summary>
		/// Creates a copy of the VirtualDataTable in a known state.
		/// </summary>
        /// <param name="onError">The cell where the recordcount formula would be put. This is useful to know in what cell an error is happening.</param>
		/// <param name="filterList">An optional list of filters that the VirtualDataTable uses.</param>
		/// <param name="masterLink">A link to the main table, or null if their is no link.</param>
        public override VirtualDataTableState CreateState(string onError, TMasterDetailLink[] filterList, TSplitLink masterLink)
		{
            return new ConcatenatedVirtualDataTableState(this, Tables, onError, filterList, masterLink);
		}

		public override int ColumnCount 
		{
			get 
			{
				int cols = 0;
				for (int i = 0; i < Tables.Count; i++)
				{
					cols += Tables[i].ColumnCount; 
				}
				return cols;
			}
		}


		/// <summary>
		/// Returns the index of a column, or -1 if it does not exist.
		/// </summary>
		public override int GetColumn(string ColumnName)
		{
			// A prefix like "Table.Column" is matched against a table name ignoring case. The dot
			// must not be the first character.
			int dotIx = ColumnName.IndexOf(".");
			if (dotIx > 0)
			{
				string outerName = ColumnName.Substring(0, dotIx);

				int cols = 0;
				for (int i = 0; i < Tables.Count; i++)
				{
					if (string.Equals(Tables[i].TableName, outerName, StringComparison.OrdinalIgnoreCase)) 
					{
                        int res = Tables[i].GetColumn(ColumnName.Substring(dotIx + 1));
						if (res >= 0) return res + cols;
						// A table with the matching name that lacks the column returns -1 right
						// away, without trying an unqualified lookup.
						return -1;
					}

					cols += Tables[i].ColumnCount;
				}
			}

			{
				// This is also reached when a qualified name matched no table. The whole name is
				// then looked up in each table, and the first table that has it wins.
				int cols = 0;
				for (int i = 0; i < Tables.Count; i++)
				{
                    int res = Tables[i].GetColumn(ColumnName);
					if (res >= 0)  return res + cols;
					cols += Tables[i].ColumnCount;
				}

			}
			return -1;
		}

        /// <summary>
        /// Gets the name of a given column.
        /// </summary>
        public override string GetColumnName(int Column)
        {

            int cols = 0;
            for (int i = 0; i < Tables.Count; i++)
            {
                // Moves the index back to be relative to the table that holds it. For example,
                // with tables of 3 and 4 columns, Column 5 maps to column 2 of the second table.
                if (Column - cols < Tables[i].ColumnCount)
                {
                    return Tables[i].GetColumnName(Column - cols);
                }
                cols += Tables[i].ColumnCount;
            }

            // This is reached when Column is at least the total column count.
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Column);
            return string.Empty;

        }

        /// <summary>
        /// Gets the caption of a given column.
        /// </summary>
        public override string GetColumnCaption(int Column)
        {

            int cols = 0;
            for (int i = 0; i < Tables.Count; i++)
            {
                if (Column - cols < Tables[i].ColumnCount)
                {
                    return Tables[i].GetColumnCaption(Column - cols);
                }
                cols += Tables[i].ColumnCount;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Column);
            return string.Empty;

        }

	}


	/// <summary>
	/// Represents a run time instance of a VirtualDataTable
	/// </summary>
	internal class ConcatenatedVirtualDataTableState: VirtualDataTableState
	{
        private List<VirtualDataTableState> _VT;
        private ProjectionMode[] _columnMap;
        private int _rowCount;

        public ConcatenatedVirtualDataTableState(VirtualDataTable vt, List<VirtualDataTable> tables, string onError, TMasterDetailLink[] filterList, TSplitLink masterLink)
            : base(vt)
		{
			_VT = new List<VirtualDataTableState>(tables.Count);
            // Maps each combined column to its table state and to that table's starting offset.
            // This lets GetValue subtract the offset to get a local column.
            _columnMap = new ProjectionMode[vt.ColumnCount];

			_rowCount = 0;
			int cols = 0;
            int ct = 0;
            for (int i = 0; i < tables.Count; i++)
			{
				_VT.Add(tables[i].CreateState(onError, filterList, masterLink));
				// The row count is the longest table's count, so shorter tables reach Eof early
				// and then return null values.
				if (_VT[i].RowCount > _rowCount) _rowCount = _VT[i].RowCount;
				int colCount = tables[i].ColumnCount;
				for (int j = 0; j < colCount; j++)
				{
                    _columnMap[ct] = new ProjectionMode(_VT[i], cols);
                    ct++;
				}
				cols += colCount;
			}
		}


		public override int RowCount
		{
			get
			{
				return _rowCount;
			}
		}

        private VirtualDataTableState GetTableForColumn(int col, out int firstCol)
		{
            if (col < 0 || col >= _columnMap.Length) { firstCol = -1; return null; }
            firstCol = _columnMap[col].FJobStore;
            return _columnMap[col].MetaRead;
		}

		public override object GetValue(int col)
		{
			int firstCol;
            VirtualDataTableState fe = GetTableForColumn(col, out firstCol);
            if (fe == null) return null;
            // A table shorter than the others yields null for its columns once it is exhausted.
            if (fe.Eof()) return null;
			return fe.GetValue(col - firstCol);
		}

		public override object GetValue(int row, int col)
		{
			int firstCol;
            VirtualDataTableState fe = GetTableForColumn(col, out firstCol);
            if (fe == null) return null;
            if (row >= fe.RowCount) return null;
			return fe.GetValue(row, col - firstCol);
		}

        public override void MoveFirst()
		{
			for (int i = 0; i < _VT.Count; i++)
			{
				_VT[i].AddAsMaster();
			}
		}

		public override void MoveNext()
		{
			for (int i = 0; i < _VT.Count; i++)
			{
				// Tables that are already at the end are skipped so they are not advanced past the
				// end.
				if (!_VT[i].Eof()) _VT[i].OnCommit();
			}
		}

		private int GetMaxRowCount()
		{			
			int maxRowCount = 0;
			for (int i = 0; i < _VT.Count; i++)
			{
				int tableCount = _VT[i].RowCount;
				if (maxRowCount < tableCount) maxRowCount = tableCount;
			}
			return maxRowCount;
		}

        public override void MoveMasterRecord(TMasterDetailLink[] filterList, TSplitLink masterLink)
		{
			for (int i = 0; i < _VT.Count; i++)
			{
				_VT[i].MoveMasterRecord(filterList, masterLink);
			}

            _rowCount = GetMaxRowCount();
		}

		public override int FilteredRowCount(TMasterDetailLink[] FilterList)
		{			
            // The filtered count is the largest count among the tables, which matches the
            // side-by-side joining.
            int maxRowCount = 0;
			for (int i = 0; i < _VT.Count; i++)
			{
				int tableCount = _VT[i].FilteredRowCount(FilterList);
				if (maxRowCount < tableCount) maxRowCount = tableCount;
			}
			return maxRowCount;
		}

        protected override void Dispose(bool IsManaged)
        {
            base.Dispose(IsManaged);
            if (IsManaged)
            {
                // Frees the state objects this class created in its constructor.
                foreach (VirtualDataTableState vt in _VT)
                {
                    if (vt != null) vt.Dispose();
                }
            }
        }
    }
}
