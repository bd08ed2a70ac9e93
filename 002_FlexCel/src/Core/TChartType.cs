namespace FlexCel.Core
{
	/// <summary>
	/// Kinds of charts that a group of series (a subchart) can be drawn as.
	/// </summary>
	public enum TChartType
	{
		/// <summary>
		/// Area chart.
		/// </summary>
		Area,

		/// <summary>
		/// Bar or column chart.
		/// </summary>
		Bar,

		/// <summary>
		/// Line chart.
		/// </summary>
		Line,

		/// <summary>
		/// Pie or doughnut chart.
		/// </summary>
		Pie,

		/// <summary>
		/// Radar chart.
		/// </summary>
		Radar,

		/// <summary>
		/// Scatter (XY) chart.
		/// </summary>
		Scatter,

		/// <summary>
		/// Surface chart.
		/// </summary>
		Surface,

		/// <summary>
		/// Bubble chart.
		/// </summary>
		Bubble,

		/// <summary>
		/// Stock (high-low-close) chart.
		/// </summary>
		Stock,

		/// <summary>
		/// A chart type that is not recognized.
		/// </summary>
		Unknown
	}
}
