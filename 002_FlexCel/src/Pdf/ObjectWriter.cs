using System.Globalization;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes the start and end of the indirect objects of a PDF file, and the references to them.
	/// </summary>
	internal static class ObjectWriter
	{
		/// <summary>
		/// Starts the object <paramref name="objId"/>, and records where it starts for the cross reference table.
		/// </summary>
		internal static void BeginObj(PdfWriter writer, PdfStream stream, int objId)
		{
			writer.SetObjOffset(objId, stream.Position);
			PdfText.WriteLine(stream, string.Format(CultureInfo.InvariantCulture, PdfName.Map(TPdfToken.Obj), objId));
		}

		internal static void EndObj(PdfStream stream)
		{
			PdfText.WriteLine(stream, PdfName.Map(TPdfToken.EndObj));
		}

		/// <summary>
		/// Returns the text of a reference to the object <paramref name="objId"/>.
		/// </summary>
		internal static string GetReference(int objId)
		{
			return string.Format(CultureInfo.InvariantCulture, PdfName.Map(TPdfToken.CallObj), objId);
		}

		internal static void WriteReference(PdfStream stream, int objId)
		{
			PdfText.Write(stream, GetReference(objId));
		}
	}
}
