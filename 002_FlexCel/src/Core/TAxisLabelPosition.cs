namespace FlexCel.Core
{
	/// <summary>
	/// Where the labels of an axis are drawn. Values are the ones stored in the tick record of the file.
	/// </summary>
	public enum TAxisLabelPosition
	{
		/// <summary>
		/// No labels.
		/// </summary>
		None = 0,

		/// <summary>
		/// At the low end of the perpendicular axis.
		/// </summary>
		LowEnd = 1,

		/// <summary>
		/// At the high end of the perpendicular axis.
		/// </summary>
		HighEnd = 2,

		/// <summary>
		/// Next to the axis.
		/// </summary>
		NextToAxis = 3
	}
}
