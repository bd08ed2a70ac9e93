/*
 * Exposes the columns of another virtual table as a two-column table (Position, Name) with one row
 * per source column. Index and name are copied from the source table into a TPositionAndName array
 * when the table is built. CreateState hands that array to a state object that reads values by row
 * index. FilterData builds a query from a row filter string and wraps the matching entries in a
 * new table, or wraps the same array when the filter is null.
 */
using System;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

using FlexCel.Core;


namespace FlexCel.Report
{
	#region Sample
	/// <summary>
	/// Virtual table listing the columns of another table.
	/// </summary>
	/// <remarks>Every row holds the position and the name of one column of the source table.</remarks>
	[RequiresUnreferencedCode("Part of FlexCelReport")]
    [RequiresDynamicCode("Part of FlexCelReport")]
    internal class TColumnListDataTable: VirtualDataTable
	{
		internal TPositionAndName[] Columns;

		public TColumnListDataTable(string TableName, VirtualDataTable DataSource, VirtualDataTable SourceTable): base(TableName, DataSource)
		{			
            // The array is sized to the source column count, so a source table with no columns
            // gives a table with no rows.
            Columns = new TPositionAndName[SourceTable.ColumnCount];

            for (int i = 0; i < Columns.Length; i++)
            {
                Columns[i] = new TPositionAndName(i, SourceTable.GetColumnName(i)); 
            }
		}

		public TColumnListDataTable(string TableName, VirtualDataTable DataSource, TPositionAndName[] SourceColumns): base (TableName, DataSource)
		{
			// The array reference is kept as is, so this table and the one it was built from share
			// the same entries.
			Columns = SourceColumns;
		}

		override public CultureInfo Locale => CultureInfo.CurrentCulture;

        override public VirtualDataTableState CreateState(string Sort, TMasterDetailLink[] Masters, TSplitLink SplitLink)
		{			
			// Sort, Masters and SplitLink are ignored, so every state sees all entries in stored
			// order.
			return new TColumnListDataTableState(this, Columns);
		}

		#region Excel Related

		override public int ColumnCount => 2;

        public override int GetColumn(string ColumnName)
		{
			// Lowercasing first makes the lookup case-insensitive, so "POSITION" and "position"
			// both map to 0.
			switch (ColumnName.ToLowerInvariant())
			{
				case "position":
					return 0;

				case "name":
					return 1;

				default:
					// An unknown name reports ErrInvalidColumn; the return after it only keeps
					// every code path returning a value.
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnName);
					return 0;
			}
		}

		public override string GetColumnName(int ColumnIndex)
		{
			switch (ColumnIndex)
			{
				case 0:
					return "Position";

				case 1:
					return "Name";

				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndex);
					return String.Empty;

			}
		}

		public override string GetColumnCaption(int ColumnIndex)
		{
			switch (ColumnIndex)
			{
				case 0:
					return "Position";

				case 1:
					return "Name";

				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndex);
					return String.Empty;
			}
		}
		#endregion

        public override VirtualDataTable FilterData(string NewTableName, string RowFilter)
        {
            // A null filter keeps every entry, but the result still gets its new name and this
            // table as its data source.
            if (RowFilter == null) return new TColumnListDataTable(NewTableName, this, Columns);

            var QueryString = new SqlDbTypeEx<TPositionAndName>(RowFilter, new TLinqFieldDefinitions<TPositionAndName>(), TableName);

            var WhereExp = QueryString.ProcessOrder();

            // ToArray runs the query once, so the new table holds a fixed array of the matching
            // entries.
            return new TColumnListDataTable(NewTableName, this, WhereExp(Columns.AsQueryable()).ToArray());
        }
    }

    /// <summary>
    /// State of a TColumnListDataTable, returning the position and name of each column.
    /// </summary>
    internal class TColumnListDataTableState : VirtualDataTableState
    {		
		private readonly TPositionAndName[] Columns;

		public TColumnListDataTableState(VirtualDataTable DataTable, TPositionAndName[] SourceColumns): base (DataTable)
		{
			Columns = SourceColumns;
		}

		#region Data

		/// <summary>
		/// There is one row for each stored column entry.
		/// </summary>
		override public int RowCount => Columns.Length;

        override public object GetValue(int Column)
		{
			switch(Column)
			{
				case 0:
					// Column 0 returns the current row index itself, so the third row gives 2.
					return Position;

				case 1:
					return Columns[Position].Name;

				default:
					// Columns other than 0 and 1 return null instead of raising an error.
					return null;
			}
		}

		override public object GetValue(int Row, int Column)
		{
			switch(Column)
			{
				case 0:
					return Row;

				case 1:
					return Columns[Row].Name;

				default:
					return null;
			}
		}

		override public void MoveFirst()
		{
			//Nothing to do;
		}

		override public void MoveNext()
		{
			//Nothing to do;
		}
		#endregion
    }
	#endregion
}
