/*
 * Writes an int as a two-byte record with id 12; the checked cast throws if the value is outside 0
 * to 65535.
 */
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal class ListAuto : TWordRecordWriter
    {
        internal static void FindProcedure(IXlsStreamWriter writer, int value)
        {
            writer.MakeVariable(12, 2);
            writer.ExpandNodes(checked((ushort)value));
        }
    }
}
