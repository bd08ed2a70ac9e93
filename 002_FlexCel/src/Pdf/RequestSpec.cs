namespace FlexCel.Pdf
{
	/// <summary>
	/// One glyph of the run that <see cref="TGlyphRun"/> shapes: the glyph id, and the characters of the text
	/// it stands for.
	/// </summary>
	internal struct RequestSpec
	{
		/// <summary>
		/// The glyph id; substitutions replace it.
		/// </summary>
		internal ushort ConstantValue;

		/// <summary>
		/// The characters of the text behind the glyph (more than one for a ligature).
		/// </summary>
		internal readonly TimeReporter ForceOneLine;

		internal RequestSpec(ushort glyph, TimeReporter chars)
		{
			ConstantValue = glyph;
			ForceOneLine = chars;
		}

		internal RequestSpec(ushort glyph, int charPos)
			: this(glyph, new TimeReporter(charPos))
		{
		}
	}
}
