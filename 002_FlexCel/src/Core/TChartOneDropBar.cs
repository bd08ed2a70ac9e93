namespace FlexCel.Core
{
	/// <summary>
	/// The up or the down bars of a line chart.
	/// </summary>
	public class TChartOneDropBar
	{
		/// <summary>
		/// Creates the bar options.
		/// </summary>
		/// <param name="aFrame">Border and fill of the bars.</param>
		/// <param name="aGapWidth">Gap between bars, in percent of the bar width.</param>
		public TChartOneDropBar(TChartFrameOptions aFrame, int aGapWidth)
		{
			Frame = aFrame;
			GapWidth = aGapWidth;
		}

		/// <summary>
		/// Border and fill of the bars.
		/// </summary>
		public TChartFrameOptions Frame { get; set; }

		/// <summary>
		/// Gap between bars, in percent of the bar width.
		/// </summary>
		public int GapWidth { get; set; }
	}
}
