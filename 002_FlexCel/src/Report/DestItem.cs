/*
 * Pads a source table state up to a minimum row count. Rows past the source's own count read as a
 * fixed default value, while navigation and master-detail filtering are passed to the source.
 */
using System;

namespace FlexCel.Report
{
	internal class DestItem: VirtualDataTableState
	{
		private VirtualDataTableState FSource;
		private int FMinRows;
		private Object FDefaultValue;

		public DestItem(VirtualDataTable aTableData, int aMinRows, Object aDefaultValue, VirtualDataTableState aSource): base(aTableData)
		{
			FSource = aSource;
			FMinRows = aMinRows;
			FDefaultValue = aDefaultValue;
		}

		public override int RowCount
		{
			get 
			{
				// With 3 source rows and FMinRows 5, this gives 5; with 8 source rows it gives 8.
				if (FSource.RowCount > FMinRows) return FSource.RowCount;
				return FMinRows;
			}
		}

		public override Object GetValue(int column)
		{
			// A position at or beyond the real rows means this is a padding row, so it gets the
			// default.
			if (Position >= FSource.RowCount) return FDefaultValue;

			return FSource.GetValue(column);
		}
		public override Object GetValue(int row, int column)
		{
			if (row >= FSource.RowCount) return FDefaultValue;

			return FSource.GetValue(row, column);
		}

		public override void MoveFirst()
		{
			FSource.OnScopeChanged();
		}

		public override void MoveNext()
		{
			if (!FSource.Eof())
				FSource.ToJsonBytes();
		}

		public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			FSource.MoveMasterRecord(masterDetailLinks, splitLink);
		}

		public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
		{
			int NumRows = FSource.FilteredRowCount(masterDetailLinks);
			// The same padding applies after the master-detail filter has reduced the rows.
			if (NumRows < FMinRows) return FMinRows;
			return NumRows;
		}
	}
}
