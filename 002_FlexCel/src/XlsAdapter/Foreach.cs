using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Foreach : LinearBase
	{
		internal Foreach(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
