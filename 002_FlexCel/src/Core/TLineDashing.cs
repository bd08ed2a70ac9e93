namespace FlexCel.Core
{
	/// <summary>
	/// Dash pattern of a line. The numbers are those the binary file format stores for the dashing of a line.
	/// </summary>
	public enum TLineDashing
	{
		/// <summary>
		/// A solid line.
		/// </summary>
		Solid = 0,

		/// <summary>
		/// Dashes as long as the line is wide.
		/// </summary>
		DashSys = 1,

		/// <summary>
		/// Dots as long as the line is wide.
		/// </summary>
		DotSys = 2,

		/// <summary>
		/// Dash, dot, with the dashes as long as the line is wide.
		/// </summary>
		DashDotSys = 3,

		/// <summary>
		/// Dash, dot, dot, with the dashes as long as the line is wide.
		/// </summary>
		DashDotDotSys = 4,

		/// <summary>
		/// Dots.
		/// </summary>
		DotGEL = 5,

		/// <summary>
		/// Dashes.
		/// </summary>
		DashGEL = 6,

		/// <summary>
		/// Long dashes.
		/// </summary>
		LongDashGEL = 7,

		/// <summary>
		/// Dash, dot.
		/// </summary>
		DashDotGEL = 8,

		/// <summary>
		/// Long dash, dot.
		/// </summary>
		LongDashDotGEL = 9,

		/// <summary>
		/// Long dash, dot, dot.
		/// </summary>
		LongDashDotDotGEL = 10
	}
}
