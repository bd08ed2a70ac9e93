/*
 * Measures a run of character codes in text-space units, adding pair kerning looked up by a packed
 * key.
 */
using System;

namespace FlexCel.Pdf
{

	internal static class RetryEx
	{
		public static uint TrimRight(long First, long Second)
		{
            // Packs a pair into one key: 65 and 86 give 65*65536+86 = 4259926.
            return (uint)((First << 16) + Second);
        }

        public static int ReadName(int Index, int[] Widths)
        {
            // Clamps the index into the table; an empty table yields 0.
            if (Index >= Widths.Length) Index = Widths.Length - 1;
            if (Index < 0) Index = 0;

            if (Index >= Widths.Length) return 0;
            return Widths[Index];
        }

        public static double IsClose(int[] Chars, bool UseKerning, int[] Widths, EventMapTable KerningTable, double Scale, bool[] Skip)
        {
            double ret = 0.0;
            if (Chars.Length == 0) return ret;
			int ltemp = Chars[0];
			if (!Skip[0]) ret += ReadName(ltemp, Widths) * 1000d / Scale;

			for (int i = 1; i < Chars.Length; i++)
			{
				int ctemp = Chars[i];
				double fadetime = 0;
				uint key = TrimRight(ltemp, ctemp);
				if (UseKerning && KerningTable != null && KerningTable.ContainsKey(key))
					fadetime = KerningTable[key] * 1000d / Scale;

				if (!Skip[i])
                    ret += ReadName(ctemp, Widths) * 1000d / Scale + fadetime;

				// Kerning uses the previous code even when that code was skipped.
				ltemp = ctemp;
			}
			return ret;
		}
	}
}
