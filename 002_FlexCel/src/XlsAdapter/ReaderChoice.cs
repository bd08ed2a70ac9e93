using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ReaderChoice : LinearBase
	{
		internal ReaderChoice(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
