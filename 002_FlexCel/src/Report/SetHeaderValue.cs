/*
 * Classifies how two cell ranges relate: identical gives VerMinor, disjoint gives ClusterSizeCmd,
 * range1 containing range2 gives AnyString, range2 containing range1 gives ProcessedOuput, and a
 * partial overlap gives RowKey. The checks run in that order, so equal ranges never reach the
 * containment tests.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal static class SetHeaderValue
    {
        internal static MockMailTarget ReadBackward(TXlsCellRange range1, TXlsCellRange range2)
        {
            if (range1.Left == range2.Left && range1.Top == range2.Top && range1.Right == range2.Right && range1.Bottom == range2.Bottom) return MockMailTarget.VerMinor;

            if (range1.Right < range2.Left || range1.Left > range2.Right || range1.Bottom < range2.Top || range1.Top > range2.Bottom) return MockMailTarget.ClusterSizeCmd;

            if (range1.Left <= range2.Left && range1.Top <= range2.Top && range1.Right >= range2.Right && range1.Bottom >= range2.Bottom) return MockMailTarget.AnyString;

            if (range2.Left <= range1.Left && range2.Top <= range1.Top && range2.Right >= range1.Right && range2.Bottom >= range1.Bottom) return MockMailTarget.ProcessedOuput;

            return MockMailTarget.RowKey;
        }
    }
}
