namespace FlexCel.Core
{
	/// <summary>
	/// The parts of a theme.
	/// </summary>
	public class TThemeElements
	{
		/// <summary>
		/// Creates the parts of the standard theme.
		/// </summary>
		public TThemeElements()
		{
			FontScheme = new TThemeFontScheme();
		}

		/// <summary>The fonts of the theme.</summary>
		public TThemeFontScheme FontScheme { get; set; }
	}
}
