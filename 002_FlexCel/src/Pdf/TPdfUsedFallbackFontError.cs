using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Reported when a character is not in a font and a fallback font is used to draw it.
	/// </summary>
	public class TPdfUsedFallbackFontError : TFlexCelErrorInfo
	{
		private readonly string FFontName;
		private readonly string FFallbackFontName;

		/// <summary>
		/// Creates the error with its message.
		/// </summary>
		public TPdfUsedFallbackFontError(string aMessage, string aFontName, string aFallbackFontName) : base(FlexCelError.PdfUsedFallbackFont, aMessage)
		{
			FFontName = aFontName;
			FFallbackFontName = aFallbackFontName;
		}

		/// <summary>
		/// Name of the font that misses the character.
		/// </summary>
		public string FontName
		{
			get { return FFontName; }
		}

		/// <summary>
		/// Name of the fallback font that was used.
		/// </summary>
		public string FallbackFontName
		{
			get { return FFallbackFontName; }
		}
	}
}
