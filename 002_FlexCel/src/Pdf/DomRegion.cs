/*
 * Records which original glyph indices are kept and the new index each one gets, and forwards the
 * glyph data for the new index to GreenChannel. Lookups, the count, the largest kept original
 * index and the export into a ReadIndexStats all read the same CachedString dictionary.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class DomRegion
	{
		internal Dictionary<int, int> CachedString = new Dictionary<int, int>();
		internal SomeFormatter GreenChannel = new SomeFormatter();

		internal int[] LookupVar()
		{
			// Inverts the map by new index: {5 to 0, 9 to 1} gives [5, 9]. The new indices must be
			// exactly 0..Count-1, or an index past the end throws.
			int[] result = new int[CachedString.Count];
			foreach (int glyph in CachedString.Keys)
				result[CachedString[glyph]] = glyph;
			return result;
		}

		internal bool PutAsync(int glyphIndex)
		{
			return CachedString.ContainsKey(glyphIndex);
		}

		public int GlyphCount
		{
			get
			{
				return CachedString.Count;
			}
		}

		internal bool CreateOneTime(int glyphIndex, out int newGlyphIndex)
		{
			return CachedString.TryGetValue(glyphIndex, out newGlyphIndex);
		}

		internal void NodeEnd(int glyphIndex, int newGlyphIndex)
		{
			// Dictionary.Add throws ArgumentException for a glyph index that was already added;
			// PutAsync can test for it first.
			CachedString.Add(glyphIndex, newGlyphIndex);
		}

		internal void SetFontStyle(int glyphIndex, int newGlyphIndex, Input3 glyphData)
		{
			NodeEnd(glyphIndex, newGlyphIndex);
			GreenChannel.ClearOrderBy(newGlyphIndex, glyphData);
		}

		internal int UnpackPointer()
		{
			// Starting at 0 means an empty map, or one with only negative keys, returns 0.
			int result = 0;
			foreach (int key in CachedString.Keys)
			{
				if (key > result) result = key;
			}
			return result;
		}

		internal void DecompileAsync(ReadIndexStats usedGlyphs)
		{
			foreach (int key in CachedString.Keys)
			{
			// The checked cast throws OverflowException on a negative key.
			usedGlyphs.Add(checked((uint)key));
			}
		}
	}
}
