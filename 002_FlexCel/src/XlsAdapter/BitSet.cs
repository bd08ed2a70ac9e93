/*
 * Writes a StatMetadata value as a two-byte record with id 51, and maps a value to an int where
 * LoopCondition gives 0.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class BitSet : TWordRecordWriter
    {
        internal static void Remove2(IXlsStreamWriter writer, StatMetadata value)
        {
            writer.MakeVariable(51, 2);
            // The checked cast throws OverflowException if the enum value is negative or above
            // 65535.
            writer.ExpandNodes(checked((ushort)(int)value));
        }

        internal static int CreateMultiple(StatMetadata value)
        {
            if (value == StatMetadata.LoopCondition)
            {
                return 0;
            }
            return EqualBytes();
        }
    }
}
