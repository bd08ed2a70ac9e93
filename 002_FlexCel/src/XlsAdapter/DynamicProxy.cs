/*
 * Orders GivenCodeThen objects by ascending Id. A null item sorts before any non-null item, and
 * two nulls compare equal.
 */
using System.Collections.Generic;
using System;
using FlexCel.Core;
using System.Collections;

namespace FlexCel.XlsAdapter
{
#pragma warning disable 1591
internal class DynamicProxy: IComparer<GivenCodeThen>
{
		public int Compare(GivenCodeThen x, GivenCodeThen y)
		{
			if (x == null)
				return y== null? 0: -1;
			if (y== null) return 1;
			return  x.Id.CompareTo(y.Id);
		}

}
}
