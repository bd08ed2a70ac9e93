/*
 * TypedArraySeq implementation that always answers with the rectangle it was built with.
 * OutputJson1 ignores its arguments, and Successful leaves both ref rectangles unchanged.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class ReplDelegate : TypedArraySeq
    { 
        FlexCel.Core.TUIRectangle PtClip;
        public ReplDelegate(FlexCel.Core.TUIRectangle CallMethod)
        {
            PtClip = CallMethod;
        }
        public FlexCel.Core.TUIRectangle OutputJson1(FlexCel.Core.TXlsCellRange AggregateId, FlexCel.Core.TUIRectangle Command2, FlexCel.Core.TClientAnchor WideSpaceWidth)
        {
            return PtClip;
        }
        public void Successful(int TrueStatement, int StateStack, Entity3 Artist, SimpleFunction Collation, ref FlexCel.Core.TUIRectangle ItemsRemoved, ref FlexCel.Core.TUIRectangle RequestEmail)
        {
        }
    }
}
