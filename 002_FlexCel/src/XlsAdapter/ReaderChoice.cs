using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A record read with the records that continue it. The record classes take it as their
	/// continuation chain (as TContinueRecord), so it is one.
	/// </summary>
	internal class ReaderChoice : TContinueRecord
	{
		internal ReaderChoice(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}
	}
}
