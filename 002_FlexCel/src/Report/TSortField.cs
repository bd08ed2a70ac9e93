/*
 * Splits a comma-separated sort string into field names, each with a descending flag taken from a
 * trailing ASC or DESC.
 */
using System;

namespace FlexCel.Report
{
    /// <summary>
    /// Describes a sort field with a ASC/DESC flag.
    /// </summary>
	internal struct TSortField
	{
		internal string FieldName;
		internal bool Descending;


        public static TSortField[] Parse(string SortString)
        {
            // A null string gives null, while an empty string gives one entry with an empty name.
            if (SortString == null) return null;

            string[] Tmp = SortString.Split(',');
            TSortField[] Ret = new TSortField[Tmp.Length];

            for (int i = 0; i < Ret.Length; i++)
            {
                Ret[i] = new TSortField();
                string t = Tmp[i].Trim();
                int SpacePos = t.LastIndexOf(' ');

                Ret[i].FieldName = t;
                // The last word must have text before it and at least two characters: "Name DESC"
                // has its space at 4 and a length of 9, so the suffix is checked.
                if (SpacePos > 0 && SpacePos < t.Length - 2)
                {
                    string Desc = t.Substring(SpacePos + 1).Trim();
                    if (string.Equals(Desc, "DESC", StringComparison.OrdinalIgnoreCase))
                    {
                        Ret[i].Descending = true;
                        // "Name DESC" becomes "Name" with Descending true; any other last word
                        // stays part of the name.
                        Ret[i].FieldName = t.Substring(0, SpacePos).Trim();
                    }
                    else if (string.Equals(Desc, "ASC", StringComparison.OrdinalIgnoreCase))
                    {
                        Ret[i].FieldName = t.Substring(0, SpacePos).Trim();
                    }
                }
            }

            return Ret;
        }
	}
}
