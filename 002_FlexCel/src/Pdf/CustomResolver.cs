/*
 * Resolves a ushort code to an int through a sorted table of OrderViewModel ranges: WhenStopped
 * sizes the table, TestEquals fills each slot, and ReadMetadata binary-searches it.
 */
using System;

namespace FlexCel.Pdf
{
	internal class CustomResolver : ImportExpr
	{
		private OrderViewModel[] LerpColors;
		public void WhenStopped(int orderViewModels)
		{
			LerpColors = new OrderViewModel[orderViewModels];
		}

		#region ImportExpr Members
		public override int ReadMetadata(ushort index)
		{
			OrderViewModel query = new OrderViewModel(index, index, 0);
			// DomainImplB treats a range that contains index as equal to this one-code query, so
			// the entries must be ascending and must not overlap.
			int protect = Array.BinarySearch(LerpColors, query, DomainImplB.Isflat32);

			// A miss gives -1, which the callers in DockGroup and DoublePoint reject with their
			// negative check.
			if (protect < 0) return -1;
			// A match means index is at least Frozen, so the result is never below ColumnsDefault.
			// Example: Frozen 10, FourthEventId 19 and ColumnsDefault 100 map index 12 to 102.
			checked {return LerpColors[protect].ColumnsDefault + index - LerpColors[protect].Frozen;}
		}
		#endregion
		internal void TestEquals(int i, ushort NumberOfFonts, ushort FirstIdForThisRange, ushort FirstTtfLocalFont)
		{
			LerpColors[i] = new OrderViewModel(NumberOfFonts, FirstIdForThisRange, FirstTtfLocalFont);
		}
	}
}
