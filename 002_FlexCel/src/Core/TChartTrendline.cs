namespace FlexCel.Core
{
	/// <summary>
	/// A trendline of a series in a chart.
	/// </summary>
	public class TChartTrendline
	{
		/// <summary>
		/// Creates a linear trendline of order 2 and period 2, as Excel does.
		/// </summary>
		public TChartTrendline()
		{
			TrendlineType = TChartTrendlineType.Linear;
			Order = 2;
			Period = 2;
		}

		/// <summary>
		/// Name of the trendline. Null for the automatic name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Line of the trendline.
		/// </summary>
		public ChartLineOptions LineOptions { get; set; }

		/// <summary>
		/// Kind of regression.
		/// </summary>
		public TChartTrendlineType TrendlineType { get; set; }

		/// <summary>
		/// Order of a polynomial trendline (2 to 6).
		/// </summary>
		public int Order { get; set; }

		/// <summary>
		/// Number of periods of a moving average trendline.
		/// </summary>
		public long Period { get; set; }

		/// <summary>
		/// Number of periods the trendline goes forward.
		/// </summary>
		public double Forward { get; set; }

		/// <summary>
		/// Number of periods the trendline goes backward.
		/// </summary>
		public double Backward { get; set; }

		/// <summary>
		/// Value where the trendline crosses the Y axis. Null to calculate it.
		/// </summary>
		public double? Intercept { get; set; }

		/// <summary>
		/// True if the R-squared value is shown.
		/// </summary>
		public bool DisplayRSquared { get; set; }

		/// <summary>
		/// True if the equation is shown.
		/// </summary>
		public bool DisplayEquation { get; set; }

		/// <summary>
		/// Format of the label of the trendline. Null for the default.
		/// </summary>
		public TChartTrendlineLabel LineLabel { get; set; }
	}
}
