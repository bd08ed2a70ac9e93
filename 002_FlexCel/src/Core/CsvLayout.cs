/*
 * Compares characters by their uppercase forms, so 'a' and 'A' are equal.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class CsvLayout : IComparer<char>
	{
		#region IComparer<char> Members

		public int Compare(char x, char y)
		{
			return Char.ToUpper(x).CompareTo(Char.ToUpper(y));
		}

		#endregion
	}
}
