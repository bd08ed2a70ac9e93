/*
 * Holds one code point or a sequence of them. First is the first value and Extra holds the rest,
 * or null for a single value. Count and Get index across both fields.
 */
namespace FlexCel.Pdf
{
    /// <summary>
    /// Compatibility class for char or string
    /// </summary>
    internal struct TCodePoints
    {
        public readonly int First;
        public readonly int[] Extra;

        public TCodePoints(int aSm)
        {
            First = aSm;
            Extra = null;
        }

        public TCodePoints(int ReadTimeMs, int[] aT)
        {
            First = ReadTimeMs;
            Extra = aT;
        }

        public int Count
        {
            get
            {
                return Extra == null ? 1 : 1 + Extra.Length;
            }
        }

        internal int Get(int up)
        {
            // Index 0 returns First; any other index reads Extra, which throws when Extra is null
            // or too short.
            return (up == 0) ? First : Extra[up - 1];
        }
    }
}
