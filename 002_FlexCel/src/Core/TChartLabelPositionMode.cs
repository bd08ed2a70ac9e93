namespace FlexCel.Core
{
	/// <summary>
	/// How the coordinates of a chart element position are measured. Values are the ones stored in the position record of the file.
	/// </summary>
	public enum TChartLabelPositionMode
	{
		/// <summary>
		/// Relative to the default position, in chart units.
		/// </summary>
		MDFX = 0,

		/// <summary>
		/// Absolute, in points.
		/// </summary>
		MDABS = 1,

		/// <summary>
		/// Relative to the parent element.
		/// </summary>
		MDPARENT = 2,

		/// <summary>
		/// Offset from the default position.
		/// </summary>
		MDKTH = 3,

		/// <summary>
		/// Relative to the chart, in 1/4000 parts of its size.
		/// </summary>
		MDCHART = 5
	}
}
