/*
 * Parses a comma-separated list such as "Name DESC, Id" into entries that each hold a column name
 * (RequestBodyKey) and a descending flag (LocalEndPoint). A trailing ASC or DESC, in any case, is
 * removed from the name. Any other last word stays part of the name.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal struct TryFinally
	{
		internal string RequestBodyKey;
		internal bool LocalEndPoint;

		/// <summary>
		/// Converts a string with column names into an array. The string can be: "Col1, col2, col3"
		/// </summary>
		public static TryFinally[] EvaluateArray(string filter)
		{
		
			// A null list gives null rather than an empty array.
			if (filter == null) return null;
			string[] res = filter.Split(',');
			TryFinally[] ret = new TryFinally[res.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = new TryFinally();
				string s = res[i].Trim();
				int lastSpace = s.LastIndexOf(' ');
				ret[i].RequestBodyKey = s;
				// The word after the last space must have at least two characters. "Price asc"
				// becomes "Price" with the flag false, and "First Name" keeps its full text.
				if (lastSpace > 0 && lastSpace < s.Length - 2)
				{
					string d = s.Substring(lastSpace + 1).Trim();
					if (string.Equals(d, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						ret[i].LocalEndPoint = true;
						ret[i].RequestBodyKey = s.Substring(0, lastSpace).Trim();
					}
					else if (string.Equals(d, "ASC", StringComparison.OrdinalIgnoreCase))
					{
						ret[i].RequestBodyKey = s.Substring(0, lastSpace).Trim();
					}
				}
			}
			return ret;
		}

	}
}
