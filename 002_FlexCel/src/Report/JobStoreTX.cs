/*
 * Presents several data tables as one table whose columns are the union of theirs. Names are
 * matched case-insensitively, and the first table that has a name sets that column's index and
 * caption. Creating a state hands the column array and the ordered table list to TableStateUnion.
 * That state walks the tables' rows one table after another and maps each union column back to
 * each table by name. The locale is taken from the first table, so at least one table is needed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
    #region JobStoreTX
    internal class JobStoreTX: VirtualDataTable
    {
        /// <summary>
        /// The order of this list sets both the column order built in InitColumns and the row order
        /// in TableStateUnion.
        /// </summary>
        internal List<VirtualDataTable> TableList;
        /// <summary>
        /// One entry per distinct column name; the position of an entry equals its value in
        /// ColumnDic.
        /// </summary>
        private ShellExecutor[] Columns;
        private Dictionary<string, int> ColumnDic;

        public JobStoreTX(string name, VirtualDataTable parentDataTable, VirtualDataTable[] dataTables)
            : base(name, parentDataTable)
        {
            // The references are copied into a new list, so the caller's array is not kept.
            TableList = new List<VirtualDataTable>(dataTables.Length);
            TableList.AddRange(dataTables);

            InitColumns();
        }

        private void InitColumns()
        {
            // Case-insensitive, so "Name" in one table and "NAME" in another become a single
            // column.
            ColumnDic = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            List<ShellExecutor> columns = new List<ShellExecutor>();
            for (int t = 0; t < TableList.Count; t++)
            {
                int cc = TableList[t].ColumnCount;
                for (int c = 0; c < cc; c++)
                {
                    string colName = TableList[t].GetColumnName(c);
                    if (!ColumnDic.ContainsKey(colName))
                    {
                        // ColumnDic.Count before the add is the next free index. With tables A(Id,
                        // Name) and B(name, Date), Id gets 0, Name gets 1 and Date gets 2. B's
                        // "name" is skipped, so column 1 keeps A's caption.
                        ColumnDic.Add(colName, ColumnDic.Count);
                        columns.Add(new ShellExecutor(colName, TableList[t].GetColumnCaption(c)));
                    }
                }
            }
            Columns = columns.ToArray();
        }

        public override CultureInfo Locale
        {
            get
            {
                // Indexing position 0 means the table list must not be empty.
                return TableList[0].Locale;
            }
        }


        public override VirtualDataTableState CreateState(string recordNameSpace, TMasterDetailLink[] masterDetailLinks, TSplitLink masterLinkType)
        {
            return new TableStateUnion(this, Columns, TableList, recordNameSpace, masterDetailLinks, masterLinkType);
        }

        #region Columns
        public override int ColumnCount
        {
            get
            {
                return Columns.Length;
            }
        }

        public override int GetColumn(string columnName)
        {
            int colIndex;
            // Lookup is case-insensitive; a name found in none of the tables gives -1.
            if (ColumnDic.TryGetValue(columnName, out colIndex))
                return colIndex;

            return -1;
        }

        public override string GetColumnName(int column)
        {
            if (column >= 0 && column < Columns.Length)
                return Columns[column].SchedSignaler;

            // Indices outside 0..ColumnCount-1 are reported as ErrInvalidColumn.
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
            return string.Empty;
        }

        public override string GetColumnCaption(int column)
        {
            if (column >= 0 && column < Columns.Length)
                return Columns[column].StreamName;

            // Same range rule as GetColumnName.
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
            return string.Empty;
        }
        #endregion

    }
    #endregion
}
