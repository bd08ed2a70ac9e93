/*
 * Provides two placeholder virtual tables: one whose rows return generated text for any column
 * asked for, and one with rows but no columns. Each table stores a row count and passes it to the
 * state it creates. That state reports the count as RowCount and builds values from the row and
 * column indexes, or returns null for the empty table. In the text table, looking up a column by
 * name adds it to a list, so ColumnCount depends on which names have been asked for so far.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Virtual table returning generated text for any column that is requested. 
	/// </summary>
	/// <remarks>Columns are added to ColumnNames the first time they are asked for.</remarks>
	internal class TTestDataTable: VirtualDataTable
	{
		/// <summary>
		/// The count is fixed at construction and given to every state this table creates.
		/// </summary>
		internal readonly int RecordCount;

		/// <summary>
		/// The order in which names are first requested sets their indexes.
		/// </summary>
		private readonly List<string> ColumnNames = new List<string>();
		
		public TTestDataTable(string TableName, VirtualDataTable DataSource, int Rows): base(TableName, DataSource)
		{	
			RecordCount = Rows;
		}

		override public CultureInfo Locale => CultureInfo.CurrentCulture;

        public override VirtualDataTableState CreateState(string Sort, TMasterDetailLink[] Masters, TSplitLink SplitLink)
		{
			// Sort and master links are ignored, so every state has RecordCount rows whatever the
			// master record is.
			return new TTestDataTableState(this, RecordCount);
		}

		override public int ColumnCount => ColumnNames.Count;

		public override int GetColumn(string ColumnName)
		{
			// The search is linear and ignores case, so "Name" and "NAME" share one index.
			for (int i = 0; i < ColumnNames.Count; i++)
			{
				if (string.Equals(ColumnName, ColumnNames[i], StringComparison.OrdinalIgnoreCase)) return i;
			}

			// A name not found yet is appended, so this lookup never fails: asking for "A", then
			// "B", then "a" gives 0, 1 and 0.
			ColumnNames.Add(ColumnName);
			return ColumnNames.Count - 1;
		}

		public override string GetColumnName(int ColumnIndex)
		{
			// An index outside the list does not raise an error; index 5 gives "Test Column 5".
			if (ColumnIndex >= 0 && ColumnIndex < ColumnNames.Count) return ColumnNames[ColumnIndex];
			return "Test Column " + ColumnIndex.ToString();
		}

		public override string GetColumnCaption(int ColumnIndex)
		{
			// The caption is always generated, even for known names, and has no space before the
			// number: index 3 gives "Test Column caption3".
			return "Test Column caption" + ColumnIndex.ToString();
		}
	}

	/// <summary>
	/// State of a TTestDataTable, returning the position and column as text. 
	/// </summary>
	internal class TTestDataTableState: VirtualDataTableState
	{
		private readonly int RecordCount;

		public TTestDataTableState(VirtualDataTable DataTable, int Rows): base(DataTable)
		{
			RecordCount = Rows;
		}

		override public int RowCount => RecordCount;

		override public object GetValue(int Column)
		{
			// The text is built from the current Position: position 4 and column 1 give "Position:
			// 4, Column 1".
			return "Position: " + Position.ToString() + ", Column " + Column.ToString();
		}

		public override object GetValue(int Row, int Column)
		{
			// This overload uses the Row passed in, not Position.
			return "Row: " + Row.ToString() + ", Column " + Column.ToString();
		}

		public override void MoveFirst()
		{
			//Nothing to do;
		}

		public override void MoveNext()
		{
			//Nothing to do;
		}
	}

    #region Empty Table

    /// <summary>
    /// Virtual table with no columns and a fixed number of rows.
    /// </summary>
    internal class TEmptyDataTable : VirtualDataTable
    {
        internal readonly int RecordCount;

        public TEmptyDataTable(string TableName, VirtualDataTable DataSource, int Rows) : base(TableName, DataSource)
        {
            RecordCount = Rows;
        }

        override public CultureInfo Locale => CultureInfo.CurrentCulture;

		override public VirtualDataTableState CreateState(string Sort, TMasterDetailLink[] Masters, TSplitLink SplitLink)
        {
            return new TEmptyDataTableState(this, RecordCount);
        }

        /// <summary>
        /// With no columns, every lookup by name or index below reports ErrInvalidColumn.
        /// </summary>
        public override int ColumnCount => 0;

        public override int GetColumn(string ColumnName)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnName);
            return 0;
        }

        public override string GetColumnName(int ColumnIndex)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndex);
            return String.Empty;
        }

        public override string GetColumnCaption(int ColumnIndex)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndex);
            return String.Empty;
        }
    }

    /// <summary>
    /// State of a TEmptyDataTable. It has rows, but every value is null.
    /// </summary>
    internal class TEmptyDataTableState : VirtualDataTableState
    {
        private readonly int RecordCount;

        public TEmptyDataTableState(VirtualDataTable DataTable, int Rows) : base(DataTable)
        {
            RecordCount = Rows;
        }

        /// <summary>
        /// RowCount is still the given count, so the table can be walked row by row even though it
        /// has no columns.
        /// </summary>
        override public int RowCount => RecordCount;

        override public object GetValue(int Column)
        {
            // Every value read from this state is null.
            return null;
        }

        override public object GetValue(int Row, int Column)
        {
            return null;
        }

        override public void MoveFirst()
        {
        }

        override public void MoveNext()
        {
        }
    }     

    #endregion
}
