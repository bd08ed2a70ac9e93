namespace FlexCel.Core
{
	/// <summary>
	/// Where the legend of a chart is docked. Values are the ones stored in the legend record of the file.
	/// </summary>
	public enum TChartLegendPlacement
	{
		/// <summary>
		/// At the bottom of the chart.
		/// </summary>
		Bottom = 0,

		/// <summary>
		/// At the top right corner of the chart.
		/// </summary>
		Corner = 1,

		/// <summary>
		/// At the top of the chart.
		/// </summary>
		Top = 2,

		/// <summary>
		/// At the right of the chart.
		/// </summary>
		Right = 3,

		/// <summary>
		/// At the left of the chart.
		/// </summary>
		Left = 4,

		/// <summary>
		/// Not docked: the legend is at its own position.
		/// </summary>
		NotDocked = 7
	}
}
