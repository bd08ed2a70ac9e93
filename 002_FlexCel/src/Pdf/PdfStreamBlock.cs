namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes the keywords around the data of a PDF stream object.
	/// </summary>
	internal static class PdfStreamBlock
	{
		internal static void WriteStreamStart(PdfStream stream)
		{
			PdfText.WriteLine(stream, PdfName.Map(TPdfToken.Stream));
		}

		internal static void WriteStreamEnd(PdfStream stream)
		{
			// The line feed ends the data; it is not counted in the length of the stream.
			PdfText.WriteLine(stream, string.Empty);
			PdfText.WriteLine(stream, PdfName.Map(TPdfToken.EndStream));
		}
	}
}
