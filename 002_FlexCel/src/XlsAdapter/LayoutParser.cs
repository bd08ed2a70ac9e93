using System;
using FlexCel.Core;
using System.Text;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Converts a zero-padded byte array into a string.
    /// </summary>
    internal class LayoutParser
    {
        internal byte[] Resource2;
        internal bool NegativeOne;

        internal LayoutParser(byte[] HasEquals, bool WhatsNearby)
        {
            Resource2 = HasEquals;
            NegativeOne = WhatsNearby;
        }

        /// <summary>
        /// In the Unicode branch, trailing zero byte pairs are trimmed in steps of two so the
        /// UTF-16 code units stay aligned. Otherwise single zero bytes are trimmed and the rest is
        /// decoded by the given converter.
        /// </summary>
        internal string RunProcess(LockStatement RankCodeKey)
        {
            if (NegativeOne)
            {
                //the string is padded with zeroes.
                int Len = Resource2.Length;

                // Stops at one byte left, so an odd final byte is never paired with the byte
                // before it.
                while (Len > 1 && Resource2[Len - 1] == 0 && Resource2[Len - 2] == 0)
                    Len -= 2;

                if (Len == 0) return String.Empty;

                return Encoding.Unicode.GetString(Resource2, 0, Len);
            }

            //the string is padded with zeroes.
            int Len1 = Resource2.Length;

            while (Len1 > 0 && Resource2[Len1 - 1] == 0)
                Len1--;

            if (Len1 == 0) return String.Empty;

            return RankCodeKey.FindRulesets(Resource2, Len1);
        }
    }
}
