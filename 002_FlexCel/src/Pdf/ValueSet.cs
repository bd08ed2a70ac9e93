/*
 * Measures a run of glyphs by summing their advance widths, with optional pair kerning, in units
 * of 1000 divided by scale.
 */
namespace FlexCel.Pdf
{
    internal static class ValueSet
    {
        /// <summary>
        /// Packs the pair with first in the high 16 bits: (3, 5) gives 0x30005.
        /// </summary>
        public static uint SetModuleProps(long first, long second)
        {
            return (uint)((first << 16) + second);
        }

        public static int AddBefore(int index, int[] values)
        {
            // Clamps the index into the array: index 10 with 4 widths reads widths[3]. An empty
            // array returns 0.
            if (index >= values.Length) index = values.Length - 1;
            if (index < 0) index = 0;
            if (index >= values.Length) return 0;
            return values[index];
        }

        public static double TestCNoId(int[] glyphs, bool useKerning, int[] widths, ActionLog kerning, double scale, bool[] skip)
        {
            double result = 0;
            if (glyphs.Length == 0)
                return result;

            int previous = glyphs[0];
            // Skipped glyphs add neither width nor kerning, yet still act as the previous glyph of
            // the next pair. skip must be at least as long as glyphs.
            if (!skip[0])
                result += AddBefore(previous, widths) * 1000d / scale;

            for (int i = 1; i < glyphs.Length; i++)
            {
                int current = glyphs[i];
                double kern = 0;
                uint pair = SetModuleProps(previous, current);
                if (useKerning && kerning != null && kerning.ContainsKey(pair)) kern = kerning[pair] * 1000d / scale;
                if (!skip[i]) result += AddBefore(current, widths) * 1000d / scale + kern;
                previous = current;
            }
            return result;
        }
    }
}
