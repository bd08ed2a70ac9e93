namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes text to a PDF stream.
	/// </summary>
	internal static class PdfText
	{
		internal static void Write(PdfStream stream, string text)
		{
			stream.Write(text);
		}

		/// <summary>
		/// Writes the text and a line feed.
		/// </summary>
		internal static void WriteLine(PdfStream stream, string text)
		{
			stream.Write(text);
			stream.Write("\n");
		}
	}
}
