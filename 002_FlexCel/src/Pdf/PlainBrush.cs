/*
 * Maps a value to its position in a UInt16 array. The array must be filled in ascending order, and
 * a missing value gives a negative BinarySearch result, which callers treat as no match.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System;
    #endregion

    #region Class PlainBrush

    internal class PlainBrush : AssignableExpr
    {
        private UInt16[] RouteInvoker;
        public void GetChain(int PathExample) { RouteInvoker = new UInt16[PathExample]; }
        public void JobsPaused(int NumberToLimit, UInt16 PreProperty) { RouteInvoker[NumberToLimit] = PreProperty; }

        public override int TestFreeze(UInt16 RawDocuments)
        {
            return Array.BinarySearch(RouteInvoker, RawDocuments);
        }
    }
    #endregion
}
