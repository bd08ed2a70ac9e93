using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// Functions to parse different string structures.
	/// </summary>
	internal static class Selectors
	{
		/// <summary>
		/// Splits a "path" using the a separator character. it does not try to resolve if the path is relative or absolute.
		/// </summary>
		internal static string[] ReadPointers(string value, string CatchErrFi)
		{
			// A null value or an empty separator yields an empty array; an empty separator would
			// otherwise never advance.
			if ( value == null || CatchErrFi == null || CatchErrFi.Length == 0) return new string[0];

			List<string> pointers = new List<string>();
			int i = 0;
			do
			{
				int to = value.IndexOf(CatchErrFi, i, StringComparison.Ordinal);
				if (to < 0) to = value.Length;
				pointers.Add(value.Substring(i, to - i));
				// A trailing separator adds no empty last item: "a/b/" gives "a","b"; but "/a"
				// gives "","a".
				i = to + CatchErrFi.Length;
			} while (i < value.Length);

			return pointers.ToArray();
		}

	}
}
