/*
 * Presents several tables side by side as one table whose columns are each table's columns in list
 * order, so column k of table i sits at k plus the column counts of all earlier tables. Column
 * lookup, names, captions and full-dataset mapping all walk the list adding those counts. Row
 * iteration is handed to TJoinedTableState through CreateState, and Locale comes from the first
 * table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TJoinedTable : VirtualDataTable
	{
		/// <summary>
		/// The order of this list fixes each table's column offset, and TJoinedTableState builds
		/// its column map in the same order.
		/// </summary>
		internal List<VirtualDataTable> XamlControl;

		public TJoinedTable(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable[] aTables) :base(aTableName, aCreatedBy)
		{
			XamlControl = new List<VirtualDataTable>(aTables.Length);
			XamlControl.AddRange(aTables);
		}

		public override CultureInfo Locale
		{
			get
			{
				// With an empty list this indexer throws.
				return XamlControl[0].Locale;
			}
		}

		public override VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
		{
			return new TJoinedTableState(this, XamlControl, aSort, aMasterDetailLinks, aSplitLink);
		}

		public override int ColumnCount
		{
			get
			{
				int Result = 0;
				for (int i = 0; i < XamlControl.Count; i++)
				{
					Result += XamlControl[i].ColumnCount;
				}
				return Result;
			}
		}

		public override int GetColumn(string aName)
		{
			// A name such as "Orders.Id" is resolved only inside the table named "Orders"; if that
			// table exists but lacks the column, -1 is returned without searching further.
			int pdot = aName.IndexOf(".", StringComparison.Ordinal);
			if (pdot > 0)
			{
				string Table = aName.Substring(0, pdot);
				int RowCountUntil = 0;
				for (int i = 0; i < XamlControl.Count; i++)
				{
					if (string.Equals(XamlControl[i].TableName, Table, StringComparison.OrdinalIgnoreCase))
					{
						int Tmp = XamlControl[i].GetColumn(aName.Substring(pdot + 1));
						if (Tmp >= 0) 
							return Tmp + RowCountUntil;
						return -1;
					}
					RowCountUntil += XamlControl[i].ColumnCount;
				}
			}

			// With no dot, or a prefix naming no table, the full name is searched in each table in
			// order and the first hit wins; with tables of 3 and 4 columns, column 1 of the second
			// table maps to 4.
			int ColumnCountUntil = 0;
			for (int i = 0; i < XamlControl.Count; i++)
			{
				int Tmp = XamlControl[i].GetColumn(aName);
				if (Tmp >= 0) 
					return Tmp + ColumnCountUntil;
				ColumnCountUntil += XamlControl[i].ColumnCount;
			}
			return -1;
		}

		public override string GetColumnName(int aColumn)
		{
			int ColumnCountSofar = 0;
			for (int i = 0; i < XamlControl.Count; i++)
			{
				// Subtracting the running total maps a joined index back into table i; with counts
				// 3 and 4, column 5 becomes 5-3=2 in the second table. Indexes past the last table
				// reach the exception.
				if (aColumn - ColumnCountSofar < XamlControl[i].ColumnCount)
				{
					return XamlControl[i].GetColumnName(aColumn - ColumnCountSofar);
				}
				ColumnCountSofar += XamlControl[i].ColumnCount;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumn);
			return string.Empty;
		}

		public override string GetColumnCaption(int aColumn)
		{
			int ColumnCountSofar = 0;
			for (int i = 0; i < XamlControl.Count; i++)
			{
				if (aColumn - ColumnCountSofar < XamlControl[i].ColumnCount)
				{
					return XamlControl[i].GetColumnCaption(aColumn - ColumnCountSofar);
				}
				ColumnCountSofar += XamlControl[i].ColumnCount;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumn);
			return string.Empty;
		}

		public override int GetFullDataSetColumn(int aColumn, int aMapId)
		{
			// A map id outside the joined tables falls back to the base implementation; otherwise
			// the result is the offset of table aMapId plus aColumn.
			if (aMapId < 0 || aMapId >= XamlControl.Count)
			{
				return base.GetFullDataSetColumn(aColumn, aMapId);
			}
			int ColCountSoFar = 0;
			for (int i = 0; i < aMapId; i++)
			{
				ColCountSoFar += XamlControl[i].ColumnCount;
			}
			return ColCountSoFar + aColumn;

		}

		public override int FullDataSetColumnCount(int aMapId)
		{
			if (aMapId < 0 || aMapId >= XamlControl.Count)
			{
				return base.FullDataSetColumnCount(aMapId);
			}
			return XamlControl[aMapId].ColumnCount;
		}

		public override int GetFullDataSetMapId(string aTableName)
		{
			// Null or empty names give -1, but a name matching no joined table raises an internal
			// error.
			if (string.IsNullOrEmpty(aTableName)) {return -1;}
			for (int i = 0; i < XamlControl.Count; i++)
			{
				if (string.Equals(XamlControl[i].TableName, aTableName, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1;
		}
	}
}
