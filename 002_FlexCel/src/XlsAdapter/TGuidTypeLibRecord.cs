using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The GUIDTYPELIB record (2199) of the workbook (TWorkbookGlobals.GenericFailure): the GUID of the type
	/// library of the workbook's VBA project, after a future record header of 12 bytes. It is kept as it
	/// was read and written back as it is. (The generic SqlDataContext&lt;T&gt; of SqlDataContext.cs is
	/// another class.)
	/// </summary>
	internal class TGuidTypeLibRecord : TXlsRecord
	{
		internal TGuidTypeLibRecord(int id, byte[] data, TContinueRecord continuation) : base(id, data, continuation)
		{
		}
	}
}
