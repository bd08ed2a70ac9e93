namespace FlexCel.Pdf
{
	/// <summary>
	/// Which fonts are embedded in the PDF file.
	/// </summary>
	public enum TFontEmbed
	{
		/// <summary>Every font is embedded.</summary>
		Embed,

		/// <summary>No font is embedded, unless the PDF type requires it.</summary>
		DontEmbed,

		/// <summary>Only symbol fonts are embedded.</summary>
		OnlySymbolFonts
	}
}
