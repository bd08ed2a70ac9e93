using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class FileInput : LinearBase
	{
		internal FileInput(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
