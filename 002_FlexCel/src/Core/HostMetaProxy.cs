/*
 * Splits a number format string into at most four sections separated by semicolons and picks the
 * section that formats a given number. The constructor runs Parse, which records each section's
 * text and the position of any valid bracketed comparison such as [>100]. MoveTextSection then
 * moves the first section containing "@" into slot 3 and marks which slots are in use.
 * ResetFloatMode calls FindSection, which tests the conditional sections against the number and
 * otherwise falls back to FindDefaultSection's rules by sign and section count. StackTraces holds
 * the section count and PhrasePosition the used-slot flags that these steps share.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class HostMetaProxy
    {
        internal string OfType;
        internal NoCodec[] Dictionary;
        internal int StackTraces;
        internal bool[] PhrasePosition;

        internal HostMetaProxy(string str)
	    {
            OfType = str;
            Dictionary=new NoCodec[4];
            PhrasePosition = new bool[4];
            // A null string leaves zero sections, while an empty one becomes a single section with
            // no text.
            if (OfType != null) Parse();
	    }

        internal bool EnqueueTask()
        {
        	// Four sections means slot 3 holds a text section, and a bare "@" there gives false.
        	// Example: "0;\"Total: \"@" moves its second section to slot 3, so this returns true,
        	// while "0;@" returns false.
        	if (StackTraces >= 4 && Dictionary[3].SafeArray != "@")
        		return true;

            if (StackTraces == 1 && Dictionary[0].SafeArray != null && Dictionary[0].SafeArray != "@" && Dictionary[0].SafeArray.Contains("@"))
                return true;

            return false;
        }
        
        private void Parse()
        {
            bool inStr = false;
            int currentSection = 0;
            int start = 0;
            int i = 0;
            while (i < OfType.Length)
            {
                // Quoted text is skipped whole, so a ';', '[' or '*' inside quotes neither splits
                // a section nor starts a condition.
                if (OfType[i] == '"') inStr = !inStr;
                if (inStr) { i++; continue; }

                // These characters take the next character as a literal, so both are skipped. A
                // ';' right after one of them is therefore not a separator.
                if (OfType[i] == '*') { i+=2; continue; }
                if (OfType[i] == '_') { i+=2; continue; }
                if (OfType[i] == '\\') { i+=2; continue; }
                if (OfType[i] == '[')
                {
                    bool c;
                    bool isSlashZero;
                    bool numeric;
                    // Called with number 0 only to check that the bracket holds a parsable
                    // comparison; a bracket such as [Red] fails the check and is passed over as
                    // plain text.
                    if (!EvaluateCondition(i + 1, 0, out c, out isSlashZero, out numeric))
                        for (i = i+1; i < OfType.Length && OfType[i] != ']'; i++) {}
                    else
                    {
                        // Briefcase keeps the index just after '[', so FindSection can later run
                        // EvaluateCondition again at that position with the real number.
                        Dictionary[currentSection].Briefcase = i + 1;
                        for (i = i+1; i < OfType.Length && OfType[i] != ']'; i++) {}
                    }

                    i++;
                    continue;
                }


                if (OfType[i] == ';')
                {
                    if (i > start)
                    {
                        // Empty sections, as in "0;;0", keep a null SafeArray.
                        Dictionary[currentSection].SafeArray = SafeSubstring(OfType, start, i - start);
                    }

                    currentSection++;
                    StackTraces = currentSection;

                    // Any text after the fourth separator is ignored.
                    if (currentSection >= Dictionary.Length)
                    {
                        MoveTextSection();
                        return;
                    }

                    start = i + 1;
                }

                i++;
            }

            // The trailing section counts even when it is empty, so "0;" yields two sections.
            if (i > start)
            {
                Dictionary[currentSection].SafeArray = SafeSubstring(OfType, start, i - start);
            }

            currentSection++;
            StackTraces = currentSection;
            MoveTextSection();
        }

        private string SafeSubstring(string input, int index, int count)
        {
            // A '*', '_' or '\\' as the last character moves i two places past it, beyond the
            // string, so the rest of the string is taken instead. Example: "0_" ends with i = 3
            // and yields the section "0_".
            if (index + count > input.Length) return input.Substring(index);
            return input.Substring(index, count);
        }

        private void MoveTextSection()
        {
            for (int i = 0; i < StackTraces; i++)
            {
                if (i >= 3) return;
                if (Dictionary[i].SafeArray != null && Dictionary[i].SafeArray.Contains("@"))
                {
                    // The text section moves to slot 3, and its old slot and every later slot
                    // below 3 are cleared and marked unused. Example: "0;@" gives used flags
                    // [true, false, false, true] and StackTraces 4.
                    Dictionary[3] = Dictionary[i];
                    PhrasePosition[3] = true;
                    for (int j = i; j < 3; j++)
                    {
                        PhrasePosition[j] = false;
                        Dictionary[j] = new NoCodec();
                    }

                    StackTraces = 4;
                    return;
                }

                // The loop returns at i = 3, so a fourth section written in the string is marked
                // used only through the move above.
                PhrasePosition[i] = true;
            }
        }

        internal string ResetFloatMode(double number, out bool useFromStar, out bool doubleStar, out bool remove)
        {
            useFromStar = true;
            int i = FindSection(number, out doubleStar);

            // remove is true when the chosen index has no used slot, which includes the
            // StackTraces+1 that FindSection returns when no section applies. useFromStar turns
            // false only when the index is beyond the section count.
            remove = i >= PhrasePosition.Length || !PhrasePosition[i];
            
            if (i >= StackTraces) { useFromStar = false; return string.Empty; }
            if (Dictionary[i].SafeArray == null) return string.Empty;
            return Dictionary[i].SafeArray;
        }

        /// <returns>the appropiate section, or StackTraces+1 if there is no appropiate section.</returns>
        private int FindSection(double number, out bool doubleStar)
        {
            PropertyExpr[] conds = new PropertyExpr[4]; //null -> not a condition. can be obtained.
            for (int i = 0; i < StackTraces; i++)
            {
                bool isConditional;
                bool isSlashZero;
                bool numeric;
                // Only sections whose bracket parsed are treated as conditional, and the first
                // whose comparison holds wins. conds records every valid comparison, matched or
                // not, for the default rules below.
                if ((Dictionary[i].Briefcase > 0) && EvaluateCondition(Dictionary[i].Briefcase, number, out isConditional, out isSlashZero, out numeric))
                {
                    conds[i] = new PropertyExpr(isSlashZero, numeric, !isConditional);
                    if (isConditional)
                    {
                        doubleStar = UseStar(conds, StackTraces, i, number);
                        return i;
                    }
                }
            }

            int section;
            doubleStar = FindDefaultSection(conds, PhrasePosition, StackTraces, out section, number);
            // A fallback that lands on a conditional section does not apply. Example: "[>100]0"
            // with 50 falls back to section 0, which has a condition, so 2 is returned and
            // ResetFloatMode yields an empty string.
            if (Dictionary[section].Briefcase > 0) return StackTraces + 1;
            return section;
        }

        private static bool FindDefaultSection(PropertyExpr[] conditions, bool[] usedSections, int nSections, out int section, double number)
        {
            // Section 0 takes positive numbers, every number when there is only one section, and
            // zero when there are at most two. Example: "0;(0)" with -3 fails this test and moves
            // on to section 1.
            if (conditions[0] == null && (number > 0 || nSections <= 1 || number == 0 && nSections <= 2))
            {
                section = 0;
                return false;
            }

            // Section 1 takes negative numbers and, when there are at most two sections, anything
            // section 0 did not take. This is the only branch that can return a true star flag.
            if (conditions[1] == null && (number < 0 || nSections <= 2))
            {
                if (usedSections[1])
                {
                    section = 1;
                    return !(nSections == 2 && conditions[0] != null && !conditions[0].HaveLocation);
                }
            }

            // Reached, for example, by zero with three or more sections: section 2 is chosen, or
            // section 3 when section 2 is conditional, and an unused slot falls back to section 0.
            // "0;-0;\"none\"" with 0 picks section 2.
            if (conditions[2] == null)
            {
                section = 2;
            }
            else
            {
                section = 3;
            }

            if (!usedSections[section]) section = 0;
            return false;

        }

        private static bool UseStar(PropertyExpr[] condition, int totalSections, int currSection, double number)
        {
            // FindSection calls this only after filling conds for the matched section, so the flag
            // comes from that section's own comparison.
            if (condition[currSection] != null)
            {
                return condition[currSection].SearchMessages;
            }
            //Not Found. Find another. If there is another condition section, use star syntax. Else, use OR location
            int countNonCond = 0;
            int countCond = 0;
            PropertyExpr other = null;
            for (int i = 0; i < totalSections; i++)
            {
                if (condition[i] != null) { countCond++; if (countCond > 1) return false; other = condition[i]; continue; }
                else { countNonCond++; if (countNonCond > 1) return false; continue; }
            }

            return (other != null && other.HaveLocation);
        }

        private static int DistanceTo(string value, string str, int startIndex)
        {
            // The result is negative when value does not occur from startIndex onward, because
            // IndexOf then returns -1.
            return str.IndexOf(value, startIndex, StringComparison.Ordinal) - startIndex;
        }


        private static double ReadNumber(string str, int startIndex, out bool isInvalid)
        {
            isInvalid = true;
            // The number runs up to the next ']' and is parsed by StatsStorage.AppendTo with the
            // invariant culture. isInvalid stays true when no ']' follows.
            int length = DistanceTo("]", str, startIndex);
            if (length < 0) return 0;
            string inv = str.Substring(startIndex, length);
            double d = 0;
            isInvalid = !StatsStorage.AppendTo(inv, System.Globalization.CultureInfo.InvariantCulture, out d);
            return d;
        }

        private bool EvaluateCondition(int position, double number, out bool matches, out bool isSlashZero, out bool numeric)
        {
            isSlashZero = false;
            numeric = false;
            matches = false;

            // Characters must exist at position, position+1 and position+2, so the lookahead at
            // position+1 stays in range; a shorter tail is not a condition.
            if (position + 2 >= OfType.Length) return false;
            // Returns true when the comparison parses, and matches then tells whether number
            // satisfies it. '=' sets isSlashZero; '<' and '<=' set isSlashZero when the bound is
            // at most 0; '>' and '>=' set numeric when the bound is at most 0; '<>' sets neither.
            switch (OfType[position])
            {
                case '=':
                    bool isInvalid;
                    double valIgnored = ReadNumber(OfType, position + 1, out isInvalid);
                    if (isInvalid) return false;
                    matches = number == valIgnored;
                    isSlashZero = true;         //For 0.0 we must consider the condition num > 0.00  (not a star), else [=0.0] * would be valid, which is wrong.
                    numeric = false;
                    return true;

                case '<':
                    bool isInvalid2;
                    double valOther;
                    // The two-character operators are tested before the plain '<', so "<=5" is not
                    // read as '<' followed by "=5".
                    if (OfType[position + 1] == '=')
                    {
                        valOther = ReadNumber(OfType, position + 2, out isInvalid2);
                        if (isInvalid2) return false;
                        matches = number <= valOther;
                        if (valOther <= 0) isSlashZero = true;
                        else isSlashZero = false;
                        numeric = true;
                        return true;
                    }
                    
                    bool isInvalid3;
                    double value;
                    if (OfType[position + 1] == '>')
                    {
                        value = ReadNumber(OfType, position + 2, out isInvalid3);
                        if (isInvalid3) return false;
                        matches = number != value;
                        isSlashZero = false;
                        numeric = true;
                        return true;
                    }
                    
                    bool isInvalid5;
                    double valueDef = ReadNumber(OfType, position + 1, out isInvalid5);
                    if (isInvalid5) return false;
                    matches = number < valueDef;
                    if (valueDef <= 0) isSlashZero = true;
                    else isSlashZero = false;
                    numeric = true;
                    return true;

                case '>':
                    bool isInvalid4;
                    double valOther2;
                    if (OfType[position + 1] == '=')
                    {
                        valOther2 = ReadNumber(OfType, position + 2, out isInvalid4);
                        if (isInvalid4) return false;
                        matches = number >= valOther2;
                        if (valOther2 <= 0) numeric = true;
                        else numeric = false;
                        isSlashZero = false;
                        return true;
                    }
                    
                    bool isInvalid6;
                    double valGeneric = ReadNumber(OfType, position + 1, out isInvalid6);
                    if (isInvalid6) return false;
                    matches = number > valGeneric;
                    if (valGeneric <= 0) numeric = true;
                    else numeric = false;
                    isSlashZero = false;
                    return true;

                default: return false;
            }
        }
    }
}
