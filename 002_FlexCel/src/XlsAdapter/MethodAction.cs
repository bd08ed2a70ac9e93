using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The PROT4REV record (431): whether the revision log of a shared workbook is locked, so that it
	/// can't be turned off. The data is one 16-bit word, 1 when locked.
	/// </summary>
	internal class MethodAction : TXlsRecord
	{
		#region Constructors
		/// <summary>
		/// The record as read from a file.
		/// </summary>
		internal MethodAction(int id, byte[] data, TContinueRecord continuation) : base(id, data, continuation)
		{
		}

		/// <summary>
		/// A new record, locked or not.
		/// </summary>
		internal MethodAction(bool locked) : base(431, new byte[2], null)
		{
			IsTable(0, locked ? 1 : 0);
		}
		#endregion

		/// <summary>
		/// True when the revision log is locked.
		/// </summary>
		internal bool ib75e45be09c84170b0589d885cb68f88
		{
			get { return GenericEnum(0) == 1; }
		}
	}
}
