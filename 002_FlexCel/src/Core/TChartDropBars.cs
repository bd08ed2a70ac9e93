namespace FlexCel.Core
{
	/// <summary>
	/// Drop lines, high-low lines and up and down bars of a line or area chart.
	/// </summary>
	public class TChartDropBars
	{
		/// <summary>
		/// Creates the drop bars.
		/// </summary>
		/// <param name="aDropLines">Lines from each point down to the axis. Null for none.</param>
		/// <param name="aHiLoLines">Lines from the highest to the lowest value of each category. Null for none.</param>
		/// <param name="aUpBar">Bars drawn where the last series is above the first. Null for none.</param>
		/// <param name="aDownBar">Bars drawn where the last series is below the first. Null for none.</param>
		public TChartDropBars(ChartLineOptions aDropLines, ChartLineOptions aHiLoLines, TChartOneDropBar aUpBar, TChartOneDropBar aDownBar)
		{
			DropLines = aDropLines;
			HiLoLines = aHiLoLines;
			UpBar = aUpBar;
			DownBar = aDownBar;
		}

		/// <summary>
		/// Lines from each point down to the axis. Null for none.
		/// </summary>
		public ChartLineOptions DropLines { get; set; }

		/// <summary>
		/// Lines from the highest to the lowest value of each category. Null for none.
		/// </summary>
		public ChartLineOptions HiLoLines { get; set; }

		/// <summary>
		/// Bars drawn where the last series is above the first. Null for none.
		/// </summary>
		public TChartOneDropBar UpBar { get; set; }

		/// <summary>
		/// Bars drawn where the last series is below the first. Null for none.
		/// </summary>
		public TChartOneDropBar DownBar { get; set; }
	}
}
