#pragma warning disable CS1591
using System.IO;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Writes values to a stream it does not own; nothing here flushes or closes it.
    /// </summary>
    internal class TPxlStream
    {
		[FlexCel.Core.Borrower]
		internal Stream RealmLabel;

		internal TPxlStream(Stream stream)
        {
            RealmLabel = stream;
		}

        internal void ChangeLinePart(byte value)
        {
            RealmLabel.WriteByte(value);
		}

        internal void DoBuildToolBar(byte[] buffer, int offset, int count)
        {
            RealmLabel.Write(buffer, offset, count);
		}

        /// <summary>
        /// Writes the low byte first, so 0x1234 becomes 0x34 then 0x12.
        /// </summary>
        internal void GetIsEnabled(ushort value)
        {
            RealmLabel.WriteByte((byte)(value & 0x00FF));
            RealmLabel.WriteByte((byte)((value & 0xFF00) >> 8));
		}

        /// <summary>
        /// Prefix counts UTF-16 code units, not bytes: "ab" writes 2 and then 4 bytes. Text over
        /// 255 units makes the checked cast throw before anything is written.
        /// </summary>
        internal void VisitPredicate(string text)
        {
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(text);
            RealmLabel.WriteByte(checked((byte)(bytes.Length / 2)));
            RealmLabel.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Same as VisitPredicate but with a 16-bit little-endian count, which allows up to 65535
		/// units before the cast throws.
		/// </summary>
		internal void FindCombiner(string text)
		{
			byte[] bytes = System.Text.Encoding.Unicode.GetBytes(text);
			GetIsEnabled(checked((ushort)(bytes.Length / 2)));
			RealmLabel.Write(bytes, 0, bytes.Length);
		}
    }
}
