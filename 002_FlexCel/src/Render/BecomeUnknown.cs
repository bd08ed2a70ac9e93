/*
 * Plain holder of four point arrays, two flag arrays, a double and drop-bar settings, with no
 * behavior.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class BecomeUnknown
	{
		internal TPointF[] Pipeline;

		internal TPointF[] TfPos2;

		internal TPointF[] Index;

		internal TPointF[] MapRaw;

		internal bool[] CSByte;

		internal bool[] EqualityRole;

		internal double Bracket;

		internal TChartDropBars RunUpgrade;
	}
}
