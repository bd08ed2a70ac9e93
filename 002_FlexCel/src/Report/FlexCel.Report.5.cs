/*
 * Two small report data sources: a table with no columns that only carries a record count to the
 * state it creates, and a state that shows an array of items as rows. The state has a position
 * column and a name column.
 */
using FlexCel.Core;


namespace FlexCel.Report
{
	internal class TRowCountDataTable : VirtualDataTable
	{	
		/// <summary>
		/// Row count given to every state this table creates; the table itself holds no data.
		/// </summary>
		internal int RecordCount;

		public TRowCountDataTable(string aTableName, VirtualDataTable aCreatedBy, int aRecordCount): base(aTableName, aCreatedBy)
		{
			RecordCount = aRecordCount;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get
			{
				return System.Globalization.CultureInfo.CurrentCulture;
			}
		}

		/// <summary>
		/// The sort, master-detail links and split link are ignored; the state is built only from
		/// this table and RecordCount.
		/// </summary>
		public override VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
		{
			return new ClusterExample(this, RecordCount);
		}

        public override int ColumnCount { get { return 0; } }

		/// <summary>
		/// ColumnCount is zero, so every column name given here is reported as an invalid column
		/// through FlxMessages.
		/// </summary>
		public override int GetColumn(string aColumnName)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumnName);
			return 0;
		}


		public override string GetColumnName(int aColumnIndex)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumnIndex);
			return string.Empty;
		}

		public override string GetColumnCaption(int aColumnIndex)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumnIndex);
			return string.Empty;
		}
	}

	internal class TPositionAndNameDataTableState : VirtualDataTableState
	{
		readonly TPositionAndName[] Items;

		public TPositionAndNameDataTableState(VirtualDataTable aTableData, TPositionAndName[] aItems): base(aTableData)
		{
			Items = aItems;
		}

		public override int RowCount
		{
			get
			{
				return Items.Length;
			}
		}

		/// <summary>
		/// Column 0 gives the current Position itself and column 1 gives the name of the item at
		/// Position. Any other index gives null.
		/// </summary>
		public override object GetValue(int aColumn)
		{
			switch (aColumn)
			{
				case 0:
					return Position;

				case 1:
					return Items[Position].Name;

				default:
					return null;
			}
		}

		/// <summary>
		/// Same mapping for an explicit row: GetValue(2, 0) returns 2 and GetValue(2, 1) returns
		/// Items[2].Name.
		/// </summary>
		public override object GetValue(int aRow, int aColumn)
		{
			switch (aColumn)
			{
				case 0:
					return aRow;

				case 1:
					return Items[aRow].Name;

				default:
					return null;
			}
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}
}
