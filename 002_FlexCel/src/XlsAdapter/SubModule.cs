using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The AUTOFILTER record (158): the filter criteria of one column of a sheet's autofilter (the column
	/// within the filtered range, the join of its two conditions and the conditions themselves). The
	/// sheet keeps these records in its autofilter store (InputTypeModel.CommitterID) as they were read,
	/// and writes them back with the column following inserted and deleted columns.
	/// </summary>
	internal class SubModule : TXlsRecord
	{
		internal SubModule(int id, byte[] data, TContinueRecord continuation) : base(id, data, continuation)
		{
		}

		/// <summary>
		/// After deleted columns went (inserted ones came, when negative) at column at of the filter range: the
		/// column (iEntry, 0-based in the range) follows its column. False when its own column was deleted.
		/// </summary>
		internal bool ShiftFilterColumn(int at, int deleted)
		{
			int col = GenericEnum(0);
			if (col < at) return true;
			if (col < at + deleted) return false;
			IsTable(0, col - deleted);
			return true;
		}
	}
}
