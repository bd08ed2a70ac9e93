using System.Collections.Generic;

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

		/// <summary>
		/// The fonts for other scripts (the font elements of a theme file): each script name (Jpan, Hang, Arab, ...)
		/// with its typeface, in the order of the file.
		/// </summary>
		internal readonly List<KeyValuePair<string, string>> ScriptFonts = new List<KeyValuePair<string, string>>();
	}
}
