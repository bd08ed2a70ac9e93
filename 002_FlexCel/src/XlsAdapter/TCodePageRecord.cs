using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The CODEPAGE record (66): the code page of the strings of the file. It is kept as it was read and written back as it is.
	/// </summary>
	internal class TCodePageRecord : TXlsRecord
	{
		internal TCodePageRecord(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}
	}
}
