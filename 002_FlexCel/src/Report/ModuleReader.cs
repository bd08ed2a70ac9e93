/*
 * Classifies how two cell ranges relate, treating all four bounds as inclusive.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal static class ModuleReader
    {

        internal static LessServices DoSend(TXlsCellRange StartDate, TXlsCellRange Ethnicity)
        {
            // Equality must be tested first, because equal ranges would also pass both containment
            // tests below.
            if (StartDate.Left == Ethnicity.Left && StartDate.Top == Ethnicity.Top && StartDate.Right == Ethnicity.Right && StartDate.Bottom == Ethnicity.Bottom) return LessServices.VerticalOffset;

            if (StartDate.Right < Ethnicity.Left || StartDate.Left > Ethnicity.Right || StartDate.Bottom < Ethnicity.Top || StartDate.Top > Ethnicity.Bottom)
                return LessServices.BeginNodeDict;

            // The first range containing the second gives IsCompleted: (1,1)-(5,5) against
            // (2,2)-(3,3). The reverse order gives IsEmpty, and ranges that only partly overlap
            // reach Pluralizer.
            if (StartDate.Left <= Ethnicity.Left && StartDate.Top <= Ethnicity.Top && StartDate.Right >= Ethnicity.Right && StartDate.Bottom >= Ethnicity.Bottom)
                return LessServices.IsCompleted;

            if (Ethnicity.Left <= StartDate.Left && Ethnicity.Top <= StartDate.Top && Ethnicity.Right >= StartDate.Right && Ethnicity.Bottom >= StartDate.Bottom)
                return LessServices.IsEmpty;

            return LessServices.Pluralizer;
        }
    }
}
