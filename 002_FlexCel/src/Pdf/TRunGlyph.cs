namespace FlexCel.Pdf
{
	/// <summary>
	/// One glyph of the run that <see cref="TGlyphRun"/> shapes: the glyph id, and the characters of the text
	/// it stands for.
	/// </summary>
	internal struct TRunGlyph
	{
		/// <summary>
		/// The glyph id; substitutions replace it.
		/// </summary>
		internal ushort Glyph;

		/// <summary>
		/// The characters of the text behind the glyph (more than one for a ligature).
		/// </summary>
		internal readonly TCodePoints Chars;

		internal TRunGlyph(ushort glyph, TCodePoints chars)
		{
			Glyph = glyph;
			Chars = chars;
		}

		internal TRunGlyph(ushort glyph, int charPos)
			: this(glyph, new TCodePoints(charPos))
		{
		}
	}
}
