/*
 * Holds point arrays, two flag arrays, one number and a borrowed drop-bars reference as plain
 * mutable fields, with no behavior of its own.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class AndMatcher
    {
        internal TPointF[] Temporary;
        internal TPointF[] ActualName;
        internal TPointF[] StdOutStream;
        internal TPointF[] InsertOrMerge;
        internal bool[] WButton;
        internal bool[] Percentile;
        internal double CryptoPassword;
        [Borrower]internal TChartDropBars SutProvider;
        public AndMatcher()
        {}
    }
}
