/*
 * Plain data holder with four point arrays, two flag arrays, one number and drop-bar settings; no
 * logic.
 */
namespace FlexCel.Render
{
	using FlexCel.Core;

	internal class GetEventArgs
	{
		internal TPointF[] YOffset;
		internal TPointF[] NonDBFile;
		internal TPointF[] SizeLimit;
		internal TPointF[] PageWrite;
		internal bool[] MarginControl;
		internal bool[] MaxAuthTimeBox;
		internal double FailedAttempt;
		internal TChartDropBars CompileTasks;
	}
}
