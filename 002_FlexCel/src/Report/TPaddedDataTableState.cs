/*
 * Pads a source state so the report sees at least MinRows rows, rounded up to a multiple of
 * RowMultiple. Rows past the end of the source read as EmptyValue, and movement and master-detail
 * filtering are forwarded to the source state.
 */
using FlexCel.Core;


namespace FlexCel.Report
{
	internal class TPaddedDataTableState: VirtualDataTableState
	{
		readonly VirtualDataTableState Source;
		readonly int MinRows;
		readonly int RowMultiple;
		readonly object EmptyValue;

		public TPaddedDataTableState(VirtualDataTable aTableData, int aMinRows, int aRowMultiple, object aEmptyValue, VirtualDataTableState aSource): base(aTableData)
		{
			Source = aSource;
			MinRows = aMinRows;
			RowMultiple = aRowMultiple;
			EmptyValue = aEmptyValue;
		}
		public override int RowCount
		{
			get
			{
				// The larger of the source count and MinRows, rounded up.
				if (Source.RowCount > MinRows) return RoundUp(Source.RowCount);
				return RoundUp(MinRows);
			}
		}

		/// <summary>
		/// A multiple of 0 or 1 means no rounding. Example: count 7 with multiple 5 gives ((7 - 1)
		/// / 5 + 1) * 5 = 10.
		/// </summary>
		private int RoundUp(int aCount)
		{
			if (RowMultiple <= 1) return aCount;
			if (aCount == 0) return 0;
			return ((aCount - 1)/RowMultiple + 1) * RowMultiple;
		}

		public override object GetValue(int aColumn)
		{
			// Rows beyond the real data are padding and read as EmptyValue.
			if (Position >= Source.RowCount) return EmptyValue;
			return Source.GetValue(aColumn);
		}

		public override object GetValue(int aRow, int aColumn)
		{
			if (aRow >= Source.RowCount) return EmptyValue;
			return Source.GetValue(aRow, aColumn);
		}

		public override void MoveFirst()
		{
			Source.GetChangesTo();
		}

		/// <summary>
		/// Once the source reaches Eof it is not advanced further, so stepping through padding rows
		/// leaves the source on its end.
		/// </summary>
		public override void MoveNext()
		{
			if (!Source.Eof()) Source.ApplyModifiers();
		}

		public override void MoveMasterRecord(TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
		{
			this.Source.MoveMasterRecord(aMasterDetailLinks, aSplitLink);
		}

		public override int FilteredRowCount(TMasterDetailLink[] aMasterDetailLinks)
		{
			int r = Source.FilteredRowCount(aMasterDetailLinks);
			if (r < MinRows) return RoundUp(MinRows);

			return RoundUp(r);
		}
	}

}
