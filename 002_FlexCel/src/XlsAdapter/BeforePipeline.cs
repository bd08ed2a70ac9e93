using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class BeforePipeline : LinearBase
	{
		internal BeforePipeline(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
