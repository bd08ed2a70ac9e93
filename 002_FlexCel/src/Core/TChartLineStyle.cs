namespace FlexCel.Core
{
	/// <summary>
	/// Pattern of a line in a chart. Values are the ones stored in the line format record of the file.
	/// </summary>
	public enum TChartLineStyle
	{
		/// <summary>
		/// Solid line.
		/// </summary>
		Solid = 0,

		/// <summary>
		/// Dashed line.
		/// </summary>
		Dash = 1,

		/// <summary>
		/// Dotted line.
		/// </summary>
		Dot = 2,

		/// <summary>
		/// Dash and dot.
		/// </summary>
		DashDot = 3,

		/// <summary>
		/// Dash, dot and dot.
		/// </summary>
		DashDotDot = 4,

		/// <summary>
		/// No line.
		/// </summary>
		None = 5,

		/// <summary>
		/// Dark gray pattern.
		/// </summary>
		DarkGray = 6,

		/// <summary>
		/// Medium gray pattern.
		/// </summary>
		MediumGray = 7,

		/// <summary>
		/// Light gray pattern.
		/// </summary>
		LightGray = 8
	}
}
