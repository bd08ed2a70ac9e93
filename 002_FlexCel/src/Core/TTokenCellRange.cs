using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A reference to a range of cells, maybe on a range of sheets or in another workbook.
	/// </summary>
	public class TTokenCellRange: TToken
	{
		#region Variables
		private string FExternalBookName;
		private string FSheet1;
		private string FSheet2;
		private int FRow1;
		private int FCol1;
		private int FRow2;
		private int FCol2;
		private bool FRow1Absolute;
		private bool FCol1Absolute;
		private bool FRow2Absolute;
		private bool FCol2Absolute;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenCellRange.
		/// </summary>
		/// <param name="aExternalBookName">File of the reference when it is in another workbook; empty for this one.</param>
		/// <param name="aSheet1">First sheet of the reference; empty for the sheet of the formula.</param>
		/// <param name="aSheet2">Last sheet of a 3D reference; empty or equal to Sheet1 otherwise.</param>
		/// <param name="aRow1">First row (1 based).</param>
		/// <param name="aCol1">First column (1 based).</param>
		/// <param name="aRow2">Last row (1 based).</param>
		/// <param name="aCol2">Last column (1 based).</param>
		/// <param name="aRow1Absolute">True if the first row is absolute ($1).</param>
		/// <param name="aCol1Absolute">True if the first column is absolute ($A).</param>
		/// <param name="aRow2Absolute">True if the last row is absolute.</param>
		/// <param name="aCol2Absolute">True if the last column is absolute.</param>
		public TTokenCellRange(string aExternalBookName, string aSheet1, string aSheet2, int aRow1, int aCol1, int aRow2, int aCol2, bool aRow1Absolute, bool aCol1Absolute, bool aRow2Absolute, bool aCol2Absolute)
			: base(TTokenType.CellRange)
		{
			FExternalBookName = aExternalBookName;
			FSheet1 = aSheet1;
			FSheet2 = aSheet2;
			FRow1 = aRow1;
			FCol1 = aCol1;
			FRow2 = aRow2;
			FCol2 = aCol2;
			FRow1Absolute = aRow1Absolute;
			FCol1Absolute = aCol1Absolute;
			FRow2Absolute = aRow2Absolute;
			FCol2Absolute = aCol2Absolute;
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
		/// Last sheet of a 3D reference; empty or equal to Sheet1 otherwise.
		/// </summary>
		public string Sheet2 { get { return FSheet2; } set { FSheet2 = value; } }

		/// <summary>
		/// First row (1 based).
		/// </summary>
		public int Row1 { get { return FRow1; } set { FRow1 = value; } }

		/// <summary>
		/// First column (1 based).
		/// </summary>
		public int Col1 { get { return FCol1; } set { FCol1 = value; } }

		/// <summary>
		/// Last row (1 based).
		/// </summary>
		public int Row2 { get { return FRow2; } set { FRow2 = value; } }

		/// <summary>
		/// Last column (1 based).
		/// </summary>
		public int Col2 { get { return FCol2; } set { FCol2 = value; } }

		/// <summary>
		/// True if the first row is absolute ($1).
		/// </summary>
		public bool Row1Absolute { get { return FRow1Absolute; } set { FRow1Absolute = value; } }

		/// <summary>
		/// True if the first column is absolute ($A).
		/// </summary>
		public bool Col1Absolute { get { return FCol1Absolute; } set { FCol1Absolute = value; } }

		/// <summary>
		/// True if the last row is absolute.
		/// </summary>
		public bool Row2Absolute { get { return FRow2Absolute; } set { FRow2Absolute = value; } }

		/// <summary>
		/// True if the last column is absolute.
		/// </summary>
		public bool Col2Absolute { get { return FCol2Absolute; } set { FCol2Absolute = value; } }
		#endregion
	}
}
