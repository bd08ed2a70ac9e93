/*
 * Compares OrderViewModel values as inclusive ranges Frozen..FourthEventId, where overlapping
 * ranges count as equal, so a one-code query finds the range that holds it.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class DomainImplB: IComparer<OrderViewModel>
	{
		#region IComparer<OrderViewModel> Members
		public int Compare(OrderViewModel a, OrderViewModel b)
		{
			if (a.FourthEventId < b.Frozen) return - 1;
			if (b.FourthEventId < a.Frozen) return 1;
			return 0;
		}
		public static DomainImplB Isflat32 = new DomainImplB();
		#endregion
	}
}
