namespace FlexCel.Core
{
	/// <summary>
	/// Border and fill of a chart element, such as the chart area, the plot area or a label.
	/// </summary>
	public class TChartFrameOptions
	{
		/// <summary>
		/// Creates the frame options.
		/// </summary>
		/// <param name="aLineOptions">Border of the frame.</param>
		/// <param name="aFillOptions">Fill of the frame.</param>
		/// <param name="aRoundedCorners">True if the frame has rounded corners.</param>
		public TChartFrameOptions(ChartLineOptions aLineOptions, ChartFillOptions aFillOptions, bool aRoundedCorners)
			: this(aLineOptions, aFillOptions, null, aRoundedCorners)
		{
		}

		/// <summary>
		/// Creates the frame options.
		/// </summary>
		/// <param name="aLineOptions">Border of the frame.</param>
		/// <param name="aFillOptions">Fill of the frame.</param>
		/// <param name="aExtraOptions">Drawing options of the file that have no own property here.</param>
		/// <param name="aRoundedCorners">True if the frame has rounded corners.</param>
		public TChartFrameOptions(ChartLineOptions aLineOptions, ChartFillOptions aFillOptions, TShapeOptionList aExtraOptions, bool aRoundedCorners)
		{
			LineOptions = aLineOptions;
			FillOptions = aFillOptions;
			ExtraOptions = aExtraOptions;
			RoundedCorners = aRoundedCorners;
		}

		/// <summary>
		/// Border of the frame.
		/// </summary>
		public ChartLineOptions LineOptions { get; set; }

		/// <summary>
		/// Fill of the frame.
		/// </summary>
		public ChartFillOptions FillOptions { get; set; }

		/// <summary>
		/// Drawing options of the file that have no own property here.
		/// </summary>
		public TShapeOptionList ExtraOptions { get; set; }

		/// <summary>
		/// True if the frame has rounded corners.
		/// </summary>
		public bool RoundedCorners { get; set; }

		/// <summary>
		/// True if the frame comes from (or goes to) an xlsx file.
		/// </summary>
		public bool XlsxMode { get; set; }
	}
}
