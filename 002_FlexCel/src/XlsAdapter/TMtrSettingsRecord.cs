using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The MTRSETTINGS record (2202): the multithreaded calculation settings of the workbook. The reader takes the workbook's concurrentManualCount from it; the writer makes a new one from that count.
	/// </summary>
	internal class TMtrSettingsRecord : TXlsRecord
	{
		internal TMtrSettingsRecord(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}
	}
}
