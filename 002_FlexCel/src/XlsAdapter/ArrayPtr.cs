/*
 * Thin HexFixture subclass that passes its three constructor arguments unchanged to the base.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ArrayPtr: HexFixture 
    {
        internal ArrayPtr(int LowestSeqNo, byte[] AdjustDuration, BindingInit DocumentHeight)
            :base(LowestSeqNo, AdjustDuration, DocumentHeight) {}
    }
}
