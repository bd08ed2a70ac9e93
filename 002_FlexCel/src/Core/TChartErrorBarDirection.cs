namespace FlexCel.Core
{
	/// <summary>
	/// Direction of an error bar.
	/// </summary>
	public enum TChartErrorBarDirection
	{
		/// <summary>
		/// Error bars along the Y axis.
		/// </summary>
		Vertical,

		/// <summary>
		/// Error bars along the X axis.
		/// </summary>
		Horizontal
	}
}
