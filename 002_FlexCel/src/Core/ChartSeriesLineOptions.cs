namespace FlexCel.Core
{
	/// <summary>
	/// Line of a series or point in a chart.
	/// </summary>
	public class ChartSeriesLineOptions
	{
		/// <summary>
		/// Creates the line options.
		/// </summary>
		/// <param name="aLine">Line used for the series.</param>
		/// <param name="aAutomaticColors">If true, the colors are chosen automatically.</param>
		public ChartSeriesLineOptions(TShapeLine aLine, bool aAutomaticColors)
		{
			Line = aLine;
			AutomaticColors = aAutomaticColors;
		}

		/// <summary>
		/// Line used for the series.
		/// </summary>
		public TShapeLine Line { get; set; }

		/// <summary>
		/// If true, the colors are chosen automatically.
		/// </summary>
		public bool AutomaticColors { get; set; }
	}
}
