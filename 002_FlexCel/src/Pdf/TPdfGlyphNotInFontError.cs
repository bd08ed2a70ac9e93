using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Reported when a character is not in a font and no fallback font has it either.
	/// </summary>
	public class TPdfGlyphNotInFontError : TFlexCelErrorInfo
	{
		private readonly string FFontName;
		private readonly int FCharCode;

		/// <summary>
		/// Creates the error with its message.
		/// </summary>
		public TPdfGlyphNotInFontError(string aMessage, string aFontName, int aCharCode) : base(FlexCelError.PdfGlyphNotInFont, aMessage)
		{
			FFontName = aFontName;
			FCharCode = aCharCode;
		}

		/// <summary>
		/// Name of the font.
		/// </summary>
		public string FontName
		{
			get { return FFontName; }
		}

		/// <summary>
		/// Unicode code of the missing character.
		/// </summary>
		public int CharCode
		{
			get { return FCharCode; }
		}
	}
}
