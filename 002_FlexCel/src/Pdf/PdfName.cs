namespace FlexCel.Pdf
{
	/// <summary>
	/// The text of each <see cref="TPdfToken"/>, as <see cref="Output1"/> reads it from the embedded pdftokens resource.
	/// </summary>
	internal static class PdfName
	{
		/// <summary>
		/// Returns the PDF text of a token.
		/// </summary>
		internal static string Map(TPdfToken token)
		{
			return Output1.FullUrl(token);
		}
	}
}
