/*
 * Joins several tables side by side, so that one row holds the columns of every table in table
 * order. Column positions are global: each table's columns follow those of the tables before it,
 * and lookups by name or by index walk the tables while adding up their column counts. CreateState
 * returns a TMultiColumnDataTableState over the same tables.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TMultiColumnDataTable: VirtualDataTable
    {
		internal List<VirtualDataTable> Tables;

		public TMultiColumnDataTable(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable[] aTables): base(aTableName, aCreatedBy)
		{
			Tables = new List<VirtualDataTable>(aTables.Length);
			Tables.AddRange(aTables);
		}

		public override CultureInfo Locale
		{
			get {return Tables[0].Locale; }
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			return new TMultiColumnDataTableState(this, Tables, sort, masterDetailLinks, splitLink);
		}

		public override int ColumnCount
		{
			get
			{
				// Computed on each call as the sum of all tables' column counts.
				int k = 0;
				for (int i = 0; i < Tables.Count; i++)
				{
					k += Tables[i].ColumnCount;
				}
				return k;
			}
		}

		public override int GetColumn(string columnName)
		{
			// A name such as "Customers.Name" is first looked up only in the table named before
			// the first dot, ignoring case; with Orders (3 columns) ahead of Customers and Name at
			// index 1 in Customers, the result is 1 + 3 = 4.
			int iPos = columnName.IndexOf(".");
			if (iPos > 0)
			{
				string sFirst = columnName.Substring(0, iPos);
				int iPos2 = 0;
				for (int i = 0; i < Tables.Count; i++)
				{
					if (string.Equals(Tables[i].TableName, sFirst, StringComparison.OrdinalIgnoreCase))
					{
						int iSub = Tables[i].GetColumn(columnName.Substring(iPos + 1));
						// A matched table that lacks the column returns -1 without trying the
						// unqualified search below.
						return iSub < 0 ? - 1: iSub + iPos2;
					}
					iPos2 += Tables[i].ColumnCount;
				}
			}

			// Reached when there is no dot, when the dot is the first character, or when the
			// prefix matches no table; the whole name is then tried in each table, and the first
			// match wins.
			int iPos3 = 0;
			for (int i = 0; i < Tables.Count; i++)
			{
				int iSub = Tables[i].GetColumn(columnName);
				if (iSub >= 0) return iSub + iPos3;
				iPos3 += Tables[i].ColumnCount;
			}
			return -1;
		}

		public override string GetColumnName(int columnIndex)
		{

			int k = 0;
			for (int i = 0; i < Tables.Count; i++)
			{
				// columnIndex - k is the index local to table i once the columns of earlier tables
				// are taken off.
				if (columnIndex-k < Tables[i].ColumnCount)
				{
					return Tables[i].GetColumnName(columnIndex-k);
				}
				k += Tables[i].ColumnCount;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}

		public override string GetColumnCaption(int columnIndex)
		{
			int k = 0;
			for (int i = 0; i < Tables.Count; i++)
			{
				if (columnIndex-k < Tables[i].ColumnCount)
				{
					return Tables[i].GetColumnCaption(columnIndex-k);
				}
				k += Tables[i].ColumnCount;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;

		}

    }
}
