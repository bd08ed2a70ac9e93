/*
 * Collects a width for each character and formats them as a PDF width array, using 1000 as the
 * default width that BeginResize reports. TestSet keeps the first width seen for a character.
 * NewTestEvent sorts the characters and splits them into runs of equal width. It writes each run
 * of two or more as first, last and width, skipping runs of width 1000. It writes single
 * characters as a start character followed by a bracketed list of widths.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
#endregion

namespace FlexCel.Pdf
{
    internal class QueryOperation
    {
        private const int FRect = 1000;
        Dictionary<char, double> mChars;

        public QueryOperation()
        {
            mChars = new Dictionary<char, double>();
        }

        public void TestSet(char chr, double width)
        {
            if (mChars.ContainsKey(chr)) return;
            mChars[chr] = width;
        }

        public int BeginResize()
        {
            return FRect;
        }

        public string NewTestEvent()
        {
            const string IndentSize = " ";

            StringBuilder sb = new StringBuilder();
            sb.Append(SepCodSym.AssignSetting(TPdfToken.OpenArray));

            DraftOrderItem l = new DraftOrderItem(mChars.Keys);
            l.Sort();

            if (l.Count < 1)
            {
                sb.Append(SepCodSym.AssignSetting(TPdfToken.CloseArray));
                return sb.ToString();
            }


            int currentWidth = Convert.ToInt32(mChars[l[0]], System.Globalization.CultureInfo.InvariantCulture);
            int startLine = 0;
            int prevCharInGroup = Convert.ToInt32(l[0]);
            bool isPrevChar = false;
            bool inArray = false;

            // The loop goes one step past the end with chr repeating the last character, so the i
            // == l.Count test flushes the final run; for 65, 66, 67 all 700 wide, that step writes
            // 65 67 700.
            for (int i = 1; i <= l.Count; i++)
            {
                char chr = i == l.Count ? l[i - 1] : l[i];
                int width = Convert.ToInt32(mChars[chr]);

                if (width != currentWidth || i == l.Count)
                {
                    if (startLine + 1 < i)
                    {
                        //This was a series like 160 166 255
                        if (inArray) sb.Append(SepCodSym.AssignSetting(TPdfToken.CloseArray) + SepCodSym.SignedKey);
                        inArray = false;
                        if (currentWidth != FRect)
                        {
                            int dumbAdjustment = 1; if (i == l.Count) dumbAdjustment = 0; //last char on the list, no need to look for the next, besides, it is not there.
                            // Mid-list, chr starts the next run, so chr - 1 is written as this
                            // run's last character; at the end chr is already the last.
                            sb.Append(PushOperation.ListBlobsImpl(prevCharInGroup) + IndentSize + PushOperation.ListBlobsImpl(Convert.ToInt32(chr - dumbAdjustment) + IndentSize));
                            sb.Append(currentWidth.ToString() + SepCodSym.SignedKey);
                        }
                    }
                    else
                    {
                        if (!isPrevChar)
                        {
                            if (inArray) sb.Append(SepCodSym.AssignSetting(TPdfToken.CloseArray) + SepCodSym.SignedKey);
                            inArray = false;
                            sb.Append(Convert.ToInt32(prevCharInGroup).ToString() + " " + SepCodSym.AssignSetting(TPdfToken.OpenArray));
                            inArray = true;
                        }
                        else
                            sb.Append(" ");

                        sb.Append(currentWidth);
                    }

                    // True when the run just closed was a single character right before chr, so a
                    // following single character continues the open bracket; 65 at 500 and 66 at
                    // 600 give 65 with a bracket holding 500 600.
                    isPrevChar = prevCharInGroup + 1 == chr;
                    prevCharInGroup = chr;
                    startLine = i;
                    currentWidth = width;
                }
            }
            if (inArray)
                sb.Append(SepCodSym.AssignSetting(TPdfToken.CloseArray) + SepCodSym.SignedKey);

            sb.Append(SepCodSym.AssignSetting(TPdfToken.CloseArray));
            return sb.ToString();
        }
    }
}
