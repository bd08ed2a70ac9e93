/*
 * Splits a comma-separated sort string into one entry per field, with the field text in
 * LastCleaning and Lookups set when it ends in DESC. A trailing ASC is stripped and leaves Lookups
 * false; null input returns null.
 */
using System;

namespace FlexCel.Report
{
	internal struct WriteCommit
	{
		internal string LastCleaning;
		internal bool Lookups;

		public static WriteCommit[] ExecuteFind(string aSortString)
		{
			if (aSortString == null) return null;
			string[] ord = aSortString.Split(new char[] { ',' });
			WriteCommit[] all = new WriteCommit[ord.Length];
			for (int i = 0; i < all.Length; i++)
			{
				all[i] = new WriteCommit();
				string ca = ord[i].Trim();
				int d = ca.LastIndexOf(' ');
				all[i].LastCleaning = ca;
				// The space must have text before it and at least two characters after it; for
				// "Name DESC" the space is at 4, giving "Name" and Lookups true.
				if (d > 0 && d < ca.Length - 2)
				{
					string od = ca.Substring(d + 1).Trim();
					if (string.Equals(od, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						all[i].Lookups = true;
						all[i].LastCleaning = ca.Substring(0, d).Trim();
					}
					else
						if (string.Equals(od, "ASC", StringComparison.OrdinalIgnoreCase))
						{
							all[i].LastCleaning = ca.Substring(0, d).Trim();
						}
				}
			}
			return all;
		}
	}

}
