using System.Drawing;

namespace FlexCel.Core
{
	/// <summary>
	/// A fill in a chart, such as the background of a frame.
	/// Fills of xlsx charts are held in <see cref="Fill"/>; fills of xls charts in <see cref="FgColor"/>, <see cref="BgColor"/> and <see cref="Pattern"/>.
	/// </summary>
	public class ChartFillOptions
	{
		/// <summary>
		/// Creates the options of a fill of an xlsx chart.
		/// </summary>
		/// <param name="aFill">Fill to use. Null for the automatic fill.</param>
		public ChartFillOptions(TShapeFill aFill)
		{
			Fill = aFill;
		}

		/// <summary>
		/// Creates the options of a fill of an xls chart.
		/// </summary>
		/// <param name="aFgColor">Foreground color of the fill.</param>
		/// <param name="aBgColor">Background color of the fill.</param>
		/// <param name="aPattern">Pattern of the fill.</param>
		public ChartFillOptions(Color aFgColor, Color aBgColor, TChartPatternStyle aPattern)
		{
			FgColor = aFgColor;
			BgColor = aBgColor;
			Pattern = aPattern;
			// The chart renderer draws Fill: no fill for the pattern None, else the foreground colour.
			Fill = aPattern == TChartPatternStyle.None ? new TShapeFill(false, new TNoFill()) : new TShapeFill(true, new TSolidFill((TUIColor)aFgColor));
		}

		/// <summary>
		/// Creates the options of a fill of an xls chart as its records keep it: one colour and the
		/// pattern number of the AREAFORMAT record (0 for no fill, 1 for a solid fill).
		/// </summary>
		/// <param name="aFgColor">Color of the fill.</param>
		/// <param name="aPattern">Pattern number of the fill.</param>
		public ChartFillOptions(Color aFgColor, int aPattern)
			: this(aFgColor, aFgColor, (TChartPatternStyle)aPattern)
		{
		}

		/// <summary>
		/// Fill to use (xlsx charts). Null for the automatic fill.
		/// </summary>
		public TShapeFill Fill { get; set; }

		/// <summary>
		/// Foreground color of the fill (xls charts).
		/// </summary>
		public Color FgColor { get; set; }

		/// <summary>
		/// Background color of the fill (xls charts).
		/// </summary>
		public Color BgColor { get; set; }

		/// <summary>
		/// Pattern of the fill (xls charts).
		/// </summary>
		public TChartPatternStyle Pattern { get; set; }

		/// <summary>
		/// Returns a copy of this object. The fill is copied too.
		/// </summary>
		public ChartFillOptions Clone()
		{
			ChartFillOptions Result = (ChartFillOptions)MemberwiseClone();
			if (Fill != null) Result.Fill = (TShapeFill)Fill.Clone();
			return Result;
		}
	}
}
