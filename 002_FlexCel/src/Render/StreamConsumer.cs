/*
 * Internal interface with two methods: one returns a TUIRectangle given a cell range, a rectangle
 * and a client anchor; the other takes two rectangles by reference.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal interface StreamConsumer
    {
        TUIRectangle IsValueClass(TXlsCellRange StateReason, TUIRectangle VersionFile, TClientAnchor ProvenancePath);

        void DoExecuteAsGet(int KeyType, int InPath, ParameterUtils ResponseNonce, TraceLog SmallInteger, ref TUIRectangle CurrentTool, ref TUIRectangle OnSerialized);
    }
}
