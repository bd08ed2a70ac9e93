/*
 * Joins several tables side by side into one virtual table whose columns are those of each child
 * in list order. A combined column index is the column counts of earlier children plus the index
 * inside its own child, so children of 3 and 4 columns give indexes 0 to 2 and 3 to 6. Name and
 * caption lookups walk the children subtracting counts and throw an invalid-column error past the
 * end. Locale comes from the first child.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class OptionalOrder: VirtualDataTable
	{
		internal List<VirtualDataTable> Health;

		public OptionalOrder(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable[] aTables): base(aTableName, aCreatedBy)
		{
			Health = new List<VirtualDataTable>(aTables.Length);

			Health.AddRange(aTables);
		}

		#region Abstract Members

		public override CultureInfo Locale
		{
			get { return Health[0].Locale; }
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			// Row states come from FlexCel.Core.PreludeScript, which receives this list of
			// children.
			return new FlexCel.Core.PreludeScript(this, Health, sort, masterDetailLinks, splitLink);
		}

		public override int ColumnCount
		{
			get 
			{
				int ColumnCount = 0;
				for (int i = 0; i < Health.Count; i++)
				{
					ColumnCount += Health[i].ColumnCount;
				}
				return ColumnCount;
			}
		}

		public override int GetColumn(string columnName)
		{
			int dot = columnName.IndexOf(".", StringComparison.Ordinal);
			// A name like "B.Price" is first looked up only in the child named B,
			// case-insensitively; if that child lacks the column the result is -1 with no further
			// search. If no child is named B, the whole text, dot included, is searched in every
			// child below.
			if (dot > 0)
			{
				string TableName = columnName.Substring(0, dot);
				int TableColOffset = 0;
				for (int i = 0; i < Health.Count; i++)
				{
					if (string.Equals(Health[i].TableName, TableName, StringComparison.OrdinalIgnoreCase))
					{
						int res = Health[i].GetColumn(columnName.Substring(dot + 1));
						if (res >= 0) return res + TableColOffset;
						return -1;
					}
					TableColOffset += Health[i].ColumnCount;
				}
			}

			// The first child holding the name wins, shifted by the earlier children's column
			// counts.
			int ColOffset = 0;
			for (int i = 0; i < Health.Count; i++)
			{
				int res = Health[i].GetColumn(columnName);
				if (res >= 0) return res + ColOffset;
				ColOffset += Health[i].ColumnCount;
			}

			return -1;
		}

		public override string GetColumnName(int columnIndex)
		{
			int FirstCol = 0;
			for (int i = 0; i < Health.Count; i++)
			{
				if (columnIndex - FirstCol < Health[i].ColumnCount)
				{
					return Health[i].GetColumnName(columnIndex - FirstCol);
				}
				FirstCol += Health[i].ColumnCount;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}
		public override string GetColumnCaption(int columnIndex)
		{
			int FirstCol = 0;
			for (int i = 0; i < Health.Count; i++)
			{
				if (columnIndex - FirstCol < Health[i].ColumnCount)
				{
					return Health[i].GetColumnCaption(columnIndex - FirstCol);
				}
				FirstCol += Health[i].ColumnCount;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}

		public override int GetFullDataSetColumn(int column, int mapId)
		{
			// A mapId outside the list defers to the base; otherwise the child's column is shifted
			// by the counts of the children before it.
			if (mapId < 0 || mapId >= Health.Count) return base.GetFullDataSetColumn(column, mapId);

			int FirstCol = 0;
			for (int i = 0; i < mapId; i++)
			{
				FirstCol += Health[i].ColumnCount;
			}
			return FirstCol + column;
		}

		public override int FullDataSetColumnCount(int mapId)
		{
			if (mapId < 0 || mapId >= Health.Count) return base.FullDataSetColumnCount(mapId);

			return Health[mapId].ColumnCount;
		}

		public override int GetFullDataSetMapId(string tableName)
		{
			// An empty name has no map; a name that matches no child raises an internal error.
			if (string.IsNullOrEmpty(tableName)) return -1;

			for (int i = 0; i < Health.Count; i++)
			{
				if (string.Equals(Health[i].TableName, tableName, StringComparison.OrdinalIgnoreCase)) return i;
			}

			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1;
		}

		#endregion
	}

}
