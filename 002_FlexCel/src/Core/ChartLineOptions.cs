namespace FlexCel.Core
{
	/// <summary>
	/// A line in a chart, such as an axis, a gridline or the border of a frame.
	/// </summary>
	public class ChartLineOptions
	{
		/// <summary>
		/// Creates the line options.
		/// </summary>
		/// <param name="aLine">Line to draw. Null for the automatic line.</param>
		public ChartLineOptions(TShapeLine aLine)
		{
			Line = aLine;
		}

		/// <summary>
		/// Creates a solid line of one color, in the form of the line records of xls files.
		/// </summary>
		/// <param name="aColor">Color of the line.</param>
		/// <param name="aStyle">Pattern of the line. <see cref="TChartLineStyle.None"/> hides it.</param>
		/// <param name="aWidthInPoints">Width of the line in points.</param>
		public ChartLineOptions(TDrawingColor aColor, TChartLineStyle aStyle, double aWidthInPoints)
		{
			Line = new TShapeLine(aStyle != TChartLineStyle.None,
				new TLineStyle(new TSolidFill(aColor), (int)System.Math.Round(aWidthInPoints * 12700), null, null, null, GetDashing(aStyle), null, null, null, null));
		}

		private static TLineDashing? GetDashing(TChartLineStyle aStyle)
		{
			switch (aStyle)
			{
				case TChartLineStyle.Dash: return TLineDashing.LongDashGEL;
				case TChartLineStyle.Dot: return TLineDashing.DashSys;
				case TChartLineStyle.DashDot: return TLineDashing.LongDashDotGEL;
				case TChartLineStyle.DashDotDot: return TLineDashing.LongDashDotDotGEL;
				default: return TLineDashing.Solid;
			}
		}

		/// <summary>
		/// Line to draw. Null for the automatic line.
		/// </summary>
		public TShapeLine Line { get; set; }

		/// <summary>
		/// Returns a copy of this object. The line is copied too.
		/// </summary>
		public ChartLineOptions Clone()
		{
			return new ChartLineOptions(Line == null ? null : Line.Clone());
		}
	}
}
