namespace FlexCel.Core
{
	/// <summary>
	/// The plot area of a chart: the area inside the axes.
	/// </summary>
	public class TChartPlotArea
	{
		/// <summary>
		/// Creates a plot area that is placed automatically.
		/// </summary>
		/// <param name="aChartFrameOptions">Border and fill of the plot area.</param>
		public TChartPlotArea(TChartFrameOptions aChartFrameOptions)
			: this(aChartFrameOptions, new TChartPlotAreaPosition(true, TChartRelativeRectangle.Automatic, TChartLayoutTarget.Inner, false), false)
		{
		}

		/// <summary>
		/// Creates a plot area.
		/// </summary>
		/// <param name="aChartFrameOptions">Border and fill of the plot area.</param>
		/// <param name="aPosition">Position of the plot area.</param>
		/// <param name="aLayoutAsExcel2003">True if the plot area is laid out as Excel 2003 did.</param>
		public TChartPlotArea(TChartFrameOptions aChartFrameOptions, TChartPlotAreaPosition aPosition, bool aLayoutAsExcel2003)
		{
			ChartFrameOptions = aChartFrameOptions;
			Position = aPosition;
			LayoutAsExcel2003 = aLayoutAsExcel2003;
		}

		/// <summary>Border and fill of the plot area.</summary>
		public TChartFrameOptions ChartFrameOptions { get; set; }

		/// <summary>Position of the plot area.</summary>
		public TChartPlotAreaPosition Position { get; set; }

		/// <summary>True if the plot area is laid out as Excel 2003 did.</summary>
		public bool LayoutAsExcel2003 { get; set; }

		/// <summary>
		/// The rectangle of the plot area: the one of <see cref="Position"/>, or an automatic one when there is no position or it is automatic.
		/// </summary>
		public TChartRelativeRectangle CalculatedPosition
		{
			get
			{
				if (Position == null || Position.IsAutomatic) return TChartRelativeRectangle.Automatic;
				return Position.Rectangle;
			}
		}
	}
}
