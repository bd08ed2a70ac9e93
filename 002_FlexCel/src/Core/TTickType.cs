namespace FlexCel.Core
{
	/// <summary>
	/// How the tick marks of an axis are drawn. Values are the ones stored in the tick record of the file.
	/// </summary>
	public enum TTickType
	{
		/// <summary>
		/// No tick marks.
		/// </summary>
		None = 0,

		/// <summary>
		/// Tick marks inside the plot area.
		/// </summary>
		Inside = 1,

		/// <summary>
		/// Tick marks outside the plot area.
		/// </summary>
		Outside = 2,

		/// <summary>
		/// Tick marks crossing the axis.
		/// </summary>
		Cross = 3
	}
}
