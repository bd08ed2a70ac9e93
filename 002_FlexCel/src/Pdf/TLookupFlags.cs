namespace FlexCel.Pdf
{
	/// <summary>
	/// The flags of an OpenType lookup that tell which glyphs it skips, as <see cref="TGdefTable"/> reads them
	/// against the class of each glyph.
	/// </summary>
	internal enum TLookupFlags
	{
		/// <summary>The text runs from right to left (cursive attachment).</summary>
		RightToLeft = 1,

		/// <summary>Base glyphs are skipped.</summary>
		IgnoreBaseGlyphs = 2,

		/// <summary>Ligatures are skipped.</summary>
		IgnoreLigatures = 4,

		/// <summary>Marks are skipped, so a mark finds the glyph it is attached to.</summary>
		IgnoreMarks = 8
	}
}
