namespace FlexCel.Core
{
	/// <summary>
	/// A cell read in virtual mode: where it is, its value and its format.
	/// </summary>
	public struct CellValue
	{
		/// <summary>
		/// Creates a cell value.
		/// </summary>
		public CellValue(int sheet, int row, int col, object value, int XF)
		{
			Sheet = sheet;
			Row = row;
			Col = col;
			Value = value;
			this.XF = XF;
		}

		/// <summary>
		/// Sheet of the cell (1-based).
		/// </summary>
		public int Sheet { get; set; }

		/// <summary>
		/// Row of the cell (1-based).
		/// </summary>
		public int Row { get; set; }

		/// <summary>
		/// Column of the cell (1-based).
		/// </summary>
		public int Col { get; set; }

		/// <summary>
		/// Value of the cell.
		/// </summary>
		public object Value { get; set; }

		/// <summary>
		/// Format of the cell, -1 for none.
		/// </summary>
		public int XF { get; set; }
	}
}
