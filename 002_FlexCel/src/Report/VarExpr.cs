/*
 * Parses a comma-separated sort list into one entry per item. Each entry holds the field text and
 * a flag that is set when the item ends in DESC.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal struct VarExpr
    {
        internal string IpString;
        internal bool OnComplete;

        public static VarExpr[] SendDelete(string aSortString)
        {
            // A null input gives null, not an empty array.
            if (aSortString == null) return null;
            string[] ids = aSortString.Split(new char[] { ',' });

            VarExpr[] res = new VarExpr[ids.Length];
            for (int i = 0; i < res.Length; i++)
            {
                res[i] = new VarExpr();
                string txt = ids[i].Trim();
                int j = txt.LastIndexOf(' ');
                res[i].IpString = txt;

                // The suffix must be at least two characters after the last space. Example: "Name
                // desc" gives "Name" with OnComplete true, and "Name ASC" gives "Name" with it
                // false. "First Name" keeps the whole text, because "Name" is neither keyword.
                if (j > 0 && j < txt.Length - 2)
                {
                    string order = txt.Substring(j + 1).Trim();
                    if (string.Equals(order, "DESC", System.StringComparison.OrdinalIgnoreCase))
                    {
                        res[i].OnComplete = true;
                        res[i].IpString = txt.Substring(0, j).Trim();
                    }
                    else if (string.Equals(order, "ASC", System.StringComparison.OrdinalIgnoreCase))
                    {
                        res[i].IpString = txt.Substring(0, j).Trim();
                    }
                }
            }
            return res;
        }
    }
}
