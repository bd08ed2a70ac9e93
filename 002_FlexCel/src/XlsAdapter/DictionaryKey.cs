using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class DictionaryKey : TXlsRecord
	{
		internal DictionaryKey(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
