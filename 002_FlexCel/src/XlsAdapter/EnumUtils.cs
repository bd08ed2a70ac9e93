/*
 * Writes a two-byte record with id 15 whose body is 1 when the flag is true and 0 when it is
 * false.
 */
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal class EnumUtils : TFlagRecord
    {
        internal static void ReadOffQueue(IXlsStreamWriter writer, bool value)
        {
            writer.MakeVariable(15, 2);
            if (value)
            {
                writer.ExpandNodes(1);
                return;
            }
            writer.ExpandNodes(0);
        }
    }
}
