/*
 * Writes single bytes, byte ranges, little-endian 16-bit values and length-prefixed UTF-16LE
 * strings to a stream it is given but never disposes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;
internal class DailyCalendar
{
    [Borrower]
    internal Stream MinValue;

    internal DailyCalendar(Stream ShortValue)
    {
        MinValue = ShortValue;
    }
    internal void ElementSizeOf(byte AllowEmpty)
    {
        MinValue.WriteByte(AllowEmpty);
    }
    internal void GetUriString(byte[] Queues, int ServerUrl, int IsObsolete)
    {
        MinValue.Write(Queues, ServerUrl, IsObsolete);
    }
    internal void AddMoreTask(ushort ResultPaths)
    {
        // Low byte first: 0x1234 writes 34 then 12; the masks keep the checked casts from
        // throwing.
        MinValue.WriteByte(checked((byte)(ResultPaths & 0xFF)));
        MinValue.WriteByte(checked((byte)((ResultPaths >> 8) & 0xFF)));
    }

    internal void LayoutWidgets(string IsSealed)
    {
        byte[] Bytes = Encoding.Unicode.GetBytes(IsSealed);
        // The prefix counts UTF-16 code units, so "AB" writes 02 41 00 42 00. Past 255 units the
        // checked cast throws OverflowException before anything is written.
        MinValue.WriteByte(checked((byte)(Bytes.Length / 2)));
        MinValue.Write(Bytes, 0, Bytes.Length);
    }
    internal void TestPlugins(string DefaultToken)
    {
        byte[] Bytes = Encoding.Unicode.GetBytes(DefaultToken);
        // Same layout with a two-byte count, allowing up to 65535 units.
        AddMoreTask(checked((ushort)(Bytes.Length / 2)));
        MinValue.Write(Bytes, 0, Bytes.Length);
    }
}
