namespace FlexCel.Pdf
{
	/// <summary>
	/// Whether an embedded font holds only the glyphs that the file uses or the whole font.
	/// </summary>
	public enum TFontSubset
	{
		/// <summary>Only the glyphs that are used are embedded.</summary>
		Subset,

		/// <summary>The whole font is embedded.</summary>
		DontSubset
	}
}
