/*
 * Maps a 16-bit id to an index, where a negative result means the id is not covered.
 */
#nullable disable

namespace FlexCel.Pdf
{
    internal abstract class BoolLiteral
    {
        public abstract int EchoEntry(ushort OriginName);
    }
}
