using FlexCel.Core;

namespace FlexCel.Render
{
	#region PartialFilter
	/// <summary>
	/// All the computed data for a chart. This is pure data, and should not hold any references to the data objects (ChartSeries, etc) in any case.
	/// </summary>
	internal class PartialFilter
	{
        internal TPointF[] AssemblyScope;
        internal TPointF[] MembersByName;
        internal TPointF[] EsLeft;
        internal TPointF[] CatchBlocks;
        internal bool[] MyVidoop;
        internal bool[] GroupName;

        internal double Filenames;
        internal TChartDropBars Sha1Secret;
	}
	#endregion
}
