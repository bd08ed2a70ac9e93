namespace FlexCel.Core
{
	/// <summary>
	/// Dash pattern of a pen. The first five have the values of System.Drawing.Drawing2D.DashStyle; the others are drawn with a custom pattern.
	/// </summary>
	public enum TUIDashStyle
	{
		/// <summary>
		/// A solid line.
		/// </summary>
		Solid = 0,

		/// <summary>
		/// Dashes.
		/// </summary>
		Dash = 1,

		/// <summary>
		/// Dots.
		/// </summary>
		Dot = 2,

		/// <summary>
		/// Dash, dot.
		/// </summary>
		DashDot = 3,

		/// <summary>
		/// Dash, dot, dot.
		/// </summary>
		DashDotDot = 4,

		/// <summary>
		/// Short dashes.
		/// </summary>
		SmallDash = 6,

		/// <summary>
		/// Long dashes.
		/// </summary>
		LongDash = 7,

		/// <summary>
		/// Long dash, dot.
		/// </summary>
		LongDashDot = 8,

		/// <summary>
		/// Long dash, dot, dot.
		/// </summary>
		LongDashDotDot = 9
	}
}
