namespace FlexCel.Core
{
	/// <summary>
	/// Represents all the options that define how a pie or doughnut chart should look.
	/// </summary>
	public class TPieChartOptions: TChartOptions
	{
		/// <summary>
		/// Creates a new TPieChartOptions with the specified parameters.
		/// </summary>
		/// <param name="aAxisNumber">The number of axis to use, or -1 for the default.</param>
		/// <param name="aChangeColorsOnEachSeries">If true, each slice has a different color.</param>
		/// <param name="aZOrder">The z-order for this group, or -1 to create its own group.</param>
		/// <param name="aDoughnutRadius">Size of the hole of a doughnut, in percent of the radius.</param>
		/// <param name="aIsDoughnut">True for a doughnut chart, false for a pie.</param>
		/// <param name="aFirstSliceAngle">Angle of the first slice, in degrees.</param>
		/// <param name="aHasShadow">True if the series have a shadow.</param>
		/// <param name="aSeriesOptions">Options for the series. Null for no overrides.</param>
		/// <param name="aDefaultLabel">Options for the data labels. Null for no data labels.</param>
		public TPieChartOptions(int aAxisNumber, bool aChangeColorsOnEachSeries, int aZOrder, int aDoughnutRadius, bool aIsDoughnut, int aFirstSliceAngle,
			bool aHasShadow, ChartSeriesOptions aSeriesOptions, TDataLabel aDefaultLabel)
			: base(TChartType.Pie, aChangeColorsOnEachSeries, aAxisNumber, aZOrder, aSeriesOptions, aDefaultLabel)
		{
			DoughnutRadius = aDoughnutRadius;
			IsDoughnut = aIsDoughnut;
			FirstSliceAngle = aFirstSliceAngle;
			HasShadow = aHasShadow;
		}

		/// <summary>
		/// Size of the hole of a doughnut, in percent of the radius.
		/// </summary>
		public int DoughnutRadius { get; set; }

		/// <summary>
		/// True for a doughnut chart, false for a pie.
		/// </summary>
		public bool IsDoughnut { get; set; }

		/// <summary>
		/// Angle of the first slice, in degrees.
		/// </summary>
		public int FirstSliceAngle { get; set; }
	}
}
