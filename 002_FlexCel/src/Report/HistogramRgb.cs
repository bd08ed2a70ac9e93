/*
 * Parses a comma-separated sort text such as "Name DESC, Date" into one entry per field. PageSize
 * holds the field text, and LowerBound is true for descending. Null input gives null.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal struct HistogramRgb
    {
        internal string PageSize;
        internal bool LowerBound;

        public static HistogramRgb[] DoSerialize(string sortText)
        {
            if (sortText == null) return null;
            string[] vals = sortText.Split(',');
            HistogramRgb[] ret = new HistogramRgb[vals.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new HistogramRgb();
                string s = vals[i].Trim();
                int pos = s.LastIndexOf(' ');
                ret[i].PageSize = s;
                // The last word is checked only when at least two characters follow the last
                // space. "Name DESC" gives "Name" and true; "Name ASC" gives "Name"; any other
                // last word keeps the whole text.
                if (pos > 0 && pos < s.Length - 2)
                {
                    string end = s.Substring(pos + 1).Trim();
                    if (string.Equals(end, "DESC", StringComparison.OrdinalIgnoreCase))
                    {
                        ret[i].LowerBound = true;
                        ret[i].PageSize = s.Substring(0, pos).Trim();
                    }
                    else if (string.Equals(end, "ASC", StringComparison.OrdinalIgnoreCase))
                    {
                        ret[i].PageSize = s.Substring(0, pos).Trim();
                    }
                }
            }
            return ret;
        }
    }
}
