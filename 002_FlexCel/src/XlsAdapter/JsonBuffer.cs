using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The MTRSETTINGS record (2202): the multithreaded calculation settings of the workbook. It is kept as it was read and written back as it is.
	/// </summary>
	internal class JsonBuffer : LinearBase
	{
		internal JsonBuffer(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
