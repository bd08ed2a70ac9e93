using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A reference to a single cell, maybe on another sheet or workbook.
	/// </summary>
	public class TTokenCellAddress: TToken
	{
		#region Variables
		private string FExternalBookName;
		private TCellAddress FAddress;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenCellAddress.
		/// </summary>
		/// <param name="aExternalBookName">File of the reference when it is in another workbook; empty for this one.</param>
		/// <param name="aAddress">The cell, with its sheet and which parts are absolute.</param>
		public TTokenCellAddress(string aExternalBookName, TCellAddress aAddress)
			: base(TTokenType.CellAddress)
		{
			FExternalBookName = aExternalBookName;
			FAddress = aAddress;
		}
		#endregion

		#region Properties
		/// <summary>
		/// File of the reference when it is in another workbook; empty for this one.
		/// </summary>
		public string ExternalBookName { get { return FExternalBookName; } set { FExternalBookName = value; } }

		/// <summary>
		/// The cell, with its sheet and which parts are absolute.
		/// </summary>
		public TCellAddress Address { get { return FAddress; } set { FAddress = value; } }
		#endregion
	}
}
