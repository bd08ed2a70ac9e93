/*
 * Pads a data table so a report sees at least a minimum number of rows. BaseModel wraps a base
 * table and passes locale, column metadata and lookups straight through. Its CreateState wraps the
 * base table's state in a RowrangeSetTableState. That state reports the larger of the inner row
 * count and MaxRows, and for positions past the inner rows GetValue returns the stored null-row
 * object instead of reading the inner state.
 */
using System.Data;

namespace FlexCel.Report
{
	#region VirtualDataTableAdapters
	internal class BaseModel: VirtualDataTable
	{
		internal VirtualDataTable FBaseTable;
		internal int MaxRows;
		/// <summary>
		/// GetValue returns this for every padded row. The constructor stores it as given, so it
		/// can be any object, including null.
		/// </summary>
		internal object NullRowInstace;

		public BaseModel(string friendID, VirtualDataTable other, VirtualDataTable baseTable, int maxRows, object nullRowInstace)
			: base(friendID, other)
		{
			this.FBaseTable = baseTable;
			this.MaxRows = maxRows;
			this.NullRowInstace = nullRowInstace;
        }



        public override System.Globalization.CultureInfo Locale
        {
        	get
			{
				return FBaseTable.Locale;
			}
        }

        public override VirtualDataTableState CreateState(string filter, TMasterDetailLink[] detailInfo, TSplitLink splitInfo)
        {
        	// The inner state is built first with the same filter and links, so the minimum is
        	// applied to the rows that remain after filtering and master-detail selection.
        	return new RowrangeSetTableState(this, MaxRows, NullRowInstace, FBaseTable.CreateState(filter, detailInfo, splitInfo));
        }

        public override int ColumnCount
        {
        	get { return FBaseTable.ColumnCount; }
        }

        public override int GetColumn(string column)
        {
        	return FBaseTable.GetColumn(column);
        }

        public override string GetColumnName(int i)
        {
        	return FBaseTable.GetColumnName(i);
        }

        public override string GetColumnCaption(int i)
        {
        	return FBaseTable.GetColumnCaption(i);
        }




        #region Outer Functions
        public override VirtualDataTable FilterData(string friendId, string filter)
        {
        	// Filtering and distinct both rewrap the inner result with the same MaxRows and null
        	// row, so derived tables keep the padding.
        	return new BaseModel(friendId, this, FBaseTable.FilterData(friendId, filter), MaxRows, NullRowInstace);
        }

        public override VirtualDataTable GetDistinct(string friendId, int[] columns)
        {
        	return new BaseModel(friendId, this, FBaseTable.GetDistinct(friendId, columns), MaxRows, NullRowInstace);
        }


        public override object Lookup(int columnIndex, string friendId, object[] key)
        {
        	return FBaseTable.Lookup(columnIndex, friendId, key);
        }

 #endregion
	}

	internal class RowrangeSetTableState : VirtualDataTableState
	{
		private VirtualDataTableState FInner;
		private int FRowCount;
		private object FNullRow;


		public RowrangeSetTableState(VirtualDataTable table, int rowCount, object nullRow, VirtualDataTableState inner):base(table)
		{
			this.FNullRow = nullRow;
			this.FInner = inner;
			this.FRowCount = rowCount;
		}

		public override int RowCount
		{
			get
			{
				// Example: 3 inner rows and FRowCount 5 give 5, while 8 inner rows give 8, so real
				// rows are never cut off.
				if (FInner.RowCount > FRowCount) return FInner.RowCount;
				return FRowCount;
			}
		}

		public override object GetValue(int columnIndex)
		{
			// In the example above, positions 3 and 4 read FNullRow, and only positions inside the
			// inner rows reach the inner state.
			if (Position >= FInner.RowCount) return FNullRow;
			return FInner.GetValue(columnIndex);
		}

		public override void MoveFirst()
		{
			FInner.GetChangesTo();
		}

		public override void MoveNext()
		{
			// The inner state is not advanced once it is at Eof, so it stays on its last row while
			// this state goes on through the padded rows.
			if (!FInner.Eof()) FInner.AddGotoOrigin();
		}

		public override void MoveToRecord(int index)
		{
			// An index past the inner rows leaves the inner state where it is, and GetValue
			// answers that position from FNullRow.
			if (index < FInner.RowCount)
				FInner.MoveToRecord(index);
		}

		public override void MoveMasterRecord(TMasterDetailLink[] masterKeys, TSplitLink fieldInMaster)
		{
			FInner.MoveMasterRecord(masterKeys,fieldInMaster);
		}

		public override int FilteredRowCount(TMasterDetailLink[] masterInfo)
		{
			int i = FInner.FilteredRowCount(masterInfo);

			// This is the same maximum as RowCount, applied to the count for one master record.
			if (i > FRowCount) return i;
			return FRowCount;
		}


 	}


	#endregion

}
