/*
 * Splits a format string into at most four ';'-separated sections and picks the section to use for
 * a number. The constructor parses once. TypesA fills Structure with each section's text and the
 * index of any valid bracketed comparison, and sets LaunchYear to the section count. MsgtryPkg may
 * then move a section into slot 3, and it marks in RegionD which slots are in use. Later,
 * AddCustom calls ApplyRectangle for a value. ApplyRectangle tests each section's comparison
 * through RemovePair in order and falls back to GetEventProps, which picks a slot by the sign of
 * the value.
 */
using System;

namespace FlexCel.Core
{
    internal class RegularTimeout
    {
        /// <summary>
        /// May be null. In that case nothing is parsed and LaunchYear stays 0, so AddCustom returns
        /// an empty string with visible set to false.
        /// </summary>
        internal string StrippedBlockId;
        /// <summary>
        /// Four slots, one per section. Slot 3 may also receive a section that MsgtryPkg moves
        /// there.
        /// </summary>
        internal XFixupData[] Structure;
        /// <summary>
        /// The number of sections found, at most 4. MsgtryPkg sets it to 4 when it moves a section.
        /// </summary>
        internal int LaunchYear;
        /// <summary>
        /// Set for each slot that holds a section after MsgtryPkg. AddCustom reports an unset slot
        /// through startOminuous.
        /// </summary>
        internal bool[] RegionD;

        internal RegularTimeout(string refId)
        {
            this.StrippedBlockId = refId;

            this.Structure = new XFixupData[4];
            this.RegionD = new bool[4];

            if (StrippedBlockId != null)
                TypesA();
        }

        /// <summary>
        /// Also true for a single section that is not null and not exactly "@", when
        /// Projection.TestTearDown accepts it with '@'.
        /// </summary>
        internal bool NoServices()
        {
            if (LaunchYear >= 4 && Structure[3].MultiView != "@")
                return true;

            if (LaunchYear == 1 && Structure[0].MultiView != null && Structure[0].MultiView != "@" && Projection.TestTearDown(Structure[0].MultiView, '@'))
                return true;

            return false;
        }

        private void TypesA()
        {
            // Flipped by every double quote. While it is set, characters are skipped, so a quoted
            // ';' or '[' does not count as a separator or a condition.
            bool inBold = false;
            int currentNodeIndex = 0;
            int currentNodeStart = 0;

            int i = 0;
            while (i < StrippedBlockId.Length)
            {
                if (StrippedBlockId[i] == '"') inBold = !inBold;
                if (inBold) { i++; continue; }

                // Skips the marker and the character after it. This can leave i past the end of
                // the string, which CreateAndMap handles.
                if (StrippedBlockId[i] == '*') { i += 2; continue; }
                if (StrippedBlockId[i] == '_') { i += 2; continue; }
                if (StrippedBlockId[i] == '\\') { i += 2; continue; }

                if (StrippedBlockId[i] == '[')
                {
                    bool isStatic;
                    bool train;
                    bool createZBufferAttachmentDescription;


                    // A parse-only check with cx 0. A bracket that is not a known comparison is
                    // passed over up to ']'. It stays in the section text and does not set
                    // Delegation.
                    if (!RemovePair(i + 1, 0, out createZBufferAttachmentDescription, out train, out isStatic))
                    {
                        while (i < StrippedBlockId.Length && StrippedBlockId[i] != ']') i++;
                        continue;
                    }
                    // Stores the index just after '[', where RemovePair later finds the operator.
                    // It stays 0 for a section with no condition, and ApplyRectangle reads 0 as no
                    // condition. If a section has two conditions, the later one wins.
                    Structure[currentNodeIndex].Delegation = i + 1;
                    while (i < StrippedBlockId.Length && StrippedBlockId[i] != ']') i++;
                    i++;
                    continue;
                }

                if (StrippedBlockId[i] == ';')
                {
                    // An empty section leaves MultiView null. For "0;-0;;@" the sections are "0",
                    // "-0", null and "@". The text keeps any bracketed condition.
                    if (i > currentNodeStart)
                        Structure[currentNodeIndex].MultiView = CreateAndMap(StrippedBlockId, currentNodeStart, i - currentNodeStart);

                    currentNodeIndex++;
                    LaunchYear = currentNodeIndex;
                    // The fourth ';' ends parsing, and anything after it is ignored.
                    if (currentNodeIndex >= Structure.Length) { MsgtryPkg(); return; }

                    currentNodeStart = i + 1;
                }

                i++;
            }

            // The last section runs to the end of the string. A trailing ';' still counts as an
            // empty section, so "0;" gives a LaunchYear of 2.
            if (i > currentNodeStart)
                Structure[currentNodeIndex].MultiView = CreateAndMap(StrippedBlockId, currentNodeStart, i - currentNodeStart);

            currentNodeIndex++;
            LaunchYear = currentNodeIndex;
            MsgtryPkg();
        }

        private string CreateAndMap(string wmsId, int start, int len)
        {
            // Clamps a range that runs past the end. For the two-character format "0" followed by
            // a backslash, the skip leaves i at 3, and the whole string is returned.
            if (start + len > wmsId.Length) return wmsId.Substring(start);
            return wmsId.Substring(start, len);
        }

        private void MsgtryPkg()
        {
            // Looks only at the first three sections. The first one whose text TestTearDown
            // accepts with '@' is moved to slot 3. The slots from that one up to slot 2 are
            // cleared, and LaunchYear becomes 4 so the moved section stays in range. Each earlier
            // slot is marked in RegionD, even a null one.
            for (int c = 0; c < LaunchYear; c++)
            {
                if (c >= 3) return;

                if (Structure[c].MultiView != null && Projection.TestTearDown(Structure[c].MultiView, '@'))
                {
                    Structure[3] = Structure[c];
                    RegionD[3] = true;

                    for (int j = c; j < 3; j++)
                    {
                        RegionD[j] = false;
                        Structure[j] = default(XFixupData);
                    }

                    LaunchYear = 4;
                    return;
                }
                else RegionD[c] = true;
            }
        }

        /// <summary>
        /// Returns the chosen section's text. If the chosen index is LaunchYear or more, it returns
        /// an empty string and sets visible to false. That happens for a null format and for the
        /// LaunchYear + 1 that ApplyRectangle returns when a fallback slot's own condition failed.
        /// </summary>
        internal string AddCustom(double cx, out bool visible, out bool singleInstanceCookie, out bool startOminuous)
        {
            visible = true;
            int i = ApplyRectangle(cx, out singleInstanceCookie);

            startOminuous = i >= RegionD.Length || !RegionD[i];

            if (i >= LaunchYear)
            {
                visible = false;
                return string.Empty;
            }

            // A section that exists but is empty gives an empty string, and visible stays true.
            if (Structure[i].MultiView == null)
                return string.Empty;

            return Structure[i].MultiView;
        }

        /// <summary>
        /// Tests each section that has a condition against cx, in order. Each tested condition's
        /// flags are kept in conditionalP, so that GetEventProps and TestRelative can see which
        /// slots were conditional.
        /// </summary>
        private int ApplyRectangle(double cx, out bool oneOnly)
        {
            SystemStreams[] conditionalP = new SystemStreams[4];

            for (int i = 0; i < LaunchYear; i++)
            {
                bool train;
                bool exemptException;
                bool shouldListToolbars;
                if (Structure[i].Delegation <= 0) continue;
                // This parse succeeds whenever Delegation is set, because parsing does not depend
                // on cx and TypesA set Delegation only after the same parse succeeded.
                if (RemovePair(Structure[i].Delegation, cx, out train, out exemptException, out shouldListToolbars))
                {
                    conditionalP[i] = new SystemStreams(exemptException, shouldListToolbars, !train);
                    if (train)
                    {
                        // The first true condition wins, and later sections are not tested.
                        oneOnly = TestRelative(conditionalP, LaunchYear, i, cx);
                        return i;
                    }
                }
            }

            int b = -1;
            oneOnly = GetEventProps(conditionalP, RegionD, LaunchYear, ref b, cx);

            // A fallback slot with its own condition already failed its test, so the value is
            // hidden. For "[>10]0" kept in slot 0 with cx 5, slots 1 and 2 are unmarked, so
            // GetEventProps falls back to slot 0, and 2 is returned.
            if (Structure[b].Delegation > 0)
                return LaunchYear + 1;

            return b;
        }

        /// <summary>
        /// Picks a slot when no condition matched. Slot 0 is chosen when it has no condition and
        /// either cx &gt; 0 or there are too few sections to split by sign. Slot 1 takes negatives
        /// when it has no condition and is marked. Otherwise slot 2 is chosen, or slot 3 when slot
        /// 2 has a condition, and an unmarked choice falls back to 0. For "0;-0" with both slots
        /// marked, cx 5 and cx 0 give slot 0, and cx -5 gives slot 1 and returns true.
        /// </summary>
        private static bool GetEventProps(SystemStreams[] conditionalList, bool[] isSet, int length, ref int b, double cx)
        {
            if (conditionalList[0] == null && (cx > 0 || length <= 1 || cx == 0 && length <= 2))
            {
                b = 0;
                return false;
            }

            if (conditionalList[1] == null && (cx < 0 || length <= 2))
            {
                if (isSet[1])
                {
                    b = 1;
                    // True unless there are exactly two sections and slot 0 has a condition whose
                    // TaskGeneric is false.
                    return (length != 2 || conditionalList[0] == null || conditionalList[0].TaskGeneric);
                }
            }

            if (conditionalList[2] == null)
                b = 2;
            else
                b = 3;

            if (!isSet[b])
                b = 0;

            return false;
        }

        /// <summary>
        /// When slot b recorded a condition, its FHotPatch flag is the answer. Otherwise the answer
        /// is true only when at most one slot is conditional, at most one is not, and the
        /// conditional one has TaskGeneric set.
        /// </summary>
        private static bool TestRelative(SystemStreams[] item, int itemCount, int b, double cx)
        {
            if (item[b] != null)
                return item[b].FHotPatch;

            int numExclusive = 0;
            int numInclusive = 0;
            SystemStreams isLastItem = null;

            for (int i = 0; i < itemCount; i++)
            {
                if (item[i] != null)
                {
                    numInclusive++;
                    if (numInclusive > 1)
                        return false;

                    isLastItem = item[i];
                }
                else
                {
                    numExclusive++;
                    if (numExclusive > 1)
                        return false;
                }
            }

            return isLastItem != null && isLastItem.TaskGeneric;
        }


        /// <summary>
        /// The distance from start to the next oldItem, or a negative number when none follows.
        /// </summary>
        private static int SetItemsSource(string oldItem, string Text, int start)
        {
            return Text.IndexOf(oldItem, start, StringComparison.Ordinal) - start;
        }

        /// <summary>
        /// Parses the text between start and the next ']' with ConvertToArray and the invariant
        /// culture. Token is true, meaning failure, when no ']' follows or ConvertToArray rejects
        /// the text. Callers then treat the bracket as no condition.
        /// </summary>
        private static double ThenHasSingle(string stype, int start, out bool Token)
        {
            Token = true;

            int len = SetItemsSource("]", stype, start);
            if (len < 0) return 0;

            string vers = stype.Substring(start, len);
            double d;

            Token = !ActionCallBase.ConvertToArray(vers, System.Globalization.CultureInfo.InvariantCulture, out d);

            return d;
        }

        /// <summary>
        /// Parses the comparison that starts at s and tests cx against it. It returns false, with
        /// all outputs false, for an unknown operator, a missing ']' or text that does not parse.
        /// The s + 2 bound keeps the look-ahead at s + 1 inside the string. For "[&lt;&gt;0]", s
        /// points at '&lt;', the '&gt;' selects not-equal, the number is read from s + 2, and
        /// result is cx != 0.
        /// </summary>
        private bool RemovePair(int s, double cx, out bool result, out bool removeAllPass, out bool deep)
        {
            removeAllPass = false;
            deep = false;
            result = false;

            if (s + 2 >= StrippedBlockId.Length) return false;
            char type = StrippedBlockId[s];

            // The flags differ by operator. '=' sets only removeAllPass. '<' and '<=' set deep,
            // and also set removeAllPass when the bound is 0 or less. '<>' sets only deep. '>' and
            // '>=' set deep only when the bound is 0 or less.
            switch (type)
            {
                case '=':
                    {
                        bool Token;
                        double d1 = ThenHasSingle(StrippedBlockId, s + 1, out Token);
                        if (Token) return false;

                        // An exact double comparison with no tolerance, so "[=0.1]" matches only a
                        // value equal to the parsed 0.1.
                        result = cx == d1;
                        removeAllPass = true;
                        deep = false;

                        return true;
                    }

                case '<':
                    {
                        bool Token;
                        double d1;

                        if (StrippedBlockId[s + 1] == '=')
                        {
                            d1 = ThenHasSingle(StrippedBlockId, s + 2, out Token);
                            if (Token) return false;

                            result = cx <= d1;
                            removeAllPass = d1 <= 0;
                            deep = true;

                            return true;
                        }

                        if (StrippedBlockId[s + 1] == '>')
                        {
                            d1 = ThenHasSingle(StrippedBlockId, s + 2, out Token);
                            if (Token) return false;

                            result = cx != d1;
                            removeAllPass = false;
                            deep = true;
                            return true;
                        }

                        // A plain '<' reads its number from s + 1, because no second operator
                        // character was found.
                        d1 = ThenHasSingle(StrippedBlockId, s + 1, out Token);
                        if (Token) return false;

                        result = cx < d1;
                        removeAllPass = d1 <= 0;
                        deep = true;

                        return true;
                    }

                case '>':
                    {
                        bool Token;
                        double d1;
                        if (StrippedBlockId[s + 1] == '=')
                        {
                            d1 = ThenHasSingle(StrippedBlockId, s + 2, out Token);
                            if (Token) return false;

                            result = cx >= d1;
                            deep = d1 <= 0;
                            removeAllPass = false;

                            return true;
                        }

                        d1 = ThenHasSingle(StrippedBlockId, s + 1, out Token);
                        if (Token) return false;

                        result = cx > d1;
                        deep = d1 <= 0;
                        removeAllPass = false;

                        return true;
                    }
            }

            return false;
        }
    }
}
