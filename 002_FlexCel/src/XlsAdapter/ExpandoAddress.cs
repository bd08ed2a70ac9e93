/*
 * Pairs a cell range with a conditional-format rule so that ranges sort by that rule's priority.
 */
using System;

using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	class ExpandoAddress: TCellRangeRecord, IComparable<ExpandoAddress>
	{
		[Borrower]
		public TCondFmtRule Inherit;
		public ExpandoAddress(int firstValue, int secondValue, int thirdValue, int fourthValue, TCondFmtRule inherit)
			: base(firstValue, secondValue, thirdValue, fourthValue)
		{
			Inherit = inherit;
        }

		public int CompareTo(ExpandoAddress other)
		{
			// Returning -1 puts a null other after this instance.
			if (other == null) return -1;
			return Inherit.Priority.CompareTo(other.Inherit.Priority);
		}
	}
}
