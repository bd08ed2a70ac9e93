/*
 * Writes the PDF file header: the version line, a fixed byte sequence, then the header comment
 * token.
 */
namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes the header of a PDF file.
	/// </summary>
	internal static class UrlHelpers
	{
		internal static void RenderZoomIn(OwinConstants pdf, TPdfVersion pdfVersion)
		{
			// The 1.6 header is chosen when ScopeCompleted is set or version v16 is requested;
			// otherwise the 1.4 header is used.
			if (pdf.ScopeCompleted || pdfVersion == TPdfVersion.v16)
				PolygonData.ToSteps(pdf, TPdfTokens.GetString(TPdfToken.Header16));
			else
				PolygonData.ToSteps(pdf, TPdfTokens.GetString(TPdfToken.Header14));

			byte[] blank = new byte[]{0x25, 0xE0, 0xE1, 0xE8, 0xE9, 0x0A, 0x25};

			pdf.AddAttributes(blank);
			ConcreteObject.KeySet(pdf, TPdfTokens.GetString(TPdfToken.HeaderComment));
		}


	}
}
