/*
 * Presents several tables as one table with a merged column list. The constructor runs
 * BuildColumns, which walks the tables in order and keeps each column name the first time it
 * appears. CreateState passes the merged columns and the table list to an InvalidFilter state,
 * which concatenates the rows of each table's own state. Locale comes from the first table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
namespace FlexCel.Report
{
    internal class FadeFunction : VirtualDataTable
    {
        internal List<VirtualDataTable> NonDBFile;

        private DerivedNew[] Columns;

        private Dictionary<string, int> ColumnIndexes;

        public FadeFunction(string name, VirtualDataTable parent, VirtualDataTable[] tables) :
            base(name, parent)
        {
            // AddRange copies the array's elements into a new list, so later changes to the
            // caller's array do not affect the table order.
            NonDBFile = new List<VirtualDataTable>(tables.Length);
            NonDBFile.AddRange(tables);
            BuildColumns();
        }

        private void BuildColumns()
        {
            // Names are compared case-insensitively. For tables with columns (Id, Name) and (ID,
            // Price), the result is Id=0, Name=1, Price=2, and the Id caption comes from the first
            // table.
            ColumnIndexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            List<DerivedNew> list = new List<DerivedNew>();
            for (int i = 0; i < NonDBFile.Count; i++)
            {
                int columnCount = NonDBFile[i].ColumnCount;
                for (int j = 0; j < columnCount; j++)
                {
                    string columnName = NonDBFile[i].GetColumnName(j);
                    // A duplicate name in a later table adds nothing, so that table's value for it
                    // is later read through its own column found by name.
                    if (!ColumnIndexes.ContainsKey(columnName))
                    {
                        ColumnIndexes.Add(columnName, ColumnIndexes.Count);
                        list.Add(new DerivedNew(columnName, NonDBFile[i].GetColumnCaption(j)));
                    }
                }
            }
            Columns = list.ToArray();
        }

        public override CultureInfo Locale
        {
            get
            {
                // With an empty table list, NonDBFile[0] throws ArgumentOutOfRangeException.
                return NonDBFile[0].Locale;
            }
        }

        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            // The state is built from the current Columns array and the shared table list, so it
            // sees the column order fixed in BuildColumns.
            return new InvalidFilter(this, Columns, NonDBFile, sort, masterDetailLinks, splitLink);
        }

        public override int ColumnCount
        {
            get
            {
                return Columns.Length;
            }
        }

        /// <summary>
        /// An unknown name returns -1 instead of going through the error path. InvalidFilter relies
        /// on -1 to mark missing columns.
        /// </summary>
        public override int GetColumn(string columnName)
        {
            int value;
            if (ColumnIndexes.TryGetValue(columnName, out value))
            {
                return value;
            }
            return -1;
        }

        public override string GetColumnName(int column)
        {
            // The index is range-checked against the merged list; out-of-range values, including
            // negatives, go to the error path.
            if (column >= 0 && column < Columns.Length)
            {
                return Columns[column].LockObj;
            }
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
            return string.Empty;
        }

        public override string GetColumnCaption(int column)
        {
            if (column >= 0 && column < Columns.Length)
            {
                return Columns[column].Session;
            }
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
            return string.Empty;
        }
    }
}
