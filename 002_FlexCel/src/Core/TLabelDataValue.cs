namespace FlexCel.Core
{
	/// <summary>
	/// Where the text of a chart label comes from.
	/// </summary>
	public enum TLabelDataValue
	{
		/// <summary>
		/// The label's own text: typed by the user, or the value of the cells it references (also the value of options
		/// that set none, as the xlsx reader's titles and axis titles).
		/// </summary>
		Manual,

		/// <summary>
		/// The text is built from the series: its values, categories, name or percents.
		/// </summary>
		SeriesInfo
	}
}
