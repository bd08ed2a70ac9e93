using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TfBased : TXlsRecord
	{
		internal TfBased(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
