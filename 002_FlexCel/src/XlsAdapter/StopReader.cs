using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class StopReader : TXlsRecord
	{
		internal StopReader(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}
	}
}
