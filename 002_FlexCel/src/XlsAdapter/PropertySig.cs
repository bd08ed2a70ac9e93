using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The WINDOWPROTECT record (25): whether the windows of the workbook are protected. It is kept as it was read and written back as it is.
	/// </summary>
	internal class PropertySig : LinearBase
	{
		internal PropertySig(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
