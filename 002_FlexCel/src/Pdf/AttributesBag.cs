/*
 * Measures a glyph run at 1000 units per em. Each glyph's advance width is looked up with index
 * clamping, scaled by 1000/unitsPerEm and summed, with optional kerning keyed on the packed
 * previous/current glyph pair.
 */
namespace FlexCel.Pdf
{
    internal static class AttributesBag
    {
        /// <summary>
        /// Packs a glyph pair into one key. For example, first=3 and second=5 give 3*65536+5 =
        /// 196613.
        /// </summary>
        public static uint TestAccess(long first, long second) { return (uint)((first << 16) + second); }

        public static int DispatchAction(int index, int[] widths)
        {
            // Out-of-range indices are clamped; an empty array yields 0.
            if (index >= widths.Length) index = widths.Length - 1;
            if (index < 0) index = 0;
            if (index >= widths.Length) return 0;
            return widths[index];
        }

        public static double GetUnixTime(int[] glyphs, bool useKerning, int[] widths, QiskitDriver kerningPairs, double unitsPerEm, bool[] ignored)
        {
            double ret = 0;
            if (glyphs.Length == 0) return ret;
            int lastGlyph = glyphs[0];
            if (!ignored[0]) ret += DispatchAction(lastGlyph, widths) * 1000.0 / unitsPerEm;
            for (int i = 1; i < glyphs.Length; i++)
            {
                int glyph = glyphs[i];
                double kern = 0;
                uint pairKey = TestAccess(lastGlyph, glyph);
                if (useKerning && kerningPairs != null && kerningPairs.ContainsKey(pairKey)) kern = kerningPairs[pairKey] * 1000.0 / unitsPerEm;
                // Ignored glyphs add neither width nor kerning, but they still become the left
                // glyph of the next pair.
                if (!ignored[i]) ret += DispatchAction(glyph, widths) * 1000.0 / unitsPerEm + kern;
                lastGlyph = glyph;
            }
            return ret;
        }

    }
}
