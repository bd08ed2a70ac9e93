/*
 * Record type that passes id, data and continuation straight to its base.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Foreach : TXlsRecord
	{
		internal Foreach(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}
	}
}
