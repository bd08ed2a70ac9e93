/*
 * Internal enumeration of five members, numbered 0 to 4 by default.
 */
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render
{
    internal enum IconBarMargin
    {
Setupv2, ThisSym, ContextMock1, EpochManager, SeqRange2
    }
}
