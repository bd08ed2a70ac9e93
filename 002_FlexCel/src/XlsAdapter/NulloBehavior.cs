using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Adds no behavior of its own beyond TDrawingDataRecord.
	/// </summary>
	internal class NulloBehavior : TDrawingDataRecord
	{
		public NulloBehavior(TDrawingRecordHeader targetWorkbook, TDrawingGroupCache str, TDrawingContext index, TContainerRecord fmt): base (targetWorkbook, str, index, fmt)
		{
		}
	}
}
