using System.Drawing;

namespace FlexCel.Core
{
	/// <summary>
	/// A line in a chart, such as an axis, a gridline or the border of a frame.
	/// Lines of xlsx charts are held in <see cref="Line"/>; lines of xls charts in <see cref="LineColor"/>, <see cref="Style"/> and <see cref="LineWeight"/>.
	/// </summary>
	public class ChartLineOptions
	{
		/// <summary>
		/// Creates the options of a line of an xlsx chart.
		/// </summary>
		/// <param name="aLine">Line to draw. Null for the automatic line.</param>
		public ChartLineOptions(TShapeLine aLine)
		{
			Line = aLine;
			Style = TChartLineStyle.Solid;
			LineWeight = 1;
		}

		/// <summary>
		/// Creates the options of a line of an xls chart.
		/// </summary>
		/// <param name="aLineColor">Color of the line.</param>
		/// <param name="aStyle">Pattern of the line. <see cref="TChartLineStyle.None"/> hides it.</param>
		/// <param name="aLineWeight">Width of the line in points.</param>
		public ChartLineOptions(Color aLineColor, TChartLineStyle aStyle, double aLineWeight)
		{
			LineColor = aLineColor;
			Style = aStyle;
			LineWeight = aLineWeight;
		}

		/// <summary>
		/// Line to draw (xlsx charts). Null for the automatic line.
		/// </summary>
		public TShapeLine Line { get; set; }

		/// <summary>
		/// Color of the line (xls charts).
		/// </summary>
		public Color LineColor { get; set; }

		/// <summary>
		/// Pattern of the line (xls charts).
		/// </summary>
		public TChartLineStyle Style { get; set; }

		/// <summary>
		/// Width of the line in points (xls charts).
		/// </summary>
		public double LineWeight { get; set; }

		/// <summary>
		/// Returns a copy of this object. The line is copied too.
		/// </summary>
		public ChartLineOptions Clone()
		{
			ChartLineOptions Result = (ChartLineOptions)MemberwiseClone();
			if (Line != null) Result.Line = Line.Clone();
			return Result;
		}
	}
}
