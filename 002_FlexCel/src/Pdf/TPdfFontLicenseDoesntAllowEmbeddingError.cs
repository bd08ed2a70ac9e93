using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Reported when the license of a font does not allow embedding it in a PDF file.
	/// </summary>
	public class TPdfFontLicenseDoesntAllowEmbeddingError : TFlexCelErrorInfo
	{
		private readonly string FFontName;

		/// <summary>
		/// Creates the error with its message.
		/// </summary>
		public TPdfFontLicenseDoesntAllowEmbeddingError(string aMessage, string aFontName) : base(FlexCelError.PdfFontLicenseDoesntAllowEmbedding, aMessage)
		{
			FFontName = aFontName;
		}

		/// <summary>
		/// Name of the font.
		/// </summary>
		public string FontName
		{
			get { return FFontName; }
		}
	}
}
