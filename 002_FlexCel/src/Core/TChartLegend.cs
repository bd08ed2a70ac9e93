namespace FlexCel.Core
{
	/// <summary>
	/// The legend of a chart.
	/// </summary>
	public class TChartLegend
	{
		/// <summary>
		/// Creates a legend.
		/// </summary>
		/// <param name="aPlacement">Where the legend is docked.</param>
		/// <param name="aCanOverlapWithChart">If true, the legend can be drawn over the plot area.</param>
		/// <param name="aFrame">Border and fill of the legend.</param>
		/// <param name="aTextOptions">Font of the entries.</param>
		/// <param name="aPosition">Position of the legend.</param>
		/// <param name="aPositionZeroBased">Position set by the user. Null for the automatic one.</param>
		public TChartLegend(TChartLegendPos aPlacement, bool aCanOverlapWithChart, TChartFrameOptions aFrame, TChartTextOptions aTextOptions,
			TChartRelativeRectangle aPosition, TChartRelativeRectangle? aPositionZeroBased)
		{
			Placement = aPlacement;
			CanOverlapWithChart = aCanOverlapWithChart;
			Frame = aFrame;
			TextOptions = aTextOptions;
			Position = aPosition;
			PositionZeroBased = aPositionZeroBased;
		}

		/// <summary>Where the legend is docked.</summary>
		public TChartLegendPos Placement { get; set; }

		/// <summary>If true, the legend can be drawn over the plot area.</summary>
		public bool CanOverlapWithChart { get; set; }

		/// <summary>Border and fill of the legend.</summary>
		public TChartFrameOptions Frame { get; set; }

		/// <summary>Font of the entries.</summary>
		public TChartTextOptions TextOptions { get; set; }

		/// <summary>Position of the legend.</summary>
		public TChartRelativeRectangle Position { get; set; }

		/// <summary>Position set by the user. Null for the automatic one.</summary>
		public TChartRelativeRectangle? PositionZeroBased { get; set; }
	}
}
