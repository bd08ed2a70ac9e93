/*
 * Collects one number per 16-bit key and writes them all as one bracketed token list sorted by
 * key. A value shared by several keys becomes a start, end and value triple. Other keys appear
 * inside a bracketed list after their starting key. Only the first value stored for a key counts,
 * and triples whose value equals the constant returned by ExecuteBatch are left out.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace FlexCel.Pdf
{
    internal class Twitter
    {
        private readonly Dictionary<ushort, double> CommitCountEnv;

        private const int IgnoreReturn = 1000;

        public Twitter()
        {
            CommitCountEnv = new Dictionary<ushort, double>();
        }

        /// <summary>
        /// A repeated key is ignored, so adding 5→600 and then 5→700 keeps 600.
        /// </summary>
        public void PopulateStore(ushort IsolationLevel, double IsGeneral)
        {
            if (CommitCountEnv.ContainsKey(IsolationLevel))
                return;

            CommitCountEnv[IsolationLevel] = IsGeneral;
        }

        public int ExecuteBatch()
        {
            return Twitter.IgnoreReturn;
        }

        public string ReadXmlDoc()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

            HistoryPad NameSpaces = new HistoryPad(CommitCountEnv.Keys);
            NameSpaces.Sort();

            // With no keys the result is just the open and close array tokens.
            if (NameSpaces.Count <= 0)
            {
                sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
                return sb.ToString();
            }

            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 500.5 gives 500.
            // It throws OverflowException outside the int range.
            int num = Convert.ToInt32(CommitCountEnv[NameSpaces[0]], System.Globalization.CultureInfo.InvariantCulture);
            int lastInd = 0;
            int startInd = Convert.ToInt32(NameSpaces[0]);
            bool lastWasHook = false;
            bool missingArray = false;

            // The loop runs one step past the last key and reuses that key at i == Count, so the
            // pending group still gets written. For example, 1→500, 2→500, 3→600 yields the triple
            // 1 2 500 and then 3 [600].
            for (int i = 1; i <= NameSpaces.Count; i++)
            {
                ushort entryKey = i == NameSpaces.Count ? NameSpaces[i - 1] : NameSpaces[i];
                int entryVal = Convert.ToInt32(CommitCountEnv[entryKey]);

                if (entryVal != num || i == NameSpaces.Count)
                {
                    if (lastInd + 1 < i) //at least one hook written and last NameSpaces.Item(i) did not correspond to the hooks written. Also will write the last NameSpaces.Item(i).
                    {
                        if (missingArray)
                        {
                            sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
                        }
                        missingArray = false;
                        if (num != Twitter.IgnoreReturn)
                        {
                            // The triple ends at entryKey minus one, except on the final pass,
                            // where it ends at the last key itself.
                            int count2 = 1;
                            if (i == NameSpaces.Count) count2 = 0;
                            sb.Append(LogWriter.RemoveHandlers(startInd) + " " + LogWriter.RemoveHandlers(Convert.ToInt32(entryKey - count2).ToString() + " "));
                            sb.Append(num.ToString() + TPdfTokens.NewLine);
                        }
                    }
                    else //continues a hook
                    {
                        // A single key opens a new list after its key, first closing any list
                        // still open. If that key directly follows the previous one, its value
                        // joins the open list after a space instead.
                        if (!lastWasHook)
                        {
                            if (missingArray)
                            {
                                sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
                            }
                            missingArray = false;
                            sb.Append((Convert.ToInt32(startInd) + " " + TPdfTokens.GetString(TPdfToken.OpenArray)));
                            missingArray = true;
                        }
                        else
                        {
                            sb.Append(' ');
                        }

                        sb.Append(num);
                    }

                    // lastInd and num record where the next group starts and its value.
                    // lastWasHook notes whether the new key comes right after the previous start
                    // key.
                    lastWasHook = startInd + 1 == entryKey;

                    startInd = entryKey;

                    lastInd = i;
                    num = entryVal;
                }
            }

            // Closes a list left open by the final key before the outer bracket is added.
            if (missingArray)
            {
                sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
            }

            sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return sb.ToString();
        }
    }
}
