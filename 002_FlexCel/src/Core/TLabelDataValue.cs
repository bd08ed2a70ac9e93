namespace FlexCel.Core
{
	/// <summary>
	/// Where the text of a chart label comes from.
	/// </summary>
	public enum TLabelDataValue
	{
		/// <summary>
		/// The text was typed by the user (the value of options that set none, as the xlsx reader's titles and axis
		/// titles).
		/// </summary>
		Manual,

		/// <summary>
		/// The text is built from the series: its values, categories, name or percents.
		/// </summary>
		SeriesInfo,

		/// <summary>
		/// The text is the value of a cell.
		/// </summary>
		CellValue,

		/// <summary>
		/// The text is a formula that references cells.
		/// </summary>
		CellReference
	}
}
