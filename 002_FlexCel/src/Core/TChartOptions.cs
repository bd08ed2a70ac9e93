namespace FlexCel.Core
{
	/// <summary>
	/// Base class for the options of a group of series (a subchart). Each chart type has its own descendant.
	/// </summary>
	public abstract class TChartOptions
	{
		private readonly TChartType FChartType;

		/// <summary>
		/// Creates the options of a subchart.
		/// </summary>
		/// <param name="aChartType">Type of the subchart.</param>
		/// <param name="aChangeColorsOnEachSeries">If true, each series (or each point for a single series) has a different color.</param>
		/// <param name="aAxisNumber">The number of axis to use, or -1 for the default.</param>
		/// <param name="aZOrder">The z-order for this group, or -1 to create its own group.</param>
		/// <param name="aSeriesOptions">Options for the series. Null for no overrides.</param>
		/// <param name="aDefaultLabel">Options for the data labels. Null for no data labels.</param>
		protected TChartOptions(TChartType aChartType, bool aChangeColorsOnEachSeries, int aAxisNumber, int aZOrder, ChartSeriesOptions aSeriesOptions, TDataLabel aDefaultLabel)
		{
			FChartType = aChartType;
			ChangeColorsOnEachSeries = aChangeColorsOnEachSeries;
			AxisNumber = aAxisNumber;
			ZOrder = aZOrder;
			SeriesOptions = aSeriesOptions;
			DefaultLabel = aDefaultLabel;
		}

		/// <summary>
		/// Type of the subchart.
		/// </summary>
		public TChartType ChartType { get { return FChartType; } }

		/// <summary>
		/// If true, each series (or each point for a single series) has a different color.
		/// </summary>
		public bool ChangeColorsOnEachSeries { get; set; }

		/// <summary>
		/// The number of axis the subchart uses.
		/// </summary>
		public int AxisNumber { get; set; }

		/// <summary>
		/// The z-order of this group of series.
		/// </summary>
		public int ZOrder { get; set; }

		/// <summary>
		/// True if the series have a shadow.
		/// </summary>
		public bool HasShadow { get; set; }

		/// <summary>
		/// Options that apply to the series of this subchart. Null for no overrides.
		/// </summary>
		public ChartSeriesOptions SeriesOptions { get; set; }

		/// <summary>
		/// Options for the data labels. Null for no data labels.
		/// </summary>
		public TDataLabel DefaultLabel { get; set; }

		/// <summary>
		/// Returns <b>true</b> if the series of this subchart are stacked.
		/// </summary>
		public virtual bool IsStacked()
		{
			return false;
		}
	}
}
