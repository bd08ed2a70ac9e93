namespace FlexCel.Core
{
	/// <summary>
	/// Shape of the corners where two lines meet. The values are those of System.Drawing.Drawing2D.LineJoin.
	/// </summary>
	public enum TLineJoin
	{
		/// <summary>
		/// Sharp corner, cut at the miter limit.
		/// </summary>
		Miter = 0,

		/// <summary>
		/// Corner cut diagonally.
		/// </summary>
		Bevel = 1,

		/// <summary>
		/// Rounded corner.
		/// </summary>
		Round = 2
	}
}
