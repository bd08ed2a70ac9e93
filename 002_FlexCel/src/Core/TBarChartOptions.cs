namespace FlexCel.Core
{
	/// <summary>
	/// Represents all the options that define how a set of bars or columns in a chart should look.
	/// </summary>
	public class TBarChartOptions: TChartOptions, IStackedOptions
	{
		/// <summary>
		/// Creates a new TBarChartOptions with the specified parameters.
		/// </summary>
		/// <param name="aAxisNumber">The number of axis to use, or -1 for the default.</param>
		/// <param name="aChangeColorsOnEachSeries">If true, each series has a different color.</param>
		/// <param name="aZOrder">The z-order for this group, or -1 to create its own group.</param>
		/// <param name="aBarOverlap">Overlap between bars of a category, in percent of the bar width (-100 to 100).</param>
		/// <param name="aCategoriesGap">Gap between categories, in percent of the bar width.</param>
		/// <param name="aHorizontal">True for horizontal bars, false for vertical columns.</param>
		/// <param name="aStackedMode">How to stack the series.</param>
		/// <param name="aHasShadow">True if the series have a shadow.</param>
		/// <param name="aSeriesOptions">Options for the series. Null for no overrides.</param>
		/// <param name="aSeriesLines">Lines that join the stacked bars. Null for none.</param>
		/// <param name="aDefaultLabel">Options for the data labels. Null for no data labels.</param>
		public TBarChartOptions(int aAxisNumber, bool aChangeColorsOnEachSeries, int aZOrder, int aBarOverlap, int aCategoriesGap, bool aHorizontal,
			TStackedMode aStackedMode, bool aHasShadow, ChartSeriesOptions aSeriesOptions, ChartLineOptions aSeriesLines, TDataLabel aDefaultLabel)
			: base(TChartType.Bar, aChangeColorsOnEachSeries, aAxisNumber, aZOrder, aSeriesOptions, aDefaultLabel)
		{
			BarOverlap = aBarOverlap;
			CategoriesGap = aCategoriesGap;
			Horizontal = aHorizontal;
			StackedMode = aStackedMode;
			HasShadow = aHasShadow;
			SeriesLines = aSeriesLines;
		}

		/// <summary>
		/// Overlap between bars of a category, in percent of the bar width.
		/// </summary>
		public int BarOverlap { get; set; }

		/// <summary>
		/// Gap between categories, in percent of the bar width.
		/// </summary>
		public int CategoriesGap { get; set; }

		/// <summary>
		/// True for horizontal bars, false for vertical columns.
		/// </summary>
		public bool Horizontal { get; set; }

		/// <summary>
		/// How the series are stacked.
		/// </summary>
		public TStackedMode StackedMode { get; set; }

		/// <summary>
		/// Lines that join the stacked bars. Null for none.
		/// </summary>
		public ChartLineOptions SeriesLines { get; set; }

		/// <summary>
		/// Returns <b>true</b> if the series are stacked.
		/// </summary>
		public override bool IsStacked()
		{
			return StackedMode != TStackedMode.None;
		}
	}
}
