namespace FlexCel.Core
{
	/// <summary>
	/// Side of the plot area where an axis is drawn.
	/// </summary>
	public enum TChartAxisPos
	{
		/// <summary>
		/// At the left.
		/// </summary>
		Left,

		/// <summary>
		/// At the right.
		/// </summary>
		Right,

		/// <summary>
		/// At the top.
		/// </summary>
		Top,

		/// <summary>
		/// At the bottom.
		/// </summary>
		Bottom
	}
}
