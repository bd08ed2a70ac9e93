namespace FlexCel.Core
{
	/// <summary>
	/// Weight of a line in a chart. Values are the ones stored in the line format record of the file.
	/// </summary>
	public enum TChartLineWeight
	{
		/// <summary>
		/// Hairline.
		/// </summary>
		Hair = -1,

		/// <summary>
		/// Single width line.
		/// </summary>
		Narrow = 0,

		/// <summary>
		/// Double width line.
		/// </summary>
		Medium = 1,

		/// <summary>
		/// Triple width line.
		/// </summary>
		Wide = 2
	}
}
