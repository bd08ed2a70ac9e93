namespace FlexCel.Core
{
	/// <summary>
	/// A font of a theme or of a text run of a drawing. The typeface can be a reference to a font of the theme:
	/// "+mj-lt" (major, latin), "+mn-lt" (minor, latin), and "-ea" or "-cs" for east asian or complex script.
	/// </summary>
	public partial class TThemeTextFont
	{
		/// <summary>
		/// Creates a font.
		/// </summary>
		public TThemeTextFont(string typeface, string panose, TPitchFamily pitchFamily, TFontCharSet charSet)
		{
			Typeface = typeface;
			Panose = panose;
			PitchFamily = pitchFamily;
			CharSet = charSet;
		}

		/// <summary>Name of the font, or a reference to a font of the theme.</summary>
		public string Typeface { get; }

		/// <summary>PANOSE classification of the font, as hexadecimal text.</summary>
		public string Panose { get; }

		/// <summary>Pitch and family.</summary>
		public TPitchFamily PitchFamily { get; }

		/// <summary>Character set.</summary>
		public TFontCharSet CharSet { get; }
	}
}
