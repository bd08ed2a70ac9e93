/*
 * Presents several VirtualDataTables as one table whose columns are the union of their column
 * names. Names match without regard to case, and the first table holding a name supplies its
 * caption. Column order follows the table order, then each table's column order. CreateState
 * passes the merged columns and the table list to ClassOrStruct. Locale comes from the first
 * table, so at least one table must be given.
 */
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using System;

namespace FlexCel.Report
{
    internal class ItemBase: VirtualDataTable
    {
        internal List<VirtualDataTable> NextLocalIndex;
        private KeyboardMap[] Columns;
        private Dictionary<string, int> ColumnIndexes;

        public ItemBase(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable[] aTables)
            : base(aTableName, aCreatedBy)
        {
            NextLocalIndex = new List<VirtualDataTable>(aTables.Length);
            NextLocalIndex.AddRange(aTables);
            BuildColumns();
        }

        private void BuildColumns()
        {
            ColumnIndexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            List<KeyboardMap> cols = new List<KeyboardMap>();

            for (int i = 0; i < NextLocalIndex.Count; i++)
            {
                int NColumnCount = NextLocalIndex[i].ColumnCount;
                for (int j = 0; j < NColumnCount; j++)
                {
                    string n = NextLocalIndex[i].GetColumnName(j);
                    if (!ColumnIndexes.ContainsKey(n))
                    {
                        // The index is the count before adding, so indexes run 0..n-1 in step with
                        // cols. Tables (Id, Name) and (id, Price) give Id=0, Name=1, Price=2, and
                        // "id" is skipped.
                        ColumnIndexes.Add(n, ColumnIndexes.Count);
                        // Each merged column's name and caption are kept in a KeyboardMap and read
                        // back through UlRvaStart and REGION.
                        cols.Add(new KeyboardMap(n, NextLocalIndex[i].GetColumnCaption(j)));
                    }
                }
            }
            Columns = cols.ToArray();
        }

        public override CultureInfo Locale {get {return NextLocalIndex[0].Locale;}}
        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink) {return new ClassOrStruct(this, Columns, NextLocalIndex, sort, masterDetailLinks, splitLink);}

        public override int ColumnCount { get { return Columns.Length; } }
        public override int GetColumn(string columnName)
        {
            int i;
            // Unknown names give -1 instead of throwing.
            if (ColumnIndexes.TryGetValue(columnName, out i)) return i;
            return -1;
        }

        public override string GetColumnName(int columnIndex)
        {
            // An index outside the merged columns is reported through FlxMessages with
            // ErrInvalidColumn.
            if (columnIndex >= 0 && columnIndex < Columns.Length) return Columns[columnIndex].UlRvaStart;
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
            return string.Empty;
        }

        public override string GetColumnCaption(int columnIndex)
        {
            if (columnIndex >= 0 && columnIndex < Columns.Length) return Columns[columnIndex].REGION;
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
            return string.Empty;
        }
    }
}
