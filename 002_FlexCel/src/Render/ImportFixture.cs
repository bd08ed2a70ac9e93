/*
 * Declares two members: one returns a rectangle for a cell range, a rectangle and an anchor; the
 * other adjusts two rectangles passed by reference.
 */
namespace FlexCel.Render
{
    internal interface ImportFixture
    {   
        FlexCel.Core.TUIRectangle MoveThumb(FlexCel.Core.TXlsCellRange Arbiters, FlexCel.Core.TUIRectangle ServiceCtor, FlexCel.Core.TClientAnchor Flushes);
        void BeginMethod(int Hasher, int Columns, RuleBuilder ServerInstance, StubNode IsOnce, ref FlexCel.Core.TUIRectangle CommandTimeout, ref FlexCel.Core.TUIRectangle ListenPort);
    }
}
