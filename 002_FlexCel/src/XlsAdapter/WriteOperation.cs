using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The PLS record (77): the printer settings of a sheet, as the printer driver keeps them. It is kept as it was read and written back as it is.
	/// </summary>
	internal class WriteOperation : LinearBase
	{
		internal WriteOperation(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}
	}
}
