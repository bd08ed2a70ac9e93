/*
 * Records one width per character and renders all of them as a PDF widths array string.
 * WasObserved fills the shared dictionary, and RunTest sorts its keys and walks them once,
 * grouping neighbouring keys that have equal widths. A group of two or more keys is written as
 * "first last width". A lone key is written inside a "code [w w ...]" sub-array. MoveCaretDown1
 * returns the default width that RunTest leaves out for groups.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

using System.Collections.Generic;
namespace FlexCel.Pdf
{
    /// <summary>
    /// Collects character widths and writes them as a PDF widths array.
    /// </summary>
    internal class GotoStatement
    {
        Dictionary<char, double> data;
        /// <summary>
        /// Groups whose width equals this value are not written at all.
        /// </summary>
        private int defaultWidth = 1000;

        public GotoStatement()
        {
			data = new Dictionary<char, double>();
		}

        public void WasObserved(char a, double v)
        {
			// The first width recorded for a character wins, and any later values are ignored.
			if (data.ContainsKey(a)) return; // Only check the first.
            data[a] = v;
        }


        public int MoveCaretDown1()
        {
            return defaultWidth;
        }
        public string RunTest()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(SimpleTrigger.WriteAsync(TPdfToken.OpenArray));
            PushNegation ranges = new PushNegation(data.Keys);
            ranges.Sort();
            if (ranges.Count > 0)
            {
                int firstValue = Convert.ToInt32(data[ranges[0]], CultureInfo.InvariantCulture);
                int firstRangeIndex = 0;
                int firstRangeValue = Convert.ToInt32(ranges[0]);
                bool lastWasContiguous = false;
                bool alreadyOpen = false;
                // The loop runs one step past the end so the final group is flushed. At i == Count
                // it rereads the last key, and the check below is forced true.
                for (int i = 1; i <= ranges.Count; i++)
                {
                    char index = (i == ranges.Count) ? ranges[i - 1] : ranges[i];
                    int indexValue = Convert.ToInt32(data[index]);
                    if (indexValue != firstValue || i == ranges.Count)
                    {
                        // True when the group that just ended covers at least two sorted keys.
                        if (firstRangeIndex + 1 < i)
                        {
                            if (alreadyOpen)
                                sb.Append(SimpleTrigger.WriteAsync(TPdfToken.CloseArray) + SimpleTrigger.Increment);
                            alreadyOpen = false;

                            if (firstValue != defaultWidth)
                            {
                                // Mid-list, the range ends one below the key that starts the next
                                // group. At the end it ends on the last key itself.
                                int adder = (i == ranges.Count) ? 0 : 1;
                                sb.Append(Convert.ToString(firstRangeValue) + " " + Convert.ToString(Convert.ToInt32(index - adder)) + " ");
                                sb.Append(Convert.ToString(firstValue) + SimpleTrigger.Increment);
                            }
                        }
                        else
                        {
                            // A lone key opens a new "code [" sub-array, unless the previous group
                            // was also a lone key at the adjacent code; then its width is appended
                            // to that open array.
                            if (!lastWasContiguous)
                            {
                                if (alreadyOpen)
                                    sb.Append(SimpleTrigger.WriteAsync(TPdfToken.CloseArray) + SimpleTrigger.Increment);
                                alreadyOpen = false;
                                sb.Append(Convert.ToInt32(firstRangeValue) + " " + SimpleTrigger.WriteAsync(TPdfToken.OpenArray));
                                alreadyOpen = true;
                            }
                            else
                            {
                                sb.Append(" ");
                            }

							sb.Append(firstValue);
						}
                        // Example: A=500, B=500, C=600 gives "65 66 500" then "67 [600]". Here
                        // 65+1 is not 67, so C starts its own sub-array.
                        lastWasContiguous = (firstRangeValue + 1 == index);
                        firstRangeValue = index;
                        firstRangeIndex = i;
                        firstValue = indexValue;
                    }
                }
                if (alreadyOpen)
                    sb.Append(SimpleTrigger.WriteAsync(TPdfToken.CloseArray) + SimpleTrigger.Increment);
            }

            sb.Append(SimpleTrigger.WriteAsync(TPdfToken.CloseArray));
            return sb.ToString();
        }
    }
}
