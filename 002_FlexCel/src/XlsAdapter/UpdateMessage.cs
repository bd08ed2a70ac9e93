/*
 * Writes a value clamped to 0..255 in two layouts. AcceptTypedRef emits entry 0x55 with a two-byte
 * body through PlainStylizer. IsFatRange writes byte 0x55 to a BlobHeapBuffer, then a zero word,
 * the value in the high byte of a word, and another zero word.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class UpdateMessage: ExistingArrays
    {
        internal static void AcceptTypedRef(PlainStylizer MovedItems, int FixedInstances)
        {
            // Clamping first means the checked cast below never throws; 300 becomes 255 and -4
            // becomes 0.
            if (FixedInstances > 0xFF) FixedInstances = 0xFF;
            if (FixedInstances < 0) FixedInstances = 0;
            MovedItems.InitAttributes((ushort)0x55, 0x2);
            MovedItems.MakeUsingScope(checked((ushort)FixedInstances));
        }
        internal static void IsFatRange(BlobHeapBuffer ShouldValidate, int TotalIndexSize)
        {
            ShouldValidate.IntValueConst(0x55);
            ShouldValidate.ResetBatch(0);
            if (TotalIndexSize > 0xFF) TotalIndexSize = 0xFF;
            if (TotalIndexSize < 0) TotalIndexSize = 0;
            // The value moves to the upper byte, so 3 is written as the word 0x0300.
            ShouldValidate.ResetBatch(checked((ushort)(TotalIndexSize << 8)));
            ShouldValidate.ResetBatch(0);
        }
    }
}
