using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ReplayNetwork : TXlsRecord
	{
		internal ReplayNetwork(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
