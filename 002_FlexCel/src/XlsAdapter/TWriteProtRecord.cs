using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The WRITEPROT record (134): the file asks to be opened read-only. It holds no data.
	/// </summary>
	internal class TWriteProtRecord : TXlsRecord
	{
		internal TWriteProtRecord(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}

		internal TWriteProtRecord() : base(0x0086, new byte[0], null)
		{
		}
	}
}
