namespace FlexCel.Core
{
	/// <summary>
	/// The chart element that a text is attached to. Values are the ones stored in the object link records of the file.
	/// </summary>
	public enum TLinkOption
	{
		/// <summary>
		/// The title of the chart.
		/// </summary>
		ChartTitle = 1,

		/// <summary>
		/// The title of the value axis.
		/// </summary>
		YAxisTitle = 2,

		/// <summary>
		/// The title of the category axis.
		/// </summary>
		XAxisTitle = 3,

		/// <summary>
		/// A data label of a series or point.
		/// </summary>
		DataLabel = 4,

		/// <summary>
		/// The title of the series axis.
		/// </summary>
		ZAxisTitle = 7
	}
}
