/*
 * Writes raw bytes, little-endian 16-bit values and length-prefixed UTF-16 strings to a stream
 * that the caller supplies.
 */
#pragma warning disable CS1591
using System.IO;

namespace FlexCel.XlsAdapter
{
    internal class TPxlStream
    {
		[FlexCel.Core.Borrower]
		internal Stream OutStream;

		internal TPxlStream(Stream stream)
        {
            OutStream = stream;
		}

        internal void WriteByte(byte value)
        {
            OutStream.WriteByte(value);
		}

        internal void Write(byte[] buffer, int offset, int count)
        {
            OutStream.Write(buffer, offset, count);
		}

        /// <summary>
        /// The low byte goes first, so 0x1234 writes 0x34 and then 0x12.
        /// </summary>
        internal void WriteUInt16(ushort value)
        {
            OutStream.WriteByte((byte)(value & 0x00FF));
            OutStream.WriteByte((byte)((value & 0xFF00) >> 8));
		}

        internal void WriteString8(string text)
        {
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(text);
            // The prefix counts UTF-16 code units, which is bytes/2. "AB" writes 2 and then four
            // bytes. Past 255 units the checked cast throws before anything has been written.
            OutStream.WriteByte(checked((byte)(bytes.Length / 2)));
            OutStream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Same as WriteString8 but with a 16-bit little-endian count, which allows up to 65535
		/// units before the cast throws.
		/// </summary>
		internal void WriteString16(string text)
		{
			byte[] bytes = System.Text.Encoding.Unicode.GetBytes(text);
			WriteUInt16(checked((ushort)(bytes.Length / 2)));
			OutStream.Write(bytes, 0, bytes.Length);
		}
    }
}
