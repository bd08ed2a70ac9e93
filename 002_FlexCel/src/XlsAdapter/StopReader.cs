using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class StopReader : TXlsRecord
	{
		internal StopReader(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
