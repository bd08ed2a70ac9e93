using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The FORCEFULLCALC record (2211): whether the workbook is fully calculated each time. It is kept as it was read and written back as it is.
	/// </summary>
	internal class TForceFullCalcRecord : TXlsRecord
	{
		internal TForceFullCalcRecord(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}
	}
}
