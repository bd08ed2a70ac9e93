/*
 * Classifies how two cell ranges relate: identical, disjoint, first containing second, second
 * containing first, or partly overlapping, with one StreamAcl value per case.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    static internal class SparkleBackend
    {
        internal static StreamAcl RunUndo(TXlsCellRange range1, TXlsCellRange range2)
        {
            if (range1.Left == range2.Left && range1.Top == range2.Top && range1.Right == range2.Right && range1.Bottom == range2.Bottom) return StreamAcl.AssemblyScope;
            if (range1.Right < range2.Left || range1.Left > range2.Right || range1.Bottom < range2.Top || range1.Top > range2.Bottom) return StreamAcl.Overloads;
            // Equality is tested first because identical ranges would also pass containment. A1:C3
            // against B2:C3 gives OutputStates.
            if (range1.Left <= range2.Left && range1.Top <= range2.Top && range1.Right >= range2.Right && range1.Bottom >= range2.Bottom) return StreamAcl.OutputStates;
            if (range2.Left <= range1.Left && range2.Top <= range1.Top && range2.Right >= range1.Right && range2.Bottom >= range1.Bottom) return StreamAcl.Objects;
            return StreamAcl.FnDo11;
        }
    }
}
