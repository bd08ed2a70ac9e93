namespace FlexCel.Core
{
	/// <summary>
	/// Which bars of an error bar are drawn.
	/// </summary>
	public enum TChartErrorBarBarType
	{
		/// <summary>
		/// No bars.
		/// </summary>
		None = 0,

		/// <summary>
		/// Only the bar in the positive direction.
		/// </summary>
		Plus = 1,

		/// <summary>
		/// Only the bar in the negative direction.
		/// </summary>
		Minus = 2,

		/// <summary>
		/// Bars in both directions.
		/// </summary>
		Both = 3
	}
}
