using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The WINDOWPROTECT record (25): whether the windows of the workbook are protected. The data is one 16-bit word,
	/// 1 when protected. A record read from a file is kept as it was read and written back as it is.
	/// </summary>
	internal class PropertySig : TXlsRecord
	{
		internal PropertySig(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}

		/// <summary>
		/// A new record, protected or not (the lockWindows attribute of an xlsx workbookProtection).
		/// </summary>
		internal PropertySig(bool locked) : base(25, new byte[2], null)
		{
			IsTable(0, locked ? 1 : 0);
		}

		/// <summary>
		/// True when the windows are protected.
		/// </summary>
		internal bool ib75e45be09c84170b0589d885cb68f88
		{
			get { return GenericEnum(0) == 1; }
		}

		/// <summary>
		/// True when the windows are protected (<see cref="ib75e45be09c84170b0589d885cb68f88"/>), under the name the
		/// xlsx writer reads it by for the windowProtection of the workbook view.
		/// </summary>
		internal bool TimezoneOffset
		{
			get { return ib75e45be09c84170b0589d885cb68f88; }
		}
	}
}
