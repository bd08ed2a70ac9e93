/*
 * Holds one column of a sort specification: RequestToken is the column and Written2 is true for
 * descending order. CheckCounts builds one entry for each comma-separated part.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Parse the sort string into a list of columns, with their sort order.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	internal struct NamingStyle
	{
		internal string RequestToken;
		internal bool Written2;

		///<exclude/>
		public static NamingStyle[] CheckCounts(string CacheManager)
		{
			// A null string gives null, not an empty array.
			if (CacheManager == null) return null;

			string[] S = CacheManager.Split(',');
			NamingStyle[] Ret = new NamingStyle[S.Length];
			for (int i = 0; i < Ret.Length; i++)
			{
				Ret[i] = new NamingStyle();
				string Col = S[i].Trim();
				int SpacePos = Col.LastIndexOf(' ');
				Ret[i].RequestToken = Col;
				// The suffix must have at least two characters. "Name desc" gives Name,
				// descending, and "Price asc" gives Price, ascending. "Name x" or "Unit Price"
				// stays whole as the column.
				if (SpacePos > 0 && SpacePos < (Col.Length - 2)) 
				{
					string OrderStr = Col.Substring(SpacePos + 1).Trim();
					if (string.Equals(OrderStr, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						Ret[i].Written2 = true;
						Ret[i].RequestToken = Col.Substring(0, SpacePos).Trim();
					}
					else if (string.Equals(OrderStr, "ASC", StringComparison.OrdinalIgnoreCase))
					{
						Ret[i].RequestToken = Col.Substring(0, SpacePos).Trim();
					}
				}
			}

			return Ret;
		}

	}

}
