using System.Drawing;

namespace FlexCel.Core
{
	/// <summary>
	/// Line of a series or point in a chart.
	/// </summary>
	public class ChartSeriesLineOptions: ChartLineOptions
	{
		/// <summary>
		/// Creates the line options of a series of an xlsx chart.
		/// </summary>
		/// <param name="aLine">Line used for the series.</param>
		/// <param name="aAutomaticColors">If true, the colors are chosen automatically.</param>
		public ChartSeriesLineOptions(TShapeLine aLine, bool aAutomaticColors)
			: base(aLine)
		{
			AutomaticColors = aAutomaticColors;
		}

		/// <summary>
		/// Creates the line options of a series of an xls chart.
		/// </summary>
		/// <param name="aLineColor">Color of the line.</param>
		/// <param name="aStyle">Pattern of the line.</param>
		/// <param name="aLineWeight">Width of the line in points.</param>
		/// <param name="aAutomaticColors">If true, the colors are chosen automatically.</param>
		public ChartSeriesLineOptions(Color aLineColor, TChartLineStyle aStyle, double aLineWeight, bool aAutomaticColors)
			: base(aLineColor, aStyle, aLineWeight)
		{
			AutomaticColors = aAutomaticColors;
		}

		/// <summary>
		/// If true, the colors are chosen automatically.
		/// </summary>
		public bool AutomaticColors { get; set; }
	}
}
