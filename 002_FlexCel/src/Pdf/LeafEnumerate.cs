/*
 * Writes strings into the PDF output as bytes. Plain text goes out as ASCII, and ComputeStart
 * switches a whole string to UTF-16 big-endian with a byte-order mark if any character is above
 * 0x7F.
 */
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal abstract class LeafEnumerate
	{
        [Borrower]
		internal static readonly Encoding DwReserved0 = EncodingHelper.ASCII;

		protected LeafEnumerate()
		{
		}

        public static void TestUsername(Widget1 sw, string text)
		{
			byte[] buffer = DwReserved0.GetBytes(text);

            sw.GetNames(buffer);
		}

        public static void VisitChoice(Widget1 sw, string line)
		{
			TestUsername(sw, line + TPdfTokens.NewLine);
		}

        public static void ComputeStart(Widget1 sw, string text)
		{
			bool binary=false;
			for (int i=0; i<text.Length; i++)
			{
				// A single character above 0x7F is enough to encode the whole string as UTF-16.
				if (text[i]>0x7F)  binary=true;
			}

			WriteEncoded( sw, text, binary, "\uFEFF");
		}

        private static void WriteEncoded(Widget1 sw, string text, bool isBinary, string bom)
		{
			byte[] isot;
			if (isBinary) isot = Encoding.BigEndianUnicode.GetBytes(bom + text);
			else isot = DwReserved0.GetBytes(text);

			// Both encodings pass through RemoveAssembly.IsWindow before writing, so the bytes
			// written may differ from the raw encoding.
			byte[] buffer = RemoveAssembly.IsWindow(isot);

            sw.GetNames(buffer);
		}
	}
}
