/*
 * Contract for computing a TUIRectangle from a cell range, a rectangle and an anchor, and for
 * adjusting two rectangles by reference.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal interface RecType
    {
        FlexCel.Core.TUIRectangle ComputeCtor(FlexCel.Core.TXlsCellRange Invoked, FlexCel.Core.TUIRectangle TokenManager, FlexCel.Core.TClientAnchor QueueLimit);
        void CharLeft(int Location, int OrderDate, KnownLayer IsOneInteger, BsonInt32 InnerScheduler, ref FlexCel.Core.TUIRectangle IsReplicaSet, ref FlexCel.Core.TUIRectangle ProgressSpeed);
    }
}
