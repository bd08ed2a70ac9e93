namespace FlexCel.Pdf
{
	/// <summary>
	/// Which fonts are replaced by the standard fonts that every PDF viewer has.
	/// </summary>
	public enum TFontMapping
	{
		/// <summary>The fonts that have a standard equivalent (Arial, Times New Roman, Courier New...) are replaced by it.</summary>
		ReplaceStandardFonts,

		/// <summary>Every font is replaced by the nearest standard font.</summary>
		ReplaceAllFonts,

		/// <summary>No font is replaced.</summary>
		DontReplaceFonts
	}
}
