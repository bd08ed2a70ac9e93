namespace FlexCel.Core
{
	/// <summary>
	/// How a radar chart is drawn.
	/// </summary>
	public enum TChartRadarStyle
	{
		/// <summary>
		/// Lines with no markers.
		/// </summary>
		Standard,

		/// <summary>
		/// Lines with markers.
		/// </summary>
		Marker,

		/// <summary>
		/// Filled areas.
		/// </summary>
		Filled
	}
}
