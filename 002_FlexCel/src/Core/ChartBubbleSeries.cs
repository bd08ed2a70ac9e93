namespace FlexCel.Core
{
	/// <summary>
	/// Holds the sizes of the bubbles of a series in a bubble chart. The rest of the series is a <see cref="ChartSeries"/>.
	/// </summary>
	public class ChartBubbleSeries
	{
		/// <summary>
		/// Creates an empty bubble series.
		/// </summary>
		public ChartBubbleSeries()
		{
		}

		/// <summary>
		/// Formula for the sizes of the bubbles.
		/// </summary>
		public string DataDefinition { get; set; }

		/// <summary>
		/// Sizes of the bubbles.
		/// </summary>
		public object[] DataValues { get; set; }

		/// <summary>
		/// Number formats of the sizes.
		/// </summary>
		public string[] DataFormats { get; set; }

		/// <summary>
		/// True if the sizes come from hidden cells.
		/// </summary>
		public bool DataValuesHidden { get; set; }
	}
}
