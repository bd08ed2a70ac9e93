namespace FlexCel.Core
{
	/// <summary>
	/// Options shared by area and line charts.
	/// </summary>
	public abstract class TAreaLineChartOptions: TChartOptions, IStackedOptions
	{
		/// <summary>
		/// Creates the options of an area or line subchart.
		/// </summary>
		/// <param name="aChartType">Area or Line.</param>
		/// <param name="aAxisNumber">The number of axis to use, or -1 for the default.</param>
		/// <param name="aChangeColorsOnEachSeries">If true, each series has a different color.</param>
		/// <param name="aZOrder">The z-order for this group, or -1 to create its own group.</param>
		/// <param name="aStackedMode">How to stack the series.</param>
		/// <param name="aHasShadow">True if the series have a shadow.</param>
		/// <param name="aSeriesOptions">Options for the series. Null for no overrides.</param>
		/// <param name="aDropBars">Drop bars, high-low lines and series lines. Null for none.</param>
		/// <param name="aDefaultLabel">Options for the data labels. Null for no data labels.</param>
		protected TAreaLineChartOptions(TChartType aChartType, int aAxisNumber, bool aChangeColorsOnEachSeries, int aZOrder, TStackedMode aStackedMode,
			bool aHasShadow, ChartSeriesOptions aSeriesOptions, TChartDropBars aDropBars, TDataLabel aDefaultLabel)
			: base(aChartType, aChangeColorsOnEachSeries, aAxisNumber, aZOrder, aSeriesOptions, aDefaultLabel)
		{
			StackedMode = aStackedMode;
			HasShadow = aHasShadow;
			DropBars = aDropBars;
		}

		/// <summary>
		/// How the series are stacked.
		/// </summary>
		public TStackedMode StackedMode { get; set; }

		/// <summary>
		/// Drop bars, high-low lines and series lines. Null for none.
		/// </summary>
		public TChartDropBars DropBars { get; set; }

		/// <summary>
		/// Returns <b>true</b> if the series are stacked.
		/// </summary>
		public override bool IsStacked()
		{
			return StackedMode != TStackedMode.None;
		}
	}
}
