/*
 * A table with a given number of rows and no columns: every column lookup on CloseFn reports
 * ErrInvalidColumn, and the HeightTreeNode state it creates only reports the row count and returns
 * null for every value. The row count given to the constructor is kept in FalseStatement and
 * passed to the state by CreateState.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// A <see cref="VirtualDataTable"/> without columns and with a fixed number of empty rows.
	/// </summary>
	internal class CloseFn: VirtualDataTable
	{
		public CloseFn(string Name, VirtualDataTable CreatedBy, int Rows)
			: base(Name, CreatedBy)
		{
			FalseStatement = Rows;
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
			return new HeightTreeNode(this, this.FalseStatement);
		}

	    internal readonly int FalseStatement;

		public override int ColumnCount
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// No name can match a table without columns, so any lookup reports ErrInvalidColumn
		/// through FlxMessages.
		/// </summary>
		public override int GetColumn(string Name)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Name);
			return 0;
		}

		public override string GetColumnName(int ColumnIndex)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndex);
			return string.Empty;
		}

		public override string GetColumnCaption(int ColumnIndex)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndex);
			return string.Empty;
		}
	}

	internal class HeightTreeNode: VirtualDataTableState
	{
	    private readonly int FRowCount;
        
		public HeightTreeNode(VirtualDataTable Table, int Rows)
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

		/// <summary>
		/// There are no columns to read, so both overloads return null for any row or column.
		/// </summary>
		public override object GetValue(int Column)
		{
			return null;
		}

		public override object GetValue(int Row, int Column)
		{
			return null;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}
}
