namespace FlexCel.Core
{
	/// <summary>
	/// Which rectangle of the plot area a layout describes.
	/// </summary>
	public enum TChartLayoutTarget
	{
		/// <summary>
		/// The plot area without tick labels.
		/// </summary>
		Inner,

		/// <summary>
		/// The plot area including tick labels.
		/// </summary>
		Outer
	}
}
