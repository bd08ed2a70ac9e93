namespace FlexCel.Core
{
	/// <summary>
	/// A font of a theme or of a text run of a drawing. The typeface can be a reference to a font of the theme:
	/// "+mj-lt" (major, latin), "+mn-lt" (minor, latin), and "-ea" or "-cs" for east asian or complex script.
	/// </summary>
	public class TThemeTextFont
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

		/// <summary>
		/// Name of the font; a reference to a font of the theme is looked up in the theme of xls.
		/// </summary>
		public string TypefaceName(ExcelFile xls)
		{
			if (Typeface == null || !Typeface.StartsWith("+") || Typeface.Length < 4 || xls == null) return Typeface;
			TTheme theme = xls.GetThemeNoClone();
			if (theme == null || theme.Elements == null || theme.Elements.FontScheme == null) return Typeface;
			TThemeFont font = Typeface.StartsWith("+mj") ? theme.Elements.FontScheme.MajorFont : theme.Elements.FontScheme.MinorFont;
			if (font == null) return Typeface;
			TThemeTextFont result = Typeface.EndsWith("-ea") ? font.EastAsian : Typeface.EndsWith("-cs") ? font.ComplexScript : font.Latin;
			if (result == null || result.Typeface == null || result.Typeface.StartsWith("+")) return Typeface;
			return result.Typeface;
		}
	}
}
