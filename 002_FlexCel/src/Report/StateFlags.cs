/*
 * Classifies two cell ranges by comparing their four edges. The tests run in a fixed order and the
 * first match wins, so equal ranges are reported as such before either containment test runs.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	///<summary>
	/// Tells how two cell ranges intersect.
	///</summary>
	internal static class StateFlags
	{
		#region DCG Functions
        internal static BenchEngine ReadInt8(TXlsCellRange MaximumItems, TXlsCellRange IsNotId)
		{
            if (MaximumItems.Left == IsNotId.Left && MaximumItems.Top == IsNotId.Top && MaximumItems.Right == IsNotId.Right && MaximumItems.Bottom == IsNotId.Bottom)
				return BenchEngine.Openidnp;
            // Edges are inclusive: ranges that share only a border row or column are not disjoint,
            // so A1:B2 against B2:C3 falls through to the last result.
            if (MaximumItems.Right < IsNotId.Left || MaximumItems.Left > IsNotId.Right || MaximumItems.Bottom < IsNotId.Top || MaximumItems.Top > IsNotId.Bottom)
				return BenchEngine.IsLifted;
            // The test that the first range contains the second runs before the reverse test;
            // partial overlaps reach MockContext.
            if (MaximumItems.Left <= IsNotId.Left && MaximumItems.Top <= IsNotId.Top && MaximumItems.Right >= IsNotId.Right && MaximumItems.Bottom >= IsNotId.Bottom)
				return BenchEngine.TaskGeneric;
            if (IsNotId.Left <= MaximumItems.Left && IsNotId.Top <= MaximumItems.Top && IsNotId.Right >= MaximumItems.Right && IsNotId.Bottom >= MaximumItems.Bottom)
				return BenchEngine.Callbacks;

			return BenchEngine.MockContext;
        }    
		#endregion
	}

}
