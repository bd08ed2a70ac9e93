/*
 * Plain data holder: four point arrays, closed flags for pen and brush, a maximum distance and
 * drop-bar data.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class PutUserData
	{
		internal TPointF[] InitialPoints;
		internal TPointF[] BasePoints;
		internal TPointF[] BrushPoints;
		internal TPointF[] PenPoints;
        internal bool[] PenClosed;
		internal bool[] BrushClosed;
		internal double MaxDist;
		internal TChartDropBars Data;
	}
}
