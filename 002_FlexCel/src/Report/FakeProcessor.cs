/*
 * Classifies how two cell ranges relate: identical, disjoint, one containing the other, or partly
 * overlapping.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Some utilities to help the internal algorithm
	/// </summary>
	internal static class FakeProcessor
	{
		internal static LeafLabel BIDivide(TXlsCellRange targetRange, TXlsCellRange range2)
		{
			// Checked first because equal ranges would also pass both containment tests below.
			if (targetRange.Left == range2.Left && targetRange.Top == range2.Top && targetRange.Right == range2.Right && targetRange.Bottom == range2.Bottom)
				return LeafLabel.AspectCheckbox;

			// Bounds are inclusive, so ranges that share only an edge row or column count as
			// overlapping, not disjoint.
			if (targetRange.Right < range2.Left || targetRange.Left > range2.Right || targetRange.Bottom < range2.Top || targetRange.Top > range2.Bottom)
				return LeafLabel.Cancel;

			if (targetRange.Left <= range2.Left && targetRange.Top <= range2.Top && targetRange.Right >= range2.Right && targetRange.Bottom >= range2.Bottom)
				return LeafLabel.PageUp;

			if (range2.Left <= targetRange.Left && range2.Top <= targetRange.Top && range2.Right >= targetRange.Right && range2.Bottom >= targetRange.Bottom)
				return LeafLabel.Ptrtype;
		
			return LeafLabel.MemberRef;
		}
	}
}
