/*
 * Internal interface: one method derives a rectangle from a range, rectangle and anchor; another
 * updates two rectangles by reference.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal interface MethodSpec
    {
        TUIRectangle IsUsingLine(TXlsCellRange FullUrl, TUIRectangle DbProvider, TClientAnchor UniqueKey);
        void TestMapSingle(int MaxRecursions, int NewScreenshot, DelayedEvents CurrentContext, BoolLiteral CodeValue1, ref TUIRectangle DropDatabase, ref TUIRectangle SkipFrames);
    }
}
