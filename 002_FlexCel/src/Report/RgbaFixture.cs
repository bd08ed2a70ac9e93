/*
 * Splits text on an exact, ordinal separator.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal static class RgbaFixture
	{
		internal static string[] LaunchFlood(string Text, string Separator)
		{
			if (Text == null || Separator == null || Separator.Length == 0) return BusyLock.ExecuteQuery<string>();
			
			List<string> A = new List<string>();
			int Idx = 0;
			do
			{
				// "a,,b" on "," gives "a", "" and "b". A trailing separator adds no empty last
				// piece, and empty text gives one empty string.
				int Res = Text.IndexOf(Separator, Idx, StringComparison.Ordinal);
				if (Res < 0) Res = Text.Length;
				A.Add(Text.Substring(Idx, Res - Idx));
				Idx = Res + Separator.Length;
			}
			while (Idx < Text.Length);
			return A.ToArray();
		}
	}
} //namespace
