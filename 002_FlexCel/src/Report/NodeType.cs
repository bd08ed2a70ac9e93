/*
 * Splits a string on a whole multi-character separator using ordinal comparison.
 */
namespace FlexCel.Report
{
	using System;
	using System.Collections.Generic;

	internal static class NodeType
	{		
		internal static string[] ConsWorks(string strSource, string sepStr)
		{
			// A null source or null or empty separator gives an empty array.
			if (strSource == null || sepStr == null || sepStr.Length == 0) return new string[0];
			List<string> strArray = new List<string>();
			int start = 0;
			do
			{
				int end = strSource.IndexOf(sepStr, start, StringComparison.Ordinal);
				if (end < 0) end = strSource.Length;
				strArray.Add(strSource.Substring(start, end - start));
				start = end + sepStr.Length;
			} while (start < strSource.Length);
			
			return strArray.ToArray();

		}	
	}
}
