using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A merged range and the width (or height) that its text needs; the autofit code collects
    /// these and spreads the size over the columns (or rows) of the range afterwards.
    /// </summary>
    internal class StuffView
    {
        internal readonly TXlsCellRange Range;
        internal readonly int Width;

        internal StuffView(TXlsCellRange aRange, int aWidth)
        {
            Range = aRange;
            Width = aWidth;
        }
    }
}
