using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class InvalidLogger : LinearBase
	{
		internal InvalidLogger(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
