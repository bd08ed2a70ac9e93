using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The BOOKBOOL record (218): options of the workbook about external links and mail envelopes. It is kept as it was read and written back as it is.
	/// </summary>
	internal class _Instance : TXlsRecord
	{
		internal _Instance(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}
	}
}
