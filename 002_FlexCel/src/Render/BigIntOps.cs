/*
 * Interface for rendering helpers: one member computes a rectangle from a cell range, bounds and
 * anchor, and the other fills an outer and an inner rectangle by reference for a cell.
 */
namespace FlexCel.Render
{
    internal interface BigIntOps
    {
        FlexCel.Core.TUIRectangle PerformDown(FlexCel.Core.TXlsCellRange range, FlexCel.Core.TUIRectangle bounds, FlexCel.Core.TClientAnchor anchor);
        void ReadInt32(int row, int col, DerivedPerson person, ListExtensions mode, ref FlexCel.Core.TUIRectangle outerRect, ref FlexCel.Core.TUIRectangle innerRect);
    }
}
