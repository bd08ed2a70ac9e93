/*
 * Groups four point arrays, two bool arrays, a double and a TChartDropBars value into one plain
 * holder. It has no behavior of its own.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    class Associations
    {
		internal TPointF[] AlphaBlending;
		internal TPointF[] CharSetNotSpec;
		internal TPointF[] Descending;
		internal TPointF[] ReadBatchSize;
		internal bool[] Archive;
		internal bool[] Implementation;
		internal double TrueTypeFont;

		internal TChartDropBars VersionField;
    }
}
