namespace FlexCel.Core
{
	/// <summary>
	/// How a coordinate of a chart layout is to be read.
	/// </summary>
	public enum TChartLayoutMode
	{
		/// <summary>
		/// The value is ignored and the position or size is automatic.
		/// </summary>
		Auto = 0,

		/// <summary>
		/// The value is a fraction of the chart size, relative to the default position.
		/// </summary>
		Factor = 1,

		/// <summary>
		/// The value is a fraction of the chart size, measured from the top left corner of the chart.
		/// </summary>
		Edge = 2
	}
}
