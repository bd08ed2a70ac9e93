/*
 * Sums the advance width of a glyph sequence in thousandths of an em. Each width in font units is
 * scaled by 1000 / unitsPerEm, glyphs flagged in skipGlyph are left out, and when kerning is on
 * the value stored for each adjacent pair is added.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
	{
	internal static class FakeActions
		{
		public static uint BuildArc(long first, long second)
			{
			// Packs a glyph pair into one key, e.g. (3, 5) gives (3 << 16) + 5 = 196613.
			return (uint)((first << 16) + second);
			}


		public static int IsPluginLoaded(int i, int[] subSetArray)
			{
			// An index past the end clamps to the last entry and a negative one to 0; an empty
			// table yields 0.
			if (i >= subSetArray.Length) i = subSetArray.Length - 1;
			if (i < 0) i = 0;

			if (i >= subSetArray.Length) return 0;

			return subSetArray[i];
			}

		public static double ReadBlobIndex( int[] glyphs, bool useKerning, int[] widths, TKerningPairs kerningTable, double unitsPerEm, bool[] skipGlyph)
		{
			double Result = 0;
			if (glyphs.Length == 0) return Result;

			int previous = glyphs[0];
			if (!skipGlyph[0])
				Result += IsPluginLoaded(previous, widths) * 1000.0 / unitsPerEm;

			for (int i = 1; i< glyphs.Length; i++)
			{
				int idx = glyphs[i];
				double kernWidth = 0;

				uint kernKey = FakeActions.BuildArc(previous, idx);
				if (useKerning && kerningTable != null)
				{
					if (kerningTable.ContainsKey(kernKey))
						kernWidth = kerningTable[kernKey] * 1000.0 / unitsPerEm;
				}

				if (!skipGlyph[i])
					Result += IsPluginLoaded(idx, widths) * 1000.0 / unitsPerEm + kernWidth;
				previous = idx;
			}
			return Result;
		}
	}
	}
