/*
 * A test table whose columns appear on demand: asking for any column name registers it, and the
 * state it creates reports a fixed row count and builds text values from the row or position and
 * the column index. BsonBinaryData keeps the column list and the row count in TypeIdentity, and
 * CreateState passes that count to FubuOwinHost, which serves the values.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// A test <see cref="VirtualDataTable"/> that adds every column it is asked for, and returns text describing the row and column as values.
	/// </summary>
	internal class BsonBinaryData: VirtualDataTable
	{
		private readonly List<string> ColumnNames = new List<string>();	
		public BsonBinaryData(string Name, VirtualDataTable CreatedBy, int Rows)
			: base(Name, CreatedBy)
		{
			TypeIdentity = Rows;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get
			{
				return System.Globalization.CultureInfo.CurrentCulture;
			}
		}

		public override VirtualDataTableState CreateState(string Sort, TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
		{
			return new FubuOwinHost(this, this.TypeIdentity);
		}

	    internal readonly int TypeIdentity;

		public override int ColumnCount
		{
			get
			{
				return ColumnNames.Count;
			}
		}

		/// <summary>
		/// Case-insensitive linear search in which an unknown name is appended, so this never
		/// returns -1. On an empty table, asking for "Total" and then "TOTAL" gives 0 both times.
		/// </summary>
		public override int GetColumn(string Name)
		{
			for (int i = 0; i < ColumnNames.Count; i++)
			{
				if (string.Equals(Name, ColumnNames[i], StringComparison.InvariantCultureIgnoreCase))
					return i;
			}
			ColumnNames.Add(Name);
			return ColumnNames.Count - 1;
		}

		public override string GetColumnName(int ColumnIndex)
		{
			if (ColumnIndex >= 0 && ColumnIndex < ColumnNames.Count)
				return ColumnNames[ColumnIndex];
			// Indexes outside the registered columns still get a name, e.g. 5 gives "Test Column
			// 5".
			return "Test Column " + ColumnIndex.ToString();
		}

		public override string GetColumnCaption(int ColumnIndex)
		{
			return "Test Column caption" + ColumnIndex.ToString();
		}
	}

	internal class FubuOwinHost : VirtualDataTableState
	{
	    private readonly int FRowCount;

		public FubuOwinHost(VirtualDataTable Table, int Rows)
			: base(Table)
		{
			FRowCount = Rows;
		}

		public override int RowCount
		{
			get
			{
				return FRowCount;
			}
		}

		public override object GetValue(int Column)
		{
			// Uses the current Position, e.g. Position 2 and column 1 give "Position: 2, Column
			// 1".
			return "Position: " + Position.ToString() + ", Column " + Column.ToString();
		}

		public override object GetValue(int Row, int Column)
		{
			return "Row: " + Row.ToString() +  ", Column " + Column.ToString();
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}
}
