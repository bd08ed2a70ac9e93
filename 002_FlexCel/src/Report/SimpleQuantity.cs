/*
 * Joins several child tables side by side: its columns are the children's columns laid end to end.
 * Child i's column c therefore sits at c plus the column counts of all earlier children. States
 * come from MergeEntity over the same list, and the locale is taken from the first child, so at
 * least one child is needed. A name lookup accepts a "table.column" prefix to target one child;
 * otherwise it returns the first child that knows the name. The full-dataset methods map a child
 * index to its offset in this combined layout.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class SimpleQuantity: VirtualDataTable
	{
		internal List<VirtualDataTable> items;
        
		public SimpleQuantity(string tableName, VirtualDataTable parentTable, VirtualDataTable[] childTables): base(tableName, parentTable)
		{
			items = new List< VirtualDataTable>(childTables.Length);
			items.AddRange(childTables);
        }

		#region Abstract methods
		public override System.Globalization.CultureInfo Locale
		{
            get { return items[0].Locale; }
        }

		public override VirtualDataTableState  CreateState(string controlName, TMasterDetailLink[] masterDetailProperties, TSplitLink joinedTableName)
		{
			return new MergeEntity(this, items, controlName, masterDetailProperties, joinedTableName);
		}

		public override int ColumnCount 
		{
			get
			{
				int res = 0;
				for (int i = 0; i < items.Count; i++)
				{
					res += items[i].ColumnCount;
				}
				return res;
			}
		}

		public override int GetColumn(string columnName)
		{
			// Only a dot after the first character counts as a prefix, and the first dot splits
			// the name, so "a.b.c" looks up "b.c" in table "a".
			int index = columnName.IndexOf(".", StringComparison.Ordinal);
			if (index > 0)
			{
				string tab = columnName.Substring(0, index);
				int childInc = 0;
				for (int i = 0; i < items.Count; i++)
				{
					if (string.Equals(items[i].TableName, tab, StringComparison.OrdinalIgnoreCase))
					{
						int res = items[i].GetColumn(columnName.Substring(index + 1));
						if (res >= 0) return res + childInc;
						// When the prefix names a child that lacks the field, the lookup stops
						// with -1 and does not search other children. A prefix that matches no
						// table falls through to the plain search using the full name, dot
						// included.
						return -1;
					}
					childInc += items[i].ColumnCount;
				}
			}

			int inc = 0;
			for (int i = 0; i < items.Count; i++)
			{
				int res = items[i].GetColumn(columnName);
				if (res >= 0) return res + inc;
				inc += items[i].ColumnCount;
			}
			return -1;
		}

		public override string GetColumnName(int columnIndex)
		{
			int inc = 0;
			for (int i = 0; i < items.Count; i++)
			{
				// Example: with children of 3 and 2 columns, index 4 skips the first 3 and asks
				// the second child for its column 1. Index 5 matches neither child and raises
				// ErrInvalidColumn.
				if (columnIndex - inc < items[i].ColumnCount) return items[i].GetColumnName(columnIndex - inc);
				inc += items[i].ColumnCount;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}

		public override string GetColumnCaption(int columnIndex)
		{
			int inc = 0;
			for (int i = 0; i < items.Count; i++)
			{
				if (columnIndex - inc < items[i].ColumnCount) return items[i].GetColumnCaption(columnIndex - inc);
				inc += items[i].ColumnCount;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}

		public override int GetFullDataSetColumn(int colIndex, int tableIndex)
		{
			//The -1 is when there is not a mapping.
			if (tableIndex < 0 || tableIndex >= items.Count) return base.GetFullDataSetColumn(colIndex, tableIndex);
            
			// Sums the columns of the children before tableIndex. For example, counts 3 and 2 with
			// tableIndex 1 and colIndex 0 give 3.
			int inc = 0;
			for (int i = 0; i < tableIndex; i++)
			{
				inc += items[i].ColumnCount;
			}
			return inc + colIndex;
		}

		public override int FullDataSetColumnCount(int tableIndex)
		{
			if (tableIndex < 0 || tableIndex >= items.Count) return base.FullDataSetColumnCount(tableIndex);			
			return items[tableIndex].ColumnCount;
		}
		
		public override int GetFullDataSetMapId(string tableName)
		{
			// A null or empty name means no mapping and returns -1; a non-empty name that matches
			// no child raises ErrInternal.
			if (string.IsNullOrEmpty(tableName)) return -1;
			for (int i = 0; i < items.Count; i++)
			{
				if (string.Equals(items[i].TableName, tableName, StringComparison.OrdinalIgnoreCase)) return i;
			}
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1; 
		}
		#endregion
	}
}
