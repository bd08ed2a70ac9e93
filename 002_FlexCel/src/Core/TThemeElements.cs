namespace FlexCel.Core
{
	/// <summary>
	/// The parts of a theme.
	/// </summary>
	public partial class TThemeElements
	{
		/// <summary>
		/// Creates the parts of the standard theme.
		/// </summary>
		public TThemeElements()
		{
			FontScheme = new TThemeFontScheme();
			CreateSchemes();
		}

		/// <summary>The fonts of the theme.</summary>
		public TThemeFontScheme FontScheme { get; set; }

		/// <summary>
		/// Returns a copy of the parts.
		/// </summary>
		internal TThemeElements Clone()
		{
			TThemeElements result = new TThemeElements();
			TThemeFontScheme fs = FontScheme;
			result.FontScheme = fs == null ? null : new TThemeFontScheme { Name = fs.Name, MajorFont = CloneFont(fs.MajorFont), MinorFont = CloneFont(fs.MinorFont) };
			CopySchemes(result);
			return result;
		}

		private static TThemeFont CloneFont(TThemeFont font)
		{
			if (font == null) return null;
			TThemeFont result = new TThemeFont(font.Latin, font.EastAsian, font.ComplexScript);
			result.ScriptFonts.AddRange(font.ScriptFonts);
			return result;
		}

		/// <summary>Sets the colour and format schemes of the standard theme (TThemeElements.Schemes.cs).</summary>
		partial void CreateSchemes();

		/// <summary>Copies the colour and format schemes into a copy of the parts (TThemeElements.Schemes.cs).</summary>
		partial void CopySchemes(TThemeElements copy);
	}
}
