namespace FlexCel.Core
{
	// Members of ExcelFile that format cell values with the number format engine (TFlxNumberFormat). They build once it does.
	public abstract partial class ExcelFile
	{
		/// <summary>
		/// The value of a cell as rich text, formatted as Excel shows it.
		/// </summary>
		public TRichString GetStringFromCell(int row, int col)
		{
			return GetStringFromCell(row, col, false);
		}

		/// <summary>
		/// The value of a cell of the active sheet as rich text, formatted with the number format of the cell; with
		/// ignorePrintErrors errors show as displayed whatever <see cref="PrintErrors"/> says.
		/// </summary>
		public TRichString GetStringFromCell(int row, int col, bool ignorePrintErrors)
		{
			int XF = -1;
			object value = GetCellValue(row, col, ref XF);
			if (value == null) return new TRichString();
			TUIColor color = TUIColor.Empty;
			return TFlxNumberFormat.FormatValue(value, GetFormat(XF).Format, ref color, this, ignorePrintErrors);
		}
	}
}
