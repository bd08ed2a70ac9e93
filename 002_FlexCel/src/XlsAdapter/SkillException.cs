/*
 * Record type that extracts a three-bit field from the value at offset 12.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class SkillException : TXlsRecord
    {
        internal SkillException(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
        {

        }

        internal int HitTestCore()
        {
            // Takes bits 3 to 5: a value of 0x2C (binary 101100) shifts to 101 and gives 5.
            return GenericEnum(12) >> 3 & 7;
        }
    }
}
