namespace FlexCel.Core
{
	/// <summary>
	/// Holds the definitions, values and options of a series in a chart.
	/// </summary>
	public class ChartSeries
	{
		/// <summary>
		/// Creates an empty series.
		/// </summary>
		public ChartSeries()
		{
			Options = new TSeriesOptionsList();
			LegendOptions = new TLegendOptionsList();
		}

		/// <summary>
		/// Creates a series with the given definitions and values.
		/// </summary>
		/// <param name="aTitleDefinition">Formula for the title of the series.</param>
		/// <param name="aDataDefinition">Formula for the values of the series.</param>
		/// <param name="aCategoriesDefinition">Formula for the categories of the series.</param>
		/// <param name="aTitleValue">Value of the title.</param>
		/// <param name="aDataValues">Values of the series.</param>
		/// <param name="aCategoriesValues">Values of the categories.</param>
		/// <param name="aOptions">Options for the whole series (key -1) and for each point. Null for no options.</param>
		/// <param name="aLegendOptions">Options for the legend entries of the series. Null for none.</param>
		/// <param name="aChartOptionsIndex">Index of the subchart that holds the series.</param>
		/// <param name="aSeriesIndex">Index of the series in the chart.</param>
		/// <param name="aSeriesNumber">Number of the series, used for its default color.</param>
		public ChartSeries(string aTitleDefinition, string aDataDefinition, string aCategoriesDefinition, object aTitleValue, object[] aDataValues, object[] aCategoriesValues,
			TSeriesOptionsList aOptions, TLegendOptionsList aLegendOptions, int aChartOptionsIndex, int aSeriesIndex, int aSeriesNumber)
		{
			TitleDefinition = aTitleDefinition;
			DataDefinition = aDataDefinition;
			CategoriesDefinition = aCategoriesDefinition;
			TitleValue = aTitleValue;
			DataValues = aDataValues;
			CategoriesValues = aCategoriesValues;
			Options = aOptions ?? new TSeriesOptionsList();
			LegendOptions = aLegendOptions ?? new TLegendOptionsList();
			ChartOptionsIndex = aChartOptionsIndex;
			SeriesIndex = aSeriesIndex;
			SeriesNumber = aSeriesNumber;
		}

		/// <summary>
		/// Formula for the title of the series.
		/// </summary>
		public string TitleDefinition { get; set; }

		/// <summary>
		/// Formula for the values of the series.
		/// </summary>
		public string DataDefinition { get; set; }

		/// <summary>
		/// Formula for the categories of the series.
		/// </summary>
		public string CategoriesDefinition { get; set; }

		/// <summary>
		/// Value of the title.
		/// </summary>
		public object TitleValue { get; set; }

		/// <summary>
		/// Values of the series.
		/// </summary>
		public object[] DataValues { get; set; }

		/// <summary>
		/// Number formats of the values of the series.
		/// </summary>
		public string[] DataFormats { get; set; }

		/// <summary>
		/// True if the values come from hidden cells.
		/// </summary>
		public bool DataValuesHidden { get; set; }

		/// <summary>
		/// Values of the categories.
		/// </summary>
		public object[] CategoriesValues { get; set; }

		/// <summary>
		/// Number formats of the categories.
		/// </summary>
		public string[] CategoriesFormats { get; set; }

		/// <summary>
		/// Values of multi-level categories: one row for each category, one column for each level.
		/// </summary>
		public object[,] CategoriesValuesArray { get; set; }

		/// <summary>
		/// Number formats of <see cref="CategoriesValuesArray"/>.
		/// </summary>
		public string[,] CategoriesFormatsArray { get; set; }

		/// <summary>
		/// Options for the whole series (key -1) and for each point.
		/// </summary>
		public TSeriesOptionsList Options { get; set; }

		/// <summary>
		/// Options for the legend entries of the series.
		/// </summary>
		public TLegendOptionsList LegendOptions { get; set; }

		/// <summary>
		/// Index of the subchart that holds the series.
		/// </summary>
		public int ChartOptionsIndex { get; set; }

		/// <summary>
		/// Index of the series in the chart.
		/// </summary>
		public int SeriesIndex { get; set; }

		/// <summary>
		/// Number of the series, used for its default color.
		/// </summary>
		public int SeriesNumber { get; set; }

		/// <summary>
		/// Horizontal error bars. Null for none.
		/// </summary>
		public TChartErrorBars HorizontalErrorBars { get; set; }

		/// <summary>
		/// Vertical error bars. Null for none.
		/// </summary>
		public TChartErrorBars VerticalErrorBars { get; set; }
	}
}
