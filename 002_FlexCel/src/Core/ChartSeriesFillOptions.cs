using System.Drawing;

namespace FlexCel.Core
{
	/// <summary>
	/// Fill of a series or point in a chart.
	/// </summary>
	public class ChartSeriesFillOptions: ChartFillOptions
	{
		/// <summary>
		/// Creates the fill options of a series of an xlsx chart.
		/// </summary>
		/// <param name="aFill">Fill used for the series.</param>
		/// <param name="aInvertedFill">Fill used for negative values when <paramref name="aInvertNegativeValues"/> is true. Null for the default.</param>
		/// <param name="aAutomaticColors">If true, the colors are chosen automatically.</param>
		/// <param name="aInvertNegativeValues">If true, negative values use the inverted fill.</param>
		public ChartSeriesFillOptions(TShapeFill aFill, TShapeFill aInvertedFill, bool aAutomaticColors, bool aInvertNegativeValues)
			: base(aFill)
		{
			InvertedFill = aInvertedFill;
			AutomaticColors = aAutomaticColors;
			InvertNegativeValues = aInvertNegativeValues;
		}

		/// <summary>
		/// Creates the fill options of a series of an xls chart.
		/// </summary>
		/// <param name="aFgColor">Foreground color of the fill.</param>
		/// <param name="aBgColor">Background color of the fill.</param>
		/// <param name="aPattern">Pattern of the fill.</param>
		/// <param name="aAutomaticColors">If true, the colors are chosen automatically.</param>
		/// <param name="aInvertNegativeValues">If true, negative values are drawn with the colors swapped.</param>
		public ChartSeriesFillOptions(Color aFgColor, Color aBgColor, TChartPatternStyle aPattern, bool aAutomaticColors, bool aInvertNegativeValues)
			: base(aFgColor, aBgColor, aPattern)
		{
			AutomaticColors = aAutomaticColors;
			InvertNegativeValues = aInvertNegativeValues;
		}

		/// <summary>
		/// Creates the fill options of a series of an xls chart as its AREAFORMAT record keeps them:
		/// one colour, the pattern number (0 for no fill, 1 for solid) and the flags.
		/// </summary>
		/// <param name="aFgColor">Color of the fill.</param>
		/// <param name="aPattern">Pattern number of the fill.</param>
		/// <param name="aAutomaticColors">If true, the colors are chosen automatically.</param>
		/// <param name="aInvertNegativeValues">If true, negative values are drawn with the colors swapped.</param>
		public ChartSeriesFillOptions(Color aFgColor, int aPattern, bool aAutomaticColors, bool aInvertNegativeValues)
			: this(aFgColor, aFgColor, (TChartPatternStyle)aPattern, aAutomaticColors, aInvertNegativeValues)
		{
		}

		/// <summary>
		/// Fill used for negative values when <see cref="InvertNegativeValues"/> is true.
		/// </summary>
		public TShapeFill InvertedFill { get; set; }

		/// <summary>
		/// If true, the colors are chosen automatically.
		/// </summary>
		public bool AutomaticColors { get; set; }

		/// <summary>
		/// If true, negative values use the inverted fill.
		/// </summary>
		public bool InvertNegativeValues { get; set; }
	}
}
