/*
 * Splits a comma-separated sort list into trimmed keys, each with its name and whether it is
 * descending; null input gives null.
 */
using System;
using FlexCel.Core;
using System.Linq.Expressions;

namespace FlexCel.Report
{
	struct KeyMatcher
	{
		internal string EventsRate;
		internal bool CloseText;

		public static KeyMatcher[] TryPrepare(string HasError)
		{
			if (HasError == null) return null;

			string[] keys = HasError.Split(new char[] { ',' });
			KeyMatcher[] r = new KeyMatcher[keys.Length];

			for (int i = 0; i < r.Length; i++)
			{
				r[i] = new KeyMatcher();
				string key = keys[i].Trim();
				int finalBlank = key.LastIndexOf(' ');
				r[i].EventsRate = key;

				// A trailing DESC or ASC word in any case is stripped, and DESC sets CloseText:
				// Name DESC gives Name, descending; without such a word the whole trimmed key is
				// kept.
				if (finalBlank > 0 && finalBlank < key.Length - 2)
				{
					string column = key.Substring(finalBlank + 1).Trim();
					if (string.Equals(column, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						r[i].CloseText = true;
						r[i].EventsRate = key.Substring(0, finalBlank).Trim();
					}
					else if (string.Equals(column, "ASC", StringComparison.OrdinalIgnoreCase))
					{
						r[i].EventsRate = key.Substring(0, finalBlank).Trim();
					}
				}
			}

			return r;
		}

	}
}
