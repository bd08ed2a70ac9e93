namespace FlexCel.Core
{
	public partial struct TThemeTextFont
	{
		#region Theme references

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
			if (result.Typeface == null || result.Typeface.StartsWith("+")) return Typeface;
			return result.Typeface;
		}
		#endregion
	}
}
