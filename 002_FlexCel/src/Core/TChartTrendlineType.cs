namespace FlexCel.Core
{
	/// <summary>
	/// Kind of regression drawn by a trendline.
	/// </summary>
	public enum TChartTrendlineType
	{
		/// <summary>
		/// Exponential trendline.
		/// </summary>
		Exponential,

		/// <summary>
		/// Linear trendline.
		/// </summary>
		Linear,

		/// <summary>
		/// Logarithmic trendline.
		/// </summary>
		Logarithmic,

		/// <summary>
		/// Moving average of a number of periods.
		/// </summary>
		MovingAverage,

		/// <summary>
		/// Polynomial trendline of some order.
		/// </summary>
		Polynomial,

		/// <summary>
		/// Power trendline.
		/// </summary>
		Power
	}
}
