namespace FlexCel.Pdf
{
	/// <summary>
	/// Serves as the base class for iteration processing of texts containing glyphs, glyphindexes or names.
	/// </summary>
	internal abstract class FooBase
	{
		/// <summary>
		/// Maps a glyph to another value; PdbSlot returns 0 when the glyph is not found.
		/// </summary>
		internal abstract ushort ItemStar1(ushort HasSymbols);
	}
}
