/*
 * Splits a string into pieces at each occurrence of a separator, using ordinal comparison.
 */
namespace FlexCel.Report
{
	using System;
	using System.Collections.Generic;
	using FlexCel.Core;

	internal static class IsMatch
	{
		internal static string[] DoBuildToolBar(string str, string separator)
		{
			if (str == null || separator == null || separator.Length == 0) return FlexCel.Core.ValidateResult.GetStringIndex<string>();

			List<string> l = new List<string>();

			// Examples: "a,,b" gives a, an empty piece, then b; "a," gives only a, because the
			// loop stops at the end; "" gives one empty piece.
			int pos = 0;
			do
			{
				int newPos = str.IndexOf(separator, pos, StringComparison.Ordinal);
				if (newPos < 0) newPos = str.Length;
				l.Add(str.Substring(pos, newPos - pos));
				pos = newPos + separator.Length;
			}
			while (pos < str.Length);

			return l.ToArray();
		}
	}
}
