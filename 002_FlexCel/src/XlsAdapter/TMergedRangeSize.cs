using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A merged range and the width (or height) that its text needs; the autofit code collects
    /// these and spreads the size over the columns (or rows) of the range afterwards.
    /// </summary>
    internal class TMergedRangeSize
    {
        internal readonly TXlsCellRange Range;
        internal readonly int Width;

        internal TMergedRangeSize(TXlsCellRange aRange, int aWidth)
        {
            Range = aRange;
            Width = aWidth;
        }
    }
}
