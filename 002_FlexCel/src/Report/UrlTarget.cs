using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Holds the name and caption of one column in a merged column list.
	/// </summary>
	internal struct ColumnNameAndCaption
	{
		public string Name;
		public string Caption;
        public ColumnNameAndCaption(string name, string caption)
		{
			Caption = caption;
			Name = name;
		}
	}

	/// <summary>
	/// Alows to concatenate several VirtualDataTables that are master/related to the same table.
	/// </summary>
    internal class MergedColumnsVirtualDataTable : VirtualDataTable
    {
        internal List<VirtualDataTable> Tables;
        private ColumnNameAndCaption[] _columns;
        private Dictionary<string, int> _columnIndex;

        /// <summary>
        /// Creates a new MergedColumnsVirtualDataTable.
        /// </summary>
        /// <param name="tableName">The TableName to use for this VirtualDataTable</param>
        /// <param name="errorDataTable">An optional VirtualDataTable to show in the error message when the template does not match the virtual datatable. Can be null.</param>
        /// <param name="vTables">A list of VirtualDataTables to be reflected in this MergedColumnsVirtualDataTable.</param>
        public MergedColumnsVirtualDataTable(string tableName, VirtualDataTable errorDataTable, VirtualDataTable[] vTables)
            : base(tableName, errorDataTable)
        {
            Tables = new List<VirtualDataTable>(vTables.Length);
            Tables.AddRange(vTables);

            BuildColumns();
        }

        /// <summary>
        /// Merges columns by name, ignoring case. The first table that has a name supplies its
        /// caption and position, and later duplicates are dropped.
        /// </summary>
        private void BuildColumns()
        {
            // Because the comparer ignores case, "Name" and "NAME" count as the same column.
            _columnIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            List<ColumnNameAndCaption> columnList = new List<ColumnNameAndCaption>();
            for (int i = 0; i < Tables.Count; i++)
            {
                int cols = Tables[i].ColumnCount;
                for (int j = 0; j < cols; j++)
                {
                    string colName = Tables[i].GetColumnName(j);
                    if (!_columnIndex.ContainsKey(colName))
                    {
                        // Using the current count as the index gives consecutive numbers in the
                        // order columns are first seen.
                        _columnIndex.Add(colName, _columnIndex.Count);
                        columnList.Add(new ColumnNameAndCaption(colName, Tables[i].GetColumnCaption(j)));
                    }

                }
            }

            _columns = columnList.ToArray();
        }

        /// <summary>
        /// The locale to be used in validation for this VirtualDataTable.
        /// </summary>
        public override CultureInfo Locale
        {
            get
            {
                // Uses the first table's locale, so at least one table is needed.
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
            return new FlexCel.Core.UrlModel(this, _columns, Tables, onError, filterList, masterLink);
        }

        public override int ColumnCount
        {
            get
            {
                return _columns.Length;
            }
        }


        /// <summary>
        /// Returns the index of a column, or -1 if it does not exist.
        /// </summary>
        public override int GetColumn(string ColumnName)
        {
            int column;
            // The lookup ignores case, and names keep the case of the first table that defined
            // them.
            if (_columnIndex.TryGetValue(ColumnName, out column)) return column;
            return -1;
        }

        /// <summary>
        /// Gets the name of a given column.
        /// </summary>
        public override string GetColumnName(int Column)
        {
            if (Column >= 0 && Column < _columns.Length) return _columns[Column].Name;
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Column);
            return string.Empty;
        }

        /// <summary>
        /// Gets the caption of a given column.
        /// </summary>
        public override string GetColumnCaption(int Column)
        {
            if (Column >= 0 && Column < _columns.Length) return _columns[Column].Caption;
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Column);
            return string.Empty;
        }

    }
}
