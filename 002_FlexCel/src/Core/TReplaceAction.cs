namespace FlexCel.Core
{
	/// <summary>
	/// A replacement about to be made by <see cref="ExcelFile.Replace"/>. The handler may change the value and
	/// format written, or skip the cell.
	/// </summary>
	public class TReplaceAction
	{
		/// <summary>
		/// Creates the replacement of a cell.
		/// </summary>
		public TReplaceAction(ExcelFile workbook, int row, int col, int replaceCount, int XF, object cellValue)
		{
			Workbook = workbook;
			Row = row;
			Col = col;
			ReplaceCount = replaceCount;
			this.XF = XF;
			CellValue = cellValue;
		}

		/// <summary>The workbook.</summary>
		public ExcelFile Workbook { get; }

		/// <summary>Row of the cell (1-based).</summary>
		public int Row { get; }

		/// <summary>Column of the cell (1-based).</summary>
		public int Col { get; }

		/// <summary>Number of cells replaced, counting this one.</summary>
		public int ReplaceCount { get; }

		/// <summary>Format to write.</summary>
		public int XF { get; set; }

		/// <summary>Value to write.</summary>
		public object CellValue { get; set; }

		/// <summary>Set it to leave the cell as it is.</summary>
		public bool SkipReplacement { get; set; }
	}
}
