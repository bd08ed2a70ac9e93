using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class InvalidLogger : TXlsRecord
	{
		internal InvalidLogger(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
