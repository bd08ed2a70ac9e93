using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class DictionaryKey : LinearBase
	{
		internal DictionaryKey(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
