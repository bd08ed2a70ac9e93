/*
 * Writes a two-byte record with id 95 whose body is 1 when the flag is true and 0 when it is
 * false.
 */
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal class _COR_IL_MAP : TFlagRecord
    {
        internal static void LayerPush(IXlsStreamWriter writer, bool value)
        {
            writer.MakeVariable(95, 2);
            if (value)
            {
                writer.ExpandNodes(1);
                return;
            }
            writer.ExpandNodes(0);
        }
    }
}
