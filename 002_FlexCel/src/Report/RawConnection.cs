/*
 * Parses a comma-separated sort list such as "Name DESC, City" into entries that each hold a field
 * text and a descending flag. A trailing ASC or DESC word, in any case, is removed from the field
 * text, and any other last word stays part of it. A null list gives null, and an empty item gives
 * an entry with empty text.
 */
#pragma warning disable 1591

using System;

namespace FlexCel.Report
{
    internal struct RawConnection
    {
        internal string InternalTcp;
        internal bool ConditionRole;

        public static RawConnection[] IsSimpleEvent(string DomainWildcard)
        {
            if (DomainWildcard == null) return null;
            string[] SortItems = DomainWildcard.Split(',');
            RawConnection[] Result = new RawConnection[SortItems.Length];
            for (int i = 0; i < Result.Length; i++)
            {
                Result[i] = new RawConnection();
                string SortString = SortItems[i].Trim();
                int p = SortString.LastIndexOf(' ');
                Result[i].InternalTcp = SortString;
                // p > 0 requires text before the space, and p < Length - 2 requires at least two
                // characters after it. Example: "Name DESC" has p = 4 and Length 9, so "DESC" is
                // checked.
                if (p > 0 && p < SortString.Length - 2)
                {
                    string S = SortString.Substring(p + 1).Trim();
                    if (string.Equals(S, "DESC", StringComparison.OrdinalIgnoreCase))
                    {
                        Result[i].ConditionRole = true;
                        Result[i].InternalTcp = SortString.Substring(0, p).Trim();
                    }
                    else if (string.Equals(S, "ASC", StringComparison.OrdinalIgnoreCase))
                    {
                        Result[i].InternalTcp = SortString.Substring(0, p).Trim();
                    }
                }
            }
            return Result;
        }
    }
}
