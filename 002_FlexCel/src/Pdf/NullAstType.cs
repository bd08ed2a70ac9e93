/*
 * Collects code-to-Unicode mappings and writes them as CMap bfchar and bfrange sections.
 * GetRefValue fills Items, keeping the first mapping per code and forcing code 0 to
 * Interceptor(0). IsKnownType sorts the codes, packs consecutive ones into ranges and writes the
 * rest as single entries. Values above U+FFFF are written as UTF-16 surrogate pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;
#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal class NullAstType
    {
        private Dictionary<int, Interceptor> Items;

        public NullAstType()
        {
            Items = new Dictionary<int, Interceptor>();
        }

        /// <summary>
        /// Adds a value to this bfcharRange.
        /// </summary>
        /// <param name="unicodeChar">The unicode value.</param>
        /// <param name="nextUnicodes">Array of consecutive unicode mappings. Can be null if this mapcode is not ligated or decomposed.
        /// </param>
        public void GetRefValue(int unicodeChar, Interceptor nextUnicodes)
        {
            if (unicodeChar == 0) //CID code 0 means no glyph ==> look it up on CID 0. (.notdef glyph)
            {
                Items[0] = new Interceptor(0);
                return;
            }

            // Later mappings for a code already present are ignored, so the first one wins.
            if (Items.ContainsKey(unicodeChar)) return;

            Items[unicodeChar] = nextUnicodes;
        }


        private static string HexCode(int num)
        {
            return string.Format(CultureInfo.InvariantCulture, "<{0:X4}>", num);
        }

        public string IsKnownType()
        {
            StringBuilder bfChar = new StringBuilder();
            StringBuilder bfRange = new StringBuilder();

            StartReader Keys = new StartReader(Items.Keys);
            Keys.Sort();
            // With no mappings the result is an empty string, with no section headers.
            if (Keys.Count <= 0) return string.Empty;

            int numRanges = 0;
            int numChar = 0;

            //We pack ranges so we can reduce size on unencoding.

            int startIndex = Convert.ToInt32(Keys[0], CultureInfo.InvariantCulture);
            int endIndex = startIndex;
            Interceptor LastValue = Items[startIndex];
            bool LastWasStandard = true;

            // The loop runs one step past the last key. That step uses Key = endIndex, which can
            // never equal endIndex + 1, so the final run is always written.
            for (int pos = 1; pos <= Keys.Count; pos++)
            {
                int Key = (pos == Keys.Count ? endIndex : Keys[pos]);
                Interceptor NextValue = (pos == Keys.Count ? new Interceptor(0) : Items[Key]);
                // Values count as consecutive only when neither carries extra code points, each is
                // one more than the last, and neither the value nor the key has a low byte of 0.
                bool IsConsecutive = NextValue.SignedStart == null && LastValue.SignedStart == null
                    && NextValue.Interrupted == LastValue.Interrupted + 1
                    && (((NextValue.Interrupted & 0xFF) != 0) && ((Key & 0xFF) != 0));

                // A run grows while keys are consecutive and no key starts a new 256-code block.
                // Runs of up to three keys are kept even if their values break, switching to array
                // form. A run whose values are consecutive grows only while they stay consecutive,
                // and an array-form run grows with any consecutive key. For example, keys
                // 0041-0043 mapped to 0061-0063 give <0041><0043><0061>, while 0041-0042 mapped to
                // 0061 and 0070 give an array range.
                if (endIndex + 1 == Key && (Key & 0xFF) != 0 && (((!LastWasStandard || Key - startIndex < 3)) || IsConsecutive))
                {
                    endIndex = Key;
                    if (LastWasStandard) LastWasStandard = IsConsecutive;
                    LastValue = NextValue;

                    continue;
                }

                if (startIndex < endIndex)
                {
                    //This is a range.
                    bfRange.Append(HexCode(startIndex));
                    bfRange.Append(HexCode(endIndex));
                    // A standard range needs only its first value, since each later value is one
                    // more.
                    if (LastWasStandard)
                    {
                        bfRange.Append(HexCode(ToUtf16(Items[startIndex].Interrupted)));
                    }
                    else
                    {
                        bfRange.Append(BarResolver.GetMethodInfo(TPdfToken.OpenArray));
                        for (int i = startIndex; i <= endIndex; i++)
                        {
                            bfRange.Append(UnicodeHex(Items[i]));
                        }
                        bfRange.Append(BarResolver.GetMethodInfo(TPdfToken.CloseArray));
                    }
                    bfRange.Append("\n");
                    numRanges++;
                }
                else
                {
                    //this is stand-alone char.
                    bfChar.Append(HexCode(startIndex));
                    bfChar.Append(UnicodeHex(Items[startIndex]));
                    bfChar.Append("\n");
                    numChar++;
                }

                endIndex = Key;
                startIndex = Key;
                LastWasStandard = true;
                LastValue = NextValue;

            }

            // Single entries come before ranges, and each section is prefixed with its entry
            // count.
            string res = string.Empty;
            if (numChar > 0)
            {
                res = res
                    + numChar.ToString(CultureInfo.InvariantCulture) + " " + BarResolver.GetMethodInfo(TPdfToken.beginbfchar) + "\n"
                    + bfChar.ToString()
                    + BarResolver.GetMethodInfo(TPdfToken.endbfchar) + "\n";
            }

            if (numRanges > 0)
            {
                res = res
                    + numRanges.ToString(CultureInfo.InvariantCulture) + " " + BarResolver.GetMethodInfo(TPdfToken.beginbfrange) + "\n"
                    + bfRange.ToString()
                    + BarResolver.GetMethodInfo(TPdfToken.endbfrange) + "\n";
            }


            return res;
        }

        private static int ToUtf16(int codePoint)
        {
            // Above U+FFFF the surrogate pair is packed into one int: 0x1F600 becomes 0xD83D in
            // the high half and 0xDE00 in the low half, printed as <D83DDE00>.
            if (codePoint < 0x10000) return codePoint;
            codePoint -= 0x10000;
            return (0xD800 + (codePoint / 0x400)) << 16 | (0xDC00 + (codePoint % 0x400));
        }


        private static string UnicodeHex(Interceptor intRep)
        {
            if (intRep.SignedStart == null)
            {
                return HexCode(ToUtf16(intRep.Interrupted));
            }
            else
            {
                // More than 254 extra code points in one mapping raise
                // ErrInvalidUnicodeConversion.
                if (intRep.SignedStart.Length > 254) PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion);
                StringBuilder sb = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "<{0:X4}", ToUtf16(intRep.Interrupted)));
                for (int i = 0; i < intRep.SignedStart.Length; i++)
                {
                    sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X4}", ToUtf16(intRep.SignedStart[i])));
                }
                sb.Append(">");
                return sb.ToString();
            }
        }

        internal bool OutlineType(int UnicodeChar)
        {
            // Reports whether a code already has a mapping.
            return Items.ContainsKey(UnicodeChar);
        }

    }
}
