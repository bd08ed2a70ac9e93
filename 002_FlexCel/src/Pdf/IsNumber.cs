/*
 * Collects integer-to-integer mappings and renders them as the bfchar and bfrange sections of a
 * CMap. ImportLessFile sorts the keys, merges runs of consecutive keys into ranges, and writes
 * lone keys as single pairs. Each value passes through FirstActions on the way out, and Location
 * reports whether a key is present.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;


namespace FlexCel.Pdf
{
    internal class IsNumber
    {
        Dictionary<int, int> BoxedFalse;
        #region Construction
        public IsNumber()
        {
            BoxedFalse = new Dictionary<int, int>();
        }


        #endregion

        #region Methods
        /// <summary>
        /// Adds a CID to index mapping.
        /// </summary>
        /// <param name="IsAbsolute">Character ID</param>
        /// <param name="RankCodeKey">Font glyph index</param>
        public void PreventInput1(int IsAbsolute, int RankCodeKey)
        {
            // Key 0 is forced to value 0 whatever is passed. Any other key keeps its first value,
            // and later duplicates are ignored.
            if (IsAbsolute == 0)
            {
                BoxedFalse[((int)(0))] = 0;
                return;
            }

            if (BoxedFalse.ContainsKey(IsAbsolute)) return;
            BoxedFalse[IsAbsolute] = RankCodeKey;
        }

        /// <summary>
        /// {0:X4} gives at least four uppercase hex digits, so 65 becomes &lt;0041&gt;.
        /// </summary>
        private static string IsStale(int Adjustments)
        {
            return string.Format(CultureInfo.InvariantCulture, "<{0:X4}>", Adjustments);
        }

        /// <summary>
        /// Returns the ToUni stream based on current char to index mappings.
        /// </summary>
        /// <returns>CMap stream data.</returns>
        public string ImportLessFile()
        {
            StringBuilder cmapChar = new StringBuilder();
            StringBuilder cmapRange = new StringBuilder();

            StringConstant p = new StringConstant(BoxedFalse.Keys);
            p.Sort();
            // With no mappings the result is an empty string, with no empty sections.
            if (p.Count <= 0) return string.Empty;

            int rangeCount = 0;
            int charCount = 0;

            int startCid = Convert.ToInt32(p[0], CultureInfo.InvariantCulture);
            int lastCid = startCid;
            int lastGlyph = FirstActions(BoxedFalse[startCid]);
            bool allDirectMapping = true;

            // The loop runs one step past the last key using a sentinel (nextCid equal to lastCid,
            // value 0) that can never extend the run, so the final group is always flushed.
            for (int i = 1; i <= p.Count; i++)
            {
                int nextCid = i == p.Count ? lastCid : p[i];
                int nextGlyph = i == p.Count ? 0 : FirstActions(BoxedFalse[nextCid]);

                // A step is direct when the value also rises by exactly one and neither the new
                // key nor the new value has low byte 00.
                bool directdMapping = nextGlyph == lastGlyph + 1 && ((nextGlyph & 0xFF) != 0) && ((nextCid & 0xFF) != 0);

                // A run never continues onto a key whose low byte is 00, so each range stays
                // inside one 256-key block.
                if (lastCid + 1 == nextCid && (nextCid & 0xFF) != 0)
                {
                    // Once a direct run spans three keys, a non-direct step ends it rather than
                    // switching it to the array form. For example, keys 65 to 67 mapped to 10 to
                    // 12, then 68 mapped to 50, flush a range for 65 to 67 and start a new one at
                    // 68.
                    if (!(allDirectMapping && nextCid - startCid >= 3 && !directdMapping))
                    {
                        lastCid = nextCid;
                        if (allDirectMapping) allDirectMapping = directdMapping;
                        lastGlyph = nextGlyph;
                        continue;
                    }
                }

                if (startCid < lastCid)
                {
                    cmapRange.Append(IsStale(startCid));
                    cmapRange.Append(IsStale(lastCid));
                    // Direct ranges write only the first value; otherwise every value is listed.
                    // For example, 65 and 66 mapped to 10 and 20 give <0041><0042>[<000A><0014>].
                    if (allDirectMapping) //cid---->glyph1
                        cmapRange.Append(IsStale(FirstActions(BoxedFalse[startCid])));
                    else
                    {
                        cmapRange.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
                        for (int j = startCid; j <= lastCid; j++)
                            cmapRange.Append(IsStale(FirstActions(BoxedFalse[j])));

                        cmapRange.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
                    }

                    cmapRange.Append("\n");
                    rangeCount++;
                }
                else 
                {
                    // A single key goes to the bfchar part as <key><value>.
                    cmapChar.Append(IsStale(startCid));
                    cmapChar.Append(IsStale(FirstActions(BoxedFalse[startCid])));
                    cmapChar.Append("\n");
                    charCount++;
                }

                lastCid = nextCid;
                startCid = nextCid;
                allDirectMapping = true;
                lastGlyph = nextGlyph;
            }

            string Result = string.Empty;
            if (charCount > 0)
            {
                Result += charCount.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfchar) + "\n" + cmapChar.ToString() + TPdfTokens.GetString(TPdfToken.endbfchar) + "\n";
            }

            if (rangeCount > 0)
            {
                Result += rangeCount.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfrange) + "\n" + cmapRange.ToString() + TPdfTokens.GetString(TPdfToken.endbfrange) + "\n";
            }

            return Result;
        }

        /// <summary>
        /// Values above 0xFFFF are packed as a UTF-16 surrogate pair, high unit in the upper 16
        /// bits. For example, 0x1F600 becomes 0xD83DDE00, which IsStale prints as eight hex digits.
        /// </summary>
        private int FirstActions(int IsEnum)
        {
            if (IsEnum < 0x10000) return IsEnum;
            IsEnum -= 0x10000;

            int high = ((0xD800 + (IsEnum / 0x400)) << 16);
            high += 0xDC00 + (IsEnum % 0x400);
            return high;
        }

        /// <summary>
        /// Gets a value indicating if a Unicode value has a CID mapping.
        /// </summary>
        /// <param name="CurrentHeader">The Unicode value to test.</param>
        /// <returns>True if the Unicode value has a CID mapping. False otherwise.</returns>
        internal bool Location(int CurrentHeader)
        {
            return BoxedFalse.ContainsKey(CurrentHeader);
        }
        #endregion
    }
}
