namespace FlexCel.Core
{
	/// <summary>
	/// How empty cells are drawn in a chart. Values are the ones stored in the sheet properties record of the chart.
	/// </summary>
	public enum TPlotEmptyCells
	{
		/// <summary>
		/// Empty cells are not plotted, leaving gaps.
		/// </summary>
		NotPlotted = 0,

		/// <summary>
		/// Empty cells are plotted as zero.
		/// </summary>
		Zero = 1,

		/// <summary>
		/// Lines are joined over empty cells.
		/// </summary>
		Interpolated = 2
	}
}
