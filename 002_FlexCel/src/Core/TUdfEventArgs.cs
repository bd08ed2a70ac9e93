using System;

namespace FlexCel.Core
{
	/// <summary>
	/// What a user-defined function knows of the place it is called from: the workbook and the cell
	/// of the formula that calls it.
	/// </summary>
	public class TUdfEventArgs : EventArgs
	{
		private readonly ExcelFile FXls;
		private readonly int FSheet;
		private readonly int FRow;
		private readonly int FCol;

		/// <summary>
		/// Creates the arguments for a call.
		/// </summary>
		/// <param name="aXls">Workbook being recalculated.</param>
		/// <param name="aSheet">Sheet of the calling cell (1 based).</param>
		/// <param name="aRow">Row of the calling cell (1 based).</param>
		/// <param name="aCol">Column of the calling cell (1 based).</param>
		public TUdfEventArgs(ExcelFile aXls, int aSheet, int aRow, int aCol)
		{
			FXls = aXls;
			FSheet = aSheet;
			FRow = aRow;
			FCol = aCol;
		}

		/// <summary>
		/// Workbook being recalculated. Read cell values from it, but don't modify it.
		/// </summary>
		public ExcelFile Xls { get { return FXls; } }

		/// <summary>
		/// Sheet of the cell with the formula (1 based).
		/// </summary>
		public int Sheet { get { return FSheet; } }

		/// <summary>
		/// Row of the cell with the formula (1 based).
		/// </summary>
		public int Row { get { return FRow; } }

		/// <summary>
		/// Column of the cell with the formula (1 based).
		/// </summary>
		public int Col { get { return FCol; } }
	}
}
