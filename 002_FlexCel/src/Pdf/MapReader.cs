/*
 * Measures a run of glyph indices in 1000-based text units, adding pair kerning looked up by a
 * packed key.
 */
namespace FlexCel.Pdf
{
    static class MapReader
    {        
        /// <summary>
        /// Packs a glyph pair into one key. For example, 1 and 2 give 65538. checked throws if the
        /// result does not fit a uint.
        /// </summary>
        public static uint Support(long first, long second)
        {
            return checked((uint)((first << 16) + second));
        }

        /// <summary>
        /// Clamps the index into the array, so out-of-range glyphs use the last or first width. An
        /// empty array gives 0.
        /// </summary>
        static public int PEVerify(int index, int[] values)
        {
            if (index >= values.Length) index = values.Length - 1;
            if (index < 0) index = 0;
            
            if (index >= values.Length) return 0;
            return values[index];
        }

        /// <summary>
        /// Each width is scaled by 1000/divisor. For example, width 500 with divisor 2048 gives
        /// about 244.1.
        /// </summary>
        public static double AddKey(int[] chars, bool useKerning, int[] widths, ProcessRunner kerning, double divisor, bool[] ignored)
        {
            double result = 0;
            if (chars.Length == 0) return result;
            int num = chars[0];

            if (!ignored[0])
                result += PEVerify(num, widths) * 1000d / divisor;
            
            for (int i = 1; i < chars.Length; i++)
            {
                int num_found = chars[i];
                double weight = 0;                                
                uint key = Support(num, num_found);
                if (useKerning && kerning != null && kerning.ContainsKey(key))
                    weight = kerning[key] * 1000d / divisor;
                
                // An ignored glyph adds neither its width nor the kerning before it, but it still
                // becomes the left side of the next pair.
                if (!ignored[i])
                    result += PEVerify(num_found, widths) * 1000d / divisor + weight;
                

                num = num_found;
            }

            return result;
        }
    }
}
