/*
 * Subclass of UnaryPixelOp that adds no members; its constructor passes all three arguments
 * straight to the base.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Render;
using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
    internal class FakeReadIndex : UnaryPixelOp
    {
        internal FakeReadIndex(int CallbackUri, byte[] SomeBoolean, PendingEvent UriFormatText)
            :
            base(CallbackUri, SomeBoolean, UriFormatText)
        {
        }
    }
}
