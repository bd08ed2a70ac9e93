/*
 * Writes one entry with identifier 0x99 and a declared size of 2 through InitAttributes, then
 * writes the value as 16 bits.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class DbReference: ExistingArrays
    {
        internal static void CheckReshow(PlainStylizer ParsedOperator, int Assistant)
        {
            ParsedOperator.InitAttributes(0x99, 0x2);
            // The checked cast throws for values outside 0 to 65535.
            ParsedOperator.MakeUsingScope(checked((ushort)Assistant));
        }
    }
}
