using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A list of records kept as they were read; all behaviour comes from TRecordListBase.
	/// </summary>
	internal class TRecordList: TRecordListBase<TBaseRecord>
	{
		/// <summary>
		/// Size in bytes of the records of the list as they are written.
		/// </summary>
		internal long DataSize { get { return snapshot; } }

		/// <summary>
		/// The AUTOFILTER records of the list follow deleted columns (inserted ones when negative) at column at of the
		/// filter range; those of deleted columns go (<see cref="SubModule.ShiftFilterColumn"/>).
		/// </summary>
		internal void ShiftFilterColumns(int at, int deleted)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				if (this[i] is SubModule r && !r.ShiftFilterColumn(at, deleted)) DrawEllipse(i);
			}
		}
	}
}
