namespace FlexCel.Core
{
	/// <summary>
	/// Represents all the options that define how a radar chart should look.
	/// </summary>
	public class TRadarChartOptions: TChartOptions
	{
		/// <summary>
		/// Creates a new TRadarChartOptions with the specified parameters.
		/// </summary>
		/// <param name="aAxisNumber">The number of axis to use, or -1 for the default.</param>
		/// <param name="aChangeColorsOnEachSeries">If true, each series has a different color.</param>
		/// <param name="aZOrder">The z-order for this group, or -1 to create its own group.</param>
		/// <param name="aSeriesOptions">Options for the series. Null for no overrides.</param>
		/// <param name="aRadarStyle">How the radar is drawn.</param>
		public TRadarChartOptions(int aAxisNumber, bool aChangeColorsOnEachSeries, int aZOrder, ChartSeriesOptions aSeriesOptions, TChartRadarStyle aRadarStyle)
			: base(TChartType.Radar, aChangeColorsOnEachSeries, aAxisNumber, aZOrder, aSeriesOptions, null)
		{
			RadarStyle = aRadarStyle;
		}

		/// <summary>
		/// How the radar is drawn.
		/// </summary>
		public TChartRadarStyle RadarStyle { get; set; }
	}
}
