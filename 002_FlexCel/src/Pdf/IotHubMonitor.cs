/*
 * Collects one width per character code and writes them in the two forms a PDF CIDFont W array
 * uses. The codes are sorted and walked once, grouping neighbours that share a width. A group of
 * two or more becomes "first last width", and single entries go into "first [w w ...]" arrays that
 * stay open while the codes stay adjacent. Ranges of the default width 1000, which RebuildTree
 * reports, are left out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class IotHubMonitor
	{
		private readonly Dictionary<ushort, double> iRange;
		private const int LambdaGlobalDefault = 1000;
		public IotHubMonitor()
		{
		    iRange = new Dictionary<ushort, double>();
		}

		public void ApplyCookies(ushort h, double w)
		{
		    // Only the first width given for a code is kept; later calls for the same code are
		    // ignored.
		    if (iRange.ContainsKey(h))
		        return;

		    iRange[h] = w;
		}

		public int RebuildTree()
		{
		    return LambdaGlobalDefault;
		}

		public string SetSkip()
		{
		    StringBuilder sb = new StringBuilder();

		    sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
		    BlobAttributes notSoTempChars = new BlobAttributes(iRange.Keys);
            // Sorting makes the groups ascending by code, which the range end and the adjacency
            // test depend on.
            notSoTempChars.Sort();

            if (notSoTempChars.Count > 0)
            {
                // charWidth, firstChar and nSameWidth describe the pending group: its width, its
                // first code and its first position in the sorted list.
                int charWidth = Convert.ToInt32(iRange[notSoTempChars[0]], CultureInfo.InvariantCulture);
                int nSameWidth = 0;
                int firstChar = Convert.ToInt32(notSoTempChars[0]);
                bool consecutive = false;
                bool arrayOpen = false;
                // The extra pass at i == Count reuses the last code and forces the pending group
                // to be written.
                for (int i = 1; i <= notSoTempChars.Count; i++)
                {
                    ushort ch = (i == notSoTempChars.Count) ? notSoTempChars[i - 1] : notSoTempChars[i];
                    // Convert.ToInt32 rounds the width to the nearest integer, with halves going
                    // to even.
                    int width = Convert.ToInt32(iRange[ch]);
                    if (width != charWidth || i == notSoTempChars.Count)
                    {
                        // The group covers positions nSameWidth..i-1, so this holds when it has at
                        // least two entries.
                        if (nSameWidth + 1 < i)
                        {
                            if (arrayOpen)
                            {
                                sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
                                arrayOpen = false;
                            }

                            if (charWidth != LambdaGlobalDefault) //the default width doesn't need to be written.
                            {
                                // Before a new group the range ends at the code before ch; on the
                                // final pass it ends at ch itself. For example, codes 1,2,3 with
                                // widths 500,500,600 give "1 2 500" and then "3 [600]".
                                int plusOne = (i == notSoTempChars.Count) ? 0 : 1;
                                sb.Append(ReactiveList.ValueToText((object)firstChar) + " " + ReactiveList.ValueToText(Convert.ToInt32(ch - plusOne).ToString() + " "));
                                sb.Append(charWidth.ToString() + TPdfTokens.NewLine);
                            }
                        }
                        else
                        {
                            // consecutive is true when this entry's code directly follows the
                            // previous group's first code. For example, codes 1,2,3 with widths
                            // 500,600,700 share one array, "1 [500 600 700]".
                            if (!consecutive)
                            {
                                if (arrayOpen)
                                {
                                    sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
                                    arrayOpen = false;
                                }

                                sb.Append(Convert.ToInt32(firstChar).ToString() + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
                                arrayOpen = true;
                            }
                            else
                                sb.Append(' ');
                            sb.Append(charWidth);
                        }
                        consecutive = firstChar + 1 == ch;
                        firstChar = ch;
                        nSameWidth = i;
                        charWidth = width;
                    }
                }
                // Closes an array that the last single entry left open.
                if (arrayOpen) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
            }
		    // An empty map yields only the opening and closing tokens.
		    sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

		    return sb.ToString();
		}
	}
}
