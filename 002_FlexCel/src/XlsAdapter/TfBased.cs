using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TfBased : TXlsRecord
	{
		internal TfBased(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}
	}
}
