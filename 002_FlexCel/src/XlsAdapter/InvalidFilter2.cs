/*
 * Read-only view over AccountStrings: KeyString returns the int from the inherited
 * RenderZoomIn(0), and the constructor only forwards its arguments.
 */
namespace FlexCel.XlsAdapter
{
    internal class InvalidFilter2 : AccountStrings
    {
        internal InvalidFilter2(int Issued, byte[] BinaryData, OptionValue AutoFlush)
            : base(Issued, BinaryData, AutoFlush)
        {
        }

        internal int KeyString
        {
            get
            {
                return RenderZoomIn(0);
            }
        }
    }
}
