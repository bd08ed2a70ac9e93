using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A reference to a range of cells stored as offsets from the cell that holds the formula.
	/// </summary>
	public class TTokenRelativeCellRange: TToken
	{
		#region Variables
		private string FExternalBookName;
		private string FSheet1;
		private string FSheet2;
		private int FRowOffset1;
		private int FColOffset1;
		private int FRowOffset2;
		private int FColOffset2;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenRelativeCellRange.
		/// </summary>
		/// <param name="aExternalBookName">File of the reference when it is in another workbook; empty for this one.</param>
		/// <param name="aSheet1">First sheet of the reference; empty for the sheet of the formula.</param>
		/// <param name="aSheet2">Last sheet of a 3D reference.</param>
		/// <param name="aRowOffset1">Rows from the formula cell to the first row.</param>
		/// <param name="aColOffset1">Columns from the formula cell to the first column.</param>
		/// <param name="aRowOffset2">Rows from the formula cell to the last row.</param>
		/// <param name="aColOffset2">Columns from the formula cell to the last column.</param>
		public TTokenRelativeCellRange(string aExternalBookName, string aSheet1, string aSheet2, int aRowOffset1, int aColOffset1, int aRowOffset2, int aColOffset2)
			: base(TTokenType.RelativeCellRange)
		{
			FExternalBookName = aExternalBookName;
			FSheet1 = aSheet1;
			FSheet2 = aSheet2;
			FRowOffset1 = aRowOffset1;
			FColOffset1 = aColOffset1;
			FRowOffset2 = aRowOffset2;
			FColOffset2 = aColOffset2;
		}
		#endregion

		#region Properties
		/// <summary>
		/// File of the reference when it is in another workbook; empty for this one.
		/// </summary>
		public string ExternalBookName { get { return FExternalBookName; } set { FExternalBookName = value; } }

		/// <summary>
		/// First sheet of the reference; empty for the sheet of the formula.
		/// </summary>
		public string Sheet1 { get { return FSheet1; } set { FSheet1 = value; } }

		/// <summary>
		/// Last sheet of a 3D reference.
		/// </summary>
		public string Sheet2 { get { return FSheet2; } set { FSheet2 = value; } }

		/// <summary>
		/// Rows from the formula cell to the first row.
		/// </summary>
		public int RowOffset1 { get { return FRowOffset1; } set { FRowOffset1 = value; } }

		/// <summary>
		/// Columns from the formula cell to the first column.
		/// </summary>
		public int ColOffset1 { get { return FColOffset1; } set { FColOffset1 = value; } }

		/// <summary>
		/// Rows from the formula cell to the last row.
		/// </summary>
		public int RowOffset2 { get { return FRowOffset2; } set { FRowOffset2 = value; } }

		/// <summary>
		/// Columns from the formula cell to the last column.
		/// </summary>
		public int ColOffset2 { get { return FColOffset2; } set { FColOffset2 = value; } }
		#endregion
	}
}
