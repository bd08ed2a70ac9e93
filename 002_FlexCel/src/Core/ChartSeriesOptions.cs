namespace FlexCel.Core
{
	/// <summary>
	/// Formatting options of a series, or of one point of a series.
	/// </summary>
	public class ChartSeriesOptions
	{
		/// <summary>
		/// Creates the options of a series or point.
		/// </summary>
		/// <param name="aPointNumber">Point these options apply to (0 based), or -1 for the whole series.</param>
		/// <param name="aFillOptions">Fill. Null for the default.</param>
		/// <param name="aLineOptions">Line. Null for the default.</param>
		/// <param name="aMarkerOptions">Markers. Null for the default.</param>
		/// <param name="aPieOptions">Pie options. Null for the default.</param>
		/// <param name="aMiscOptions">Other options. Null for the default.</param>
		public ChartSeriesOptions(int aPointNumber, ChartSeriesFillOptions aFillOptions, ChartSeriesLineOptions aLineOptions, ChartSeriesMarkerOptions aMarkerOptions,
			ChartSeriesPieOptions aPieOptions, ChartSeriesMiscOptions aMiscOptions)
			: this(aPointNumber, aFillOptions, aLineOptions, aMarkerOptions, aPieOptions, aMiscOptions, false)
		{
		}

		/// <summary>
		/// Creates the options of a series or point.
		/// </summary>
		/// <param name="aPointNumber">Point these options apply to (0 based), or -1 for the whole series.</param>
		/// <param name="aFillOptions">Fill. Null for the default.</param>
		/// <param name="aLineOptions">Line. Null for the default.</param>
		/// <param name="aMarkerOptions">Markers. Null for the default.</param>
		/// <param name="aPieOptions">Pie options. Null for the default.</param>
		/// <param name="aMiscOptions">Other options. Null for the default.</param>
		/// <param name="aXlsxMode">True if the options come from (or go to) an xlsx file.</param>
		public ChartSeriesOptions(int aPointNumber, ChartSeriesFillOptions aFillOptions, ChartSeriesLineOptions aLineOptions, ChartSeriesMarkerOptions aMarkerOptions,
			ChartSeriesPieOptions aPieOptions, ChartSeriesMiscOptions aMiscOptions, bool aXlsxMode)
		{
			PointNumber = aPointNumber;
			FillOptions = aFillOptions;
			LineOptions = aLineOptions;
			MarkerOptions = aMarkerOptions;
			PieOptions = aPieOptions;
			MiscOptions = aMiscOptions;
			XlsxMode = aXlsxMode;
		}

		/// <summary>
		/// The options of a series or point as the xlsx chart series build them: the pie options come before the
		/// markers there.
		/// </summary>
		internal static ChartSeriesOptions BinaryRead(int aPointNumber, ChartSeriesFillOptions aFillOptions, ChartSeriesLineOptions aLineOptions,
			ChartSeriesPieOptions aPieOptions, ChartSeriesMarkerOptions aMarkerOptions, ChartSeriesMiscOptions aMiscOptions, bool aXlsxMode)
		{
			return new ChartSeriesOptions(aPointNumber, aFillOptions, aLineOptions, aMarkerOptions, aPieOptions, aMiscOptions, aXlsxMode);
		}

		/// <summary>
		/// Point these options apply to (0 based), or -1 for the whole series.
		/// </summary>
		public int PointNumber { get; set; }

		/// <summary>
		/// Fill of the series or point.
		/// </summary>
		public ChartSeriesFillOptions FillOptions { get; set; }

		/// <summary>
		/// Line of the series or point.
		/// </summary>
		public ChartSeriesLineOptions LineOptions { get; set; }

		/// <summary>
		/// Markers of the series or point.
		/// </summary>
		public ChartSeriesMarkerOptions MarkerOptions { get; set; }

		/// <summary>
		/// Pie options of the series or point.
		/// </summary>
		public ChartSeriesPieOptions PieOptions { get; set; }

		/// <summary>
		/// Other options of the series.
		/// </summary>
		public ChartSeriesMiscOptions MiscOptions { get; set; }

		/// <summary>
		/// Drawing options stored in the file that have no own property here.
		/// </summary>
		public TShapeOptionList ExtraOptions { get; set; }

		/// <summary>
		/// True if the options come from (or go to) an xlsx file.
		/// </summary>
		public bool XlsxMode { get; set; }
	}
}
