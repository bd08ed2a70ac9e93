using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// One entry of a chart legend while it is being laid out: its text, its measured size and the series (and point) it stands for.
	/// </summary>
	internal class ExcelRenderLegendEntry
	{
		/// <summary>Text of the entry.</summary>
		internal string TextString;

		/// <summary>Size of the entry (symbol and text), filled when the legend is measured.</summary>
		internal TUISize HeaderName;

		/// <summary>Series and point the entry stands for; the point is -1 when the entry is a whole series.</summary>
		internal readonly ComposedCast MessageList;

		/// <summary>
		/// Creates a legend entry.
		/// </summary>
		/// <param name="aText">Text of the entry.</param>
		/// <param name="aSeriesIndex">Series the entry stands for.</param>
		/// <param name="aPointIndex">Point the entry stands for, or -1 for the whole series.</param>
		internal ExcelRenderLegendEntry(string aText, int aSeriesIndex, int aPointIndex)
		{
			TextString = aText;
			MessageList = new ComposedCast(aSeriesIndex, aPointIndex);
		}
	}
}
