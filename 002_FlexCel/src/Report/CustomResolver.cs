/*
 * Supplies a table that has rows but no columns. TViewDataTable holds a fixed record count and
 * hands it to TViewDataTableState, which reports that many rows and returns null for every value.
 * Every lookup of a column by name or index throws ErrInvalidColumn, since there are none to find.
 */
using System.Data;
using System.Data.Common;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region TViewDataTable
	/// <summary>
	/// A DataTable with no columns and a fixed number of rows.
	/// </summary>
	internal class TViewDataTable : VirtualDataTable 
	{
		internal readonly int RecordCount;
		public TViewDataTable(string aTableName, VirtualDataTable aCreatedBy, int aRecordCount) : base(aTableName, aCreatedBy) 
		{
			RecordCount = aRecordCount;
		}


		/// <summary>
		/// No source table exists to take a locale from, so the current culture is used.
		/// </summary>
		public override CultureInfo Locale
		{
			get
			{
				return CultureInfo.CurrentCulture;
			}
		}

		/// <summary>
		/// Sort, links and split are ignored; the state's row count is always RecordCount.
		/// </summary>
		public override VirtualDataTableState CreateState(string Sort, TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
		{
			return new TViewDataTableState(this, RecordCount);
		}

		public override int ColumnCount
		{
			get
			{
				return 0;
			}					
		}

		public override int GetColumn(string ColumnName)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnName);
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
	#endregion //TViewDataTable

	#region TViewDataTableState
	internal class TViewDataTableState : VirtualDataTableState 
	{
		private readonly int FRowCount;
		public TViewDataTableState(VirtualDataTable aTableData, int aRowCount): base(aTableData) 
		{
			FRowCount = aRowCount;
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
			return null;
		}

		public override object GetValue(int Row, int Column)
		{
			return null;
		}

		/// <summary>
		/// There is no data to position, so moving does nothing here.
		/// </summary>
		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}
	#endregion //TViewDataTableState
}
