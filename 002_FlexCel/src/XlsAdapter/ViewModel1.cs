using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ViewModel1 : TXlsRecord
	{
		internal ViewModel1(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
