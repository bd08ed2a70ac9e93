/*
 * Splits text on every ordinal match of a separator. Null text, or a null or empty separator,
 * gives an empty array, and a trailing separator adds no empty piece, so "a,b," gives a and b.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	static class IsPixel
	{
		internal static string[] WaitForTimer(string ByteProperty, string IsAbsoluteUrl)
		{
			if (ByteProperty == null || IsAbsoluteUrl == null || IsAbsoluteUrl.Length == 0)
				return new string[]{};

			List<string> Result = new List<string>();

			int CurPos = 0;
			do
			{
				int NewPos = ByteProperty.IndexOf(IsAbsoluteUrl, CurPos, System.StringComparison.Ordinal);
				if (NewPos < 0) NewPos = ByteProperty.Length;
				Result.Add(ByteProperty.Substring(CurPos, NewPos - CurPos));

				CurPos = NewPos + IsAbsoluteUrl.Length;
			} while (CurPos < ByteProperty.Length);

			return Result.ToArray();
		}
	}
}
