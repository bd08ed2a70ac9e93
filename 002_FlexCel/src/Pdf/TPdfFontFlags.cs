namespace FlexCel.Pdf
{
	/// <summary>
	/// Flags of a PDF font descriptor (/Flags).
	/// </summary>
	[System.Flags]
	internal enum TPdfFontFlags
	{
		/// <summary>All glyphs have the same width.</summary>
		FixedPitch = 0x1,

		/// <summary>Glyphs have serifs.</summary>
		Serif = 0x2,

		/// <summary>Glyphs outside the standard latin set.</summary>
		Symbolic = 0x4,

		/// <summary>Glyphs look like handwriting.</summary>
		Script = 0x8,

		/// <summary>Only glyphs of the standard latin set.</summary>
		Nonsymbolic = 0x20,

		/// <summary>Glyphs are slanted.</summary>
		Italic = 0x40,

		/// <summary>Glyphs are drawn bold at small sizes.</summary>
		ForceBold = 0x40000,

		/// <summary>The bold bit under the name the style readers use (ForceBold).</summary>
		Bold = ForceBold,

		/// <summary>The bold bit under the name the font-collection reader uses (ForceBold).</summary>
		FontBold = ForceBold,

		/// <summary>The italic bit under the name the font-collection reader uses (Italic).</summary>
		FontItalic = Italic
	}
}
