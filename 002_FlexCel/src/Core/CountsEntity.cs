/*
 * Orders SystemStart items by their IncrementRole strings, using ordinal, culture-independent,
 * case-sensitive comparison.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class CountsEntity: IComparer<SystemStart>
	{
		public int Compare(SystemStart x, SystemStart y)
		{
            return string.Compare(x.IncrementRole, y.IncrementRole, StringComparison.Ordinal);
		}
	}

}
