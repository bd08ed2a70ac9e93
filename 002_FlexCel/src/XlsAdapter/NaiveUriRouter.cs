using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The COMPRESSPICTURES record (2203): whether the pictures of the workbook are compressed on save. It is kept as it was read and written back as it is.
	/// </summary>
	internal class NaiveUriRouter : TXlsRecord
	{
		internal NaiveUriRouter(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}
	}
}
