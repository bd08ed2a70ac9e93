/*
 * Pairs two unsigned 16-bit values, each ranging from 0 to 65535.
 */
namespace FlexCel.Pdf
{
    internal struct HelpBuilder
    {
        public ushort ShouldHandle;
        public ushort Biography;
    }
}
