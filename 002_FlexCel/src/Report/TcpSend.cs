/*
 * Classifies how a child range relates to a parent range: identical, disjoint, contained in the
 * parent, containing the parent, or partly overlapping.
 */
using FlexCel.Core;
#pragma warning disable 1591

namespace FlexCel.Report
{
    internal static class TcpSend
    {
        /// <summary>
        /// Gets the relative position of child with respect to parent.
        /// </summary>
        internal static HistoryManager GetTableNames(TXlsCellRange parent, TXlsCellRange child)
        {
            // Equality is tested first, because two equal ranges would also pass both containment
            // tests below.
            if (parent.Left == child.Left && parent.Top == child.Top && parent.Right == child.Right && parent.Bottom == child.Bottom) return HistoryManager.ExecuteFunc;
            if (parent.Right < child.Left || parent.Left > child.Right || parent.Bottom < child.Top || parent.Top > child.Bottom) return HistoryManager.LastStatus;

            if (parent.Left <= child.Left && parent.Top <= child.Top && parent.Right >= child.Right && parent.Bottom >= child.Bottom) return HistoryManager.IsDragging;
            if (child.Left <= parent.Left && child.Top <= parent.Top && child.Right >= parent.Right && child.Bottom >= parent.Bottom) return HistoryManager.WriteToStream;

            // Reached only for a partial overlap, for example parent (1,1)-(10,10) and child
            // (5,5)-(12,12).
            return HistoryManager.TokenComparer;
        }
    }
}
