using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The COUNTRY record (140): the countries of the user interface and of the system settings that wrote the file. It is kept as it was read and written back as it is.
	/// </summary>
	internal class MessageBase : TXlsRecord
	{
		internal MessageBase(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}
	}
}
