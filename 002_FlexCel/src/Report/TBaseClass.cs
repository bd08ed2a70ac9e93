/*
 * Parses a sort string such as "Name DESC, Id" into one entry per comma-separated part, holding
 * the field text in Written1 and true in AlteredText for descending parts.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal struct TBaseClass
    {
        internal string Written1;
        internal bool AlteredText;
        
		public static TBaseClass[] AddPart(string SortString)
		{
			if (SortString == null) return null;
			
			string[] spl = SortString.Split(',');
			
			TBaseClass[] TOrder = new TBaseClass[spl.Length];
			for (int t = 0; t < TOrder.Length; t++)
			{
				TOrder[t] = new TBaseClass();
				string s = spl[t].Trim();
				int lastSpace = s.LastIndexOf(' ');
				TOrder[t].Written1 = s;
				// A trailing ASC or DESC is removed only if at least two characters follow the
				// last space; any other last word, as in "First Name", leaves the text whole.
				if (lastSpace > 0 && lastSpace < s.Length - 2)
				{
					string dir = s.Substring(lastSpace + 1).Trim();
					if (string.Equals(dir, "DESC", StringComparison.InvariantCultureIgnoreCase))
					{
						TOrder[t].AlteredText = true;
						TOrder[t].Written1 = s.Substring(0, lastSpace).Trim();
					}
					else if (string.Equals(dir, "ASC", StringComparison.InvariantCultureIgnoreCase))
					{
						TOrder[t].Written1 = s.Substring(0, lastSpace).Trim();
					}
				}
			}

			return TOrder;
		}
    }
}
