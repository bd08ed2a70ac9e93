using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The COMPAT12 record (2188): whether the compatibility checker runs on save. It is kept as it was read and written back as it is.
	/// </summary>
	internal class PersonOne : TXlsRecord
	{
		internal PersonOne(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}
	}
}
