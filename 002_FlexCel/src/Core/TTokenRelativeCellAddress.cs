using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A reference to a single cell stored as an offset from the cell that holds the formula (used in names and shared formulas).
	/// </summary>
	public class TTokenRelativeCellAddress: TToken
	{
		#region Variables
		private string FExternalBookName;
		private string FSheet;
		private int FRowOffset;
		private int FColOffset;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenRelativeCellAddress.
		/// </summary>
		/// <param name="aExternalBookName">File of the reference when it is in another workbook; empty for this one.</param>
		/// <param name="aSheet">Sheet of the reference; empty for the sheet of the formula.</param>
		/// <param name="aRowOffset">Rows from the formula cell to the referenced one.</param>
		/// <param name="aColOffset">Columns from the formula cell to the referenced one.</param>
		public TTokenRelativeCellAddress(string aExternalBookName, string aSheet, int aRowOffset, int aColOffset)
			: base(TTokenType.RelativeCellAddress)
		{
			FExternalBookName = aExternalBookName;
			FSheet = aSheet;
			FRowOffset = aRowOffset;
			FColOffset = aColOffset;
		}
		#endregion

		#region Properties
		/// <summary>
		/// File of the reference when it is in another workbook; empty for this one.
		/// </summary>
		public string ExternalBookName { get { return FExternalBookName; } set { FExternalBookName = value; } }

		/// <summary>
		/// Sheet of the reference; empty for the sheet of the formula.
		/// </summary>
		public string Sheet { get { return FSheet; } set { FSheet = value; } }

		/// <summary>
		/// Rows from the formula cell to the referenced one.
		/// </summary>
		public int RowOffset { get { return FRowOffset; } set { FRowOffset = value; } }

		/// <summary>
		/// Columns from the formula cell to the referenced one.
		/// </summary>
		public int ColOffset { get { return FColOffset; } set { FColOffset = value; } }
		#endregion
	}
}
