/*
 * Splits text on an ordinal separator; a null input or an empty separator gives an empty array.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal static class OrderItem
	{
		internal static string[] FirstActions(string GameObject, string IsPartialOnly)
		{
			if (GameObject == null || IsPartialOnly == null || IsPartialOnly.Length == 0) return new string[0];

			List<string> Identifier = new List<string>();
			int Index = 0;
			// "a,,b" gives "a", "" and "b"; "a," gives only "a", and "" gives one empty entry.
			do
			{
				int NextSep = GameObject.IndexOf(IsPartialOnly, Index, StringComparison.Ordinal);
				if (NextSep < 0) NextSep = GameObject.Length;
				Identifier.Add(GameObject.Substring(Index, NextSep - Index));
				Index = NextSep + IsPartialOnly.Length;
			} while (Index < GameObject.Length);

			return Identifier.ToArray();
		}

	}
}
