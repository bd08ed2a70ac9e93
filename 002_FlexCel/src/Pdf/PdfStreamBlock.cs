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

		/// <summary>
		/// Writes a stream's dictionary and the stream keyword; length is the object that will hold the byte count,
		/// written after the data.
		/// </summary>
		internal static void ParseArguments(PdfStream writer, int length, bool compress, TPdfToken[] keys, string[] values)
		{
			PdfDict.WriteStart(writer);
			PdfDict.WriteProp(writer, TPdfToken.LengthName, ObjectWriter.GetReference(length));
			if (keys != null)
			{
				for (int i = 0; i < keys.Length; i++)
				{
					PdfDict.WriteProp(writer, keys[i], values[i]);
				}
			}
			// The Flate filter entry is added only when the data will actually be compressed.
			if (compress)
			{
				ReadMapping(writer);
			}
			PdfDict.WriteEnd(writer);
			WriteStreamStart(writer);
		}

		internal static void ReadMapping(PdfStream writer)
		{
			PdfDict.WriteTokenProp(writer, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
		}
	}
}
