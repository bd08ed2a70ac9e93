namespace FlexCel.Core
{
	public partial class TThemeElements
	{
		/// <summary>The colors of the theme.</summary>
		public TThemeColorScheme ColorScheme { get; set; }

		/// <summary>
		/// The format scheme of the theme (fills, lines, effects and background fills of its styles) as the XML of
		/// its fmtScheme element, kept as read so that it is written back unchanged; null when the theme was not
		/// read from a file (the writer then writes the one of the standard theme).
		/// </summary>
		internal string FormatSchemeXml;

		partial void CreateSchemes()
		{
			ColorScheme = new TThemeColorScheme();
		}

		partial void CopySchemes(TThemeElements copy)
		{
			copy.ColorScheme = ColorScheme == null ? null : ColorScheme.Clone();
			copy.FormatSchemeXml = FormatSchemeXml;
		}
	}
}
