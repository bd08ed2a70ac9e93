using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ReplayNetwork : LinearBase
	{
		internal ReplayNetwork(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
