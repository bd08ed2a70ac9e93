using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ThrowStatement : LinearBase
	{
		internal ThrowStatement(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
