using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A record read with the records that continue it. The record classes take it as their
	/// continuation chain (as EnumClass), so it is one.
	/// </summary>
	internal class ReaderChoice : EnumClass
	{
		internal ReaderChoice(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
