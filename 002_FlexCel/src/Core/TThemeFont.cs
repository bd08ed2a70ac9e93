namespace FlexCel.Core
{
	/// <summary>
	/// A font of the font scheme of a theme, for each kind of script.
	/// </summary>
	public class TThemeFont
	{
		/// <summary>
		/// Creates a font of the scheme.
		/// </summary>
		public TThemeFont(TThemeTextFont latin, TThemeTextFont eastAsian, TThemeTextFont complexScript)
		{
			Latin = latin;
			EastAsian = eastAsian;
			ComplexScript = complexScript;
		}

		/// <summary>Font for latin text.</summary>
		public TThemeTextFont Latin { get; set; }

		/// <summary>Font for east asian text.</summary>
		public TThemeTextFont EastAsian { get; set; }

		/// <summary>Font for complex scripts.</summary>
		public TThemeTextFont ComplexScript { get; set; }
	}
}
