using System.Globalization;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes the entries of a PDF dictionary, one a line.
	/// </summary>
	internal static class PdfDict
	{
		internal static void WriteStart(PdfStream stream)
		{
			PdfText.WriteLine(stream, PdfName.Map(TPdfToken.StartDictionary));
		}

		internal static void WriteEnd(PdfStream stream)
		{
			PdfText.WriteLine(stream, PdfName.Map(TPdfToken.EndDictionary));
		}

		/// <summary>
		/// Writes an entry whose value is already PDF text.
		/// </summary>
		internal static void WriteProp(PdfStream stream, TPdfToken key, string value)
		{
			PdfText.WriteLine(stream, PdfName.Map(key) + " " + value);
		}

		internal static void WriteIntProp(PdfStream stream, TPdfToken key, long value)
		{
			WriteProp(stream, key, value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Writes an entry whose value is another token, such as a name.
		/// </summary>
		internal static void WriteTokenProp(PdfStream stream, TPdfToken key, TPdfToken value)
		{
			string v = PdfName.Map(value);
			// A name starts with a slash, which separates it from the key by itself.
			if (v.Length > 0 && v[0] == '/') PdfText.WriteLine(stream, PdfName.Map(key) + v);
			else WriteProp(stream, key, v);
		}

		/// <summary>
		/// Writes a text value, as a PDF text string (UTF-16 with a byte order mark when it isn't ASCII).
		/// </summary>
		internal static void ScanGetter(PdfStream stream, TPdfToken key, string value)
		{
			WriteProp(stream, key, PdfWriter.TextString(value));
		}
	}
}
