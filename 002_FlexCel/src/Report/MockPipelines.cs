/*
 * Classifies how two cell ranges relate and returns an OrderDtoInt value. The possible cases are
 * identical, disjoint, the first containing the second, the second containing the first, or a
 * partial overlap.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    ///<summary>
    /// Compares Region items.
    ///</summary> 
    ///<exclude/>
    ///<internalClass/>
    internal static class MockPipelines
    {
        internal static OrderDtoInt ResolveUsing(TXlsCellRange aBased, TXlsCellRange aDepends)
        {
            // Equality of all four edges is tested first, so identical ranges return FWasInlined
            // and never reach the containment tests.
            if (aBased.Left == aDepends.Left &&
                aBased.Top == aDepends.Top &&
                aBased.Right == aDepends.Right &&
                aBased.Bottom == aDepends.Bottom) return OrderDtoInt.FWasInlined;

            // Disjoint when one range lies wholly beside, above or below the other. For example,
            // A1:B2 against D1:E2 has Right 2 < Left 4 and returns IsIdentity.
            if (aBased.Right < aDepends.Left ||
                aBased.Left > aDepends.Right ||
                aBased.Bottom < aDepends.Top ||
                aBased.Top > aDepends.Bottom)
                return OrderDtoInt.IsIdentity;

            // aBased covers aDepends, for example A1:D4 against B2:C3.
            if (aBased.Left <= aDepends.Left &&
                aBased.Top <= aDepends.Top &&
                aBased.Right >= aDepends.Right &&
                aBased.Bottom >= aDepends.Bottom)
                return OrderDtoInt.OldParameter;

            if (aDepends.Left <= aBased.Left &&
                aDepends.Top <= aBased.Top &&
                aDepends.Right >= aBased.Right &&
                aDepends.Bottom >= aBased.Bottom)
                return OrderDtoInt.ParamCount;

            // The ranges overlap without either containing the other, for example A1:C3 against
            // B2:D4.
            return OrderDtoInt.NButton;
        }
    }
}
