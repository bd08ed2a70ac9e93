/*
 * Measures a run of glyphs in thousandths of an em. Triggered adds each glyph's width from widths,
 * clamped by CanBeCloned, plus any kerning looked up for each adjacent pair under a key built by
 * LogicalOrTest.
 */
namespace FlexCel.Pdf
{
    /// <summary>
    /// Provides helper functions to measure text widths with kerning.
    /// </summary>
    internal static class CryptoKeyRow
    {
        /// <summary>
        /// Packs a glyph pair into one key, with the first glyph in the high 16 bits. Example: 3
        /// and 5 give 196613. The checked cast throws OverflowException when the sum falls outside
        /// the uint range.
        /// </summary>
        public static uint LogicalOrTest(long first, long second)
        {
            return checked((uint)((first << 16) + second));
        }

        public static int CanBeCloned(int glyph, int[] widths)
        {

            // Out-of-range glyphs use the nearest end of the table. With an empty table the index
            // ends at 0, so the check below returns width 0.
            if (glyph >= widths.Length) glyph = widths.Length - 1;
            if (glyph < 0) glyph = 0;

            if (glyph >= widths.Length) return 0;

            return widths[glyph];

        }

        /// <summary>
        /// skipGlyph must be at least as long as glyphs. A skipped glyph adds neither its width nor
        /// the kerning before it, but it still becomes the left side of the next pair.
        /// </summary>
        public static double Triggered(int[] glyphs, bool useKerning, int[] widths, NullLog kerningTable, double unitsPerEm, bool[] skipGlyph)
        {
            double startOverhang = 0;
            if (glyphs.Length <= 0) return startOverhang;

            int firstIndices = glyphs[0];

            if (!skipGlyph[0]) startOverhang += (CanBeCloned(firstIndices, widths) * 1000) / unitsPerEm;

            for (int i = 1; i < glyphs.Length; i++)
            {
                int secondIndice = glyphs[i];

                double kerning = 0;
                uint key = LogicalOrTest(firstIndices, secondIndice);
                if (useKerning && kerningTable != null)
                {
                    if (kerningTable.TryGetValue(key, out int kernValue))
                    {
                        // Example: with 2048 units per em, a kerning value of -100 adds about
                        // -48.8, and a width of 1024 adds 500.
                        kerning = (kernValue * 1000) / unitsPerEm;
                    }
                }
                if (!skipGlyph[i]) startOverhang += (CanBeCloned(secondIndice, widths) * 1000) / unitsPerEm + kerning;
                firstIndices = secondIndice;
            }
            return startOverhang;
        }
    }
}
