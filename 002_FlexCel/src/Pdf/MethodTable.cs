/*
 * Pairs a ushort range [SpanMap, RuleName] with a value, and orders such ranges so that
 * Array.BinarySearch can find the range that holds a single number.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal struct MethodTable
    {
        public ushort SpanMap; public ushort RuleName; public ushort BaseDate;
        public MethodTable(ushort RBraceToken, ushort CanAdd, ushort RequestOptions)
        {
            SpanMap = RBraceToken;
            RuleName = CanAdd;
            BaseDate = RequestOptions;
        }
    }

    internal class StateReport : System.Collections.Generic.IComparer<MethodTable>
    {
        #region IComparer<MethodTable> Members

        public int Compare(MethodTable MaxServerCount, MethodTable Continuation)
        {
            // Overlapping ranges compare equal. A probe (35,35,0) against [30,40] fails both tests
            // and gives 0, so the table must be sorted and have no overlaps.
            if (MaxServerCount.RuleName < Continuation.SpanMap) return -1;
            if (Continuation.RuleName < MaxServerCount.SpanMap) return 1;

            return 0;
        }

        #endregion

        #region Static

        public static StateReport CoreQueue = new StateReport();

        #endregion
    }
}
