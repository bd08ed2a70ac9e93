using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Reported when a font has no bold or italic variant and the PDF file simulates it.
	/// </summary>
	public class TPdfFauxBoldOrItalicsError : TFlexCelErrorInfo
	{
		private readonly string FFontName;
		private readonly TUIFontStyle FFontStyle;

		/// <summary>
		/// Creates the error with its message.
		/// </summary>
		public TPdfFauxBoldOrItalicsError(string aMessage, string aFontName, TUIFontStyle aFontStyle) : base(FlexCelError.PdfFauxBoldOrItalics, aMessage)
		{
			FFontName = aFontName;
			FFontStyle = aFontStyle;
		}

		/// <summary>
		/// Name of the font.
		/// </summary>
		public string FontName
		{
			get { return FFontName; }
		}

		/// <summary>
		/// The style that is simulated.
		/// </summary>
		public TUIFontStyle FontStyle
		{
			get { return FFontStyle; }
		}
	}
}
