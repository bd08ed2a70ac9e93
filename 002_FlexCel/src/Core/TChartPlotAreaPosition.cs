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
		/// <param name="aRectangleStartsAtZero">True if the rectangle is measured from the top left corner of the chart (xlsx form), false if it is in the units of xls files.</param>
		public TChartPlotAreaPosition(bool aIsAutomatic, TChartRelativeRectangle aRectangle, TChartLayoutTarget aLayoutTarget, bool aRectangleStartsAtZero)
		{
			IsAutomatic = aIsAutomatic;
			Rectangle = aRectangle;
			LayoutTarget = aLayoutTarget;
			RectangleStartsAtZero = aRectangleStartsAtZero;
		}

		/// <summary>True if the plot area is placed automatically.</summary>
		public bool IsAutomatic { get; set; }

		/// <summary>Position when not automatic.</summary>
		public TChartRelativeRectangle Rectangle { get; set; }

		/// <summary>Which rectangle of the plot area <see cref="Rectangle"/> describes.</summary>
		public TChartLayoutTarget LayoutTarget { get; set; }

		/// <summary>True if the rectangle is measured from the top left corner of the chart (xlsx form), false if it is in the units of xls files.</summary>
		public bool RectangleStartsAtZero { get; set; }
	}
}
