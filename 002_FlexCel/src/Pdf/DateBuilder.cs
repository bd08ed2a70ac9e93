/*
 * Collects one number per 16-bit key and formats them as a PDF array in CloseDocument. Keys are
 * sorted and then walked in runs. A stretch of keys sharing one value goes out as a start, end and
 * value triple, while keys with a single value are gathered into bracketed lists after their
 * starting key, and a list continues while keys stay consecutive.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class DateBuilder
    {
        private readonly Dictionary<ushort, double> Preferred32Bit;
        private const int LanguageRow = 1000;

        public DateBuilder()
        {
            Preferred32Bit = new Dictionary<ushort, double>();
        }

        public void TestAmbiguous(ushort TrueBool, double IsOnlyOneWord)
        {
            // The first value given for a key wins, and later calls for the same key are ignored.
            if (Preferred32Bit.ContainsKey(TrueBool)) return;
            Preferred32Bit[TrueBool] = IsOnlyOneWord;
        }

        public int SimpleUri()
        {
            return LanguageRow;
        }

        public string CloseDocument()
        {
            StringBuilder s = new StringBuilder();
            s.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

            MathReference SolreturnProtection = new MathReference(Preferred32Bit.Keys);
            SolreturnProtection.Sort();

            if (SolreturnProtection.Count <= 0)
            {
                s.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
                return s.ToString();
            }

            // Convert.ToInt32 rounds the double to the nearest integer, with halves going to even,
            // and throws OverflowException beyond the int range.
            int OwnerToken = Convert.ToInt32(Preferred32Bit[SolreturnProtection[0]], CultureInfo.InvariantCulture);
            int pad = 0;
            int start = Convert.ToInt32(SolreturnProtection[0]);
            bool folder = false;
            bool endFolder = false;

            // The loop runs one step past the last key so the final run is flushed, and on that
            // step y repeats the last key. Example: keys 3, 4, 5 with values 500, 600, 600 give
            // key 3 a bracketed list holding 500, then keys 4 to 5 as one range with 600.
            for (int i = 1; i <= SolreturnProtection.Count; i++)
            {
                ushort y = i == SolreturnProtection.Count ? SolreturnProtection[i - 1] : SolreturnProtection[i];
                int r = Convert.ToInt32(Preferred32Bit[y]);
                if (r != OwnerToken || i == SolreturnProtection.Count)
                {
                    if (pad + 1 < i)
                    {
                        if (endFolder) s.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
                        endFolder = false;

                        // Runs whose value equals LanguageRow are omitted entirely.
                        if (OwnerToken != LanguageRow)
                        {
                            int e = 1;
                            // On the final step y is already the last key of the run, so nothing
                            // is subtracted.
                            if (i == SolreturnProtection.Count) e = 0;
                            s.Append(Anchor.LoadLayout(start) + " " + Anchor.LoadLayout(Convert.ToInt32(y - e).ToString() + " "));
                            s.Append(OwnerToken.ToString() + TPdfTokens.NewLine);
                        }
                    }
                    else
                    {
                        if (!folder)
                        {
                            if (endFolder) s.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
                            endFolder = false;

                            s.Append(Convert.ToInt32(start).ToString() + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
                            endFolder = true;
                        }
                        else
                        {
                            s.Append(' ');
                        }
                        s.Append(OwnerToken);
                    }

                    folder = start + 1 == y;
                    start = y;
                    pad = i;
                    OwnerToken = r;
                }
            }

            if (endFolder) s.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
            s.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return s.ToString();
        }
    }
}
