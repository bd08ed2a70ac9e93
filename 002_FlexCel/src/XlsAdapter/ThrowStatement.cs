using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ThrowStatement : TXlsRecord
	{
		internal ThrowStatement(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}
	}
}
