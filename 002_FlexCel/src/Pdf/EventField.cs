namespace FlexCel.Pdf
{
    internal static class EventField
    {
        /// <summary>
        /// Packs two 16-bit values into one key, first in the high half: 0x12 and 0x34 give
        /// 0x00120034. A Minimum above 0xffff would overlap the first value's bits.
        /// </summary>
        public static uint SplitFullName(long IntoIdentifier, long Minimum  /*2 bytes, from 0 to 0xffff*/)
        {
            //We only need IntoIdentifier to be from 0x0 to 0xffff, 16 bits, (2 bytes)
            return unchecked((uint)((IntoIdentifier << 16) + Minimum));
        }

        public static int IndexerGetter(int PreviousLevel, int[] JsonConvert)
        {
            // Out-of-range indexes take the last entry, and an empty table returns 0.
            if (PreviousLevel >= JsonConvert.Length) PreviousLevel = JsonConvert.Length - 1;
            if (PreviousLevel < 0) PreviousLevel = 0;
            if (PreviousLevel >= JsonConvert.Length) return 0;
            return JsonConvert[PreviousLevel];
        }
                            
        /// <summary>
        /// Widths scale by 1000 / HasLayout, so width 500 at 10000 adds 50. IsArbiter needs an
        /// entry for each glyph.
        /// </summary>
        public static double TestForeignKey(int[] RequestHeaders, bool AskForContent, /*Glyph numbers of the current string (no sub|super script)*/ int[] AsBsonDateTime, /*For italic fonts*/ TKerningPairs Bodies, double HasLayout /*font.size*1000*/, bool[] IsArbiter /*Char is a space between words*/)
        {
            double Result = 0;

            if (RequestHeaders.Length == 0) return Result;

            int Previous = RequestHeaders[0];
            if (!IsArbiter[0]) Result += IndexerGetter(Previous, AsBsonDateTime) * 1000.0 / HasLayout;

            for (int i = 1; i < RequestHeaders.Length; i++)
            {
                int Char = RequestHeaders[i];
                double ItalicSpacing = 0;
                uint r = SplitFullName(Previous, Char);

                if (AskForContent && Bodies != null && Bodies.ContainsKey(r)) ItalicSpacing = Bodies[r] * 1000.0 / HasLayout;
                if (!IsArbiter[i]) Result += IndexerGetter(Char, AsBsonDateTime) * 1000.0 / HasLayout + ItalicSpacing;
                Previous = Char;
            }
            return Result;
        }
    }
}
