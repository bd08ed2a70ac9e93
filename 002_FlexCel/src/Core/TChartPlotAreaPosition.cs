namespace FlexCel.Core
{
	/// <summary>
	/// Position of the plot area of a chart.
	/// </summary>
	public class TChartPlotAreaPosition
	{
		/// <summary>
		/// Creates the position.
		/// </summary>
		/// <param name="aIsAutomatic">True if the plot area is placed automatically.</param>
		/// <param name="aRectangle">Position when not automatic.</param>
		/// <param name="aLayoutTarget">Which rectangle of the plot area <paramref name="aRectangle"/> describes.</param>
		/// <param name="aXlsxMode">True if the position is in the form of xlsx files.</param>
		public TChartPlotAreaPosition(bool aIsAutomatic, TChartRelativeRectangle aRectangle, TChartLayoutTarget aLayoutTarget, bool aXlsxMode)
		{
			IsAutomatic = aIsAutomatic;
			Rectangle = aRectangle;
			LayoutTarget = aLayoutTarget;
			XlsxMode = aXlsxMode;
		}

		/// <summary>True if the plot area is placed automatically.</summary>
		public bool IsAutomatic { get; set; }

		/// <summary>Position when not automatic.</summary>
		public TChartRelativeRectangle Rectangle { get; set; }

		/// <summary>Which rectangle of the plot area <see cref="Rectangle"/> describes.</summary>
		public TChartLayoutTarget LayoutTarget { get; set; }

		/// <summary>True if the position is in the form of xlsx files.</summary>
		public bool XlsxMode { get; set; }
	}
}
