/*
 * Single-flag record that either wraps given data or creates a blank two-byte body with no chain.
 */
namespace FlexCel.XlsAdapter
{
    internal class BuffersCursor : CustomProfile1
    {
        internal BuffersCursor(int TileWidth, byte[] Manufacture, TFormulaChain DisplayFlags)
            : base(TileWidth, Manufacture, DisplayFlags)
        {
        }

        internal BuffersCursor() : base(0x63, new byte[2], null)
        {         
        }
    }
}
