/*
 * Writes the sheet calculation mode as a two-byte record with id 13; the checked cast throws if
 * the mode's numeric value is outside 0 to 65535.
 */
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal class CheckboxAuto : TWordRecordWriter
    {
        internal static void DestroyCore(IXlsStreamWriter writer, FlexCel.Core.TSheetCalcMode calcMode)
        {
            writer.MakeVariable(13, 2);
            writer.ExpandNodes(checked((ushort)(int)calcMode));
        }
    }
}
