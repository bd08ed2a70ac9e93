namespace FlexCel.Core
{
	// The column blocks of a sheet, which the column lists of XlsAdapter copy from (TSheetColumns, EvalStarter).
	public abstract partial class ExcelFile
	{
		/// <summary>
		/// The blocks of columns of a sheet that have a width, format or options of their own, from
		/// the block holding firstCol up to the last one that starts at or before lastCol (1 based),
		/// in column order. Columns with no block of their own are not listed.
		/// </summary>
		public abstract TColumnBlock[] GetColumnBlocks(int sheet, int firstCol, int lastCol);
	}
}
