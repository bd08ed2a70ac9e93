namespace FlexCel.Core
{
	/// <summary>
	/// Shape of the ends of a line. The values are those of System.Drawing.Drawing2D.LineCap.
	/// </summary>
	public enum TLineCap
	{
		/// <summary>
		/// The line ends at its end point.
		/// </summary>
		Flat = 0,

		/// <summary>
		/// The line goes on for half its width past its end point.
		/// </summary>
		Square = 1,

		/// <summary>
		/// The line ends in a half circle.
		/// </summary>
		Round = 2
	}
}
