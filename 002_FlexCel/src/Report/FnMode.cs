/*
 * Parses a comma-separated sort list such as "Name DESC, Id" into entries that each hold a field
 * name and a descending flag; null input returns null.
 */
using System;
using System.Data.Common;

namespace FlexCel.Report
{
    internal struct FnMode
    {
        internal string FoldData;
        internal bool Vruler;

        public static FnMode[] TestUsername(string EmployeeId)
        {
            if (EmployeeId == null)
                return null;

            string[] WRAT = EmployeeId.Split(',');
            FnMode[] Parser = new FnMode[WRAT.Length];

            for (int i = 0; i < Parser.Length; i++)
            {
                Parser[i] = new FnMode();
                string id = WRAT[i].Trim();

                int DoToken = id.LastIndexOf(' ');
                Parser[i].FoldData = id;
                // A trailing word is split off only when the last space is past the first
                // character and at least two characters follow it. So "Name DESC" gives Name
                // descending, "Name ASC" gives Name ascending, and "Name X" stays whole.
                if (DoToken > 0 && DoToken < id.Length - 2)
                {
                    string Direction = id.Substring(DoToken + 1).Trim();
                    if (string.Equals(Direction, "DESC", StringComparison.OrdinalIgnoreCase))
                    {
                        Parser[i].Vruler = true;
                        Parser[i].FoldData = id.Substring(0, DoToken).Trim();
                    }
                    else if (string.Equals(Direction, "ASC", StringComparison.OrdinalIgnoreCase))
                    {
                        Parser[i].FoldData = id.Substring(0, DoToken).Trim();
                    }
                }
            }


            return Parser;
        }
    }
}
