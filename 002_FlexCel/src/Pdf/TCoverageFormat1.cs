using System;

namespace FlexCel.Pdf
{
	/// <summary>
	/// An OpenType coverage table of format 1: the glyphs it covers, sorted by glyph id. The coverage index of
	/// a glyph is its position in the list.
	/// </summary>
	internal class TCoverageFormat1 : TCoverage
	{
		private ushort[] Glyphs;

		internal void SetGlyphCount(int glyphCount)
		{
			Glyphs = new ushort[glyphCount];
		}

		internal void SetGlyph(int index, ushort glyph)
		{
			Glyphs[index] = glyph;
		}

		#region TCoverage Members
		/// <summary>
		/// Returns the coverage index of the glyph, or -1 when the table does not cover it.
		/// </summary>
		public override int GetCoverageIndex(ushort glyph)
		{
			int id = Array.BinarySearch(Glyphs, glyph);
			if (id < 0) return -1;
			return id;
		}
		#endregion
	}
}
