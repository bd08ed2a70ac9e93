namespace FlexCel.Core
{
	/// <summary>
	/// Number format of the label of a trendline.
	/// </summary>
	public class TChartTrendlineLabel
	{
		/// <summary>
		/// Number format of the label.
		/// </summary>
		public string FormatCode { get; set; }

		/// <summary>
		/// True if the number format is taken from the source data.
		/// </summary>
		public bool SourceLinked { get; set; }
	}
}
