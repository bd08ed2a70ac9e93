/*
 * Helpers that add up a scaled total for a sequence of indices. Each index looks up a value in a
 * table, and an optional pair table adds a correction for each neighbouring pair.
 */
namespace FlexCel.Pdf
{
    internal static class GameObject
    {
        /// <summary>
        /// Packs two values into one key as first * 65536 + second; for 65 and 66 the key is
        /// 4259906.
        /// </summary>
        public static uint IsInsert(long CausedBy, long CastTypeToken)
        {
            return (uint)((CausedBy << 16) + CastTypeToken);
        }

        /// <summary>
        /// Clamps the index into the array: past the end gives the last element, negative gives the
        /// first, and an empty array gives 0.
        /// </summary>
        public static int IsComImport(int HandlerType, int[] ElementMethod)
        {
            if (HandlerType >= ElementMethod.Length) HandlerType = ElementMethod.Length - 1;
            if (HandlerType < 0) HandlerType = 0;

            if (HandlerType >= ElementMethod.Length) return 0;
            return ElementMethod[HandlerType];
        }

        /// <summary>
        /// Each entry whose FoldersPath flag is false adds its table value times 1000 /
        /// MethodFlags. With IsArray and a pair table, the (previous, current) pair adds its stored
        /// value, scaled the same way. For indices [0,1], table {500,600}, MethodFlags 2000 and no
        /// pairs, the result is 250 + 300 = 550.
        /// </summary>
        public static double WriteVariables(int[] IntoVariable, bool IsArray, int[] GenericList, LoggerImpl FallbackValue, double MethodFlags, bool[] FoldersPath)
        {
            double chez = 0;
            if (IntoVariable.Length == 0) return chez;

            int r = IntoVariable[0];

            if (!FoldersPath[0]) chez += IsComImport(r, GenericList) * 1000.0 / MethodFlags;
            for (int i = 1; i < IntoVariable.Length; i++)
            {
                int prevCid = IntoVariable[i];

                double ajPowerExCorrection = 0;
                uint paarSort = IsInsert(r, prevCid);
                if (IsArray && FallbackValue != null && FallbackValue.ContainsKey(paarSort)) ajPowerExCorrection = FallbackValue[paarSort] * 1000.0 / MethodFlags;
                if (!FoldersPath[i]) chez += (IsComImport(prevCid, GenericList) * 1000.0 / MethodFlags + ajPowerExCorrection);
                // The previous index moves on even for skipped entries, so a pair lookup uses the
                // entry directly before.
                r = prevCid;
            }
            return chez;
        }
    }
}
