/*
 * Orders SepiaEffect items by LITERAL, placing null before any non-null item and treating two
 * nulls as equal.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{

	internal class MethodDefSig : IComparer<SepiaEffect>
	{

		public int Compare(SepiaEffect Aggregator, SepiaEffect ShowAsPopup)
		{
			if (Aggregator == null)
				if (ShowAsPopup == null) return 0;
				else return -1;
			if (ShowAsPopup == null) return 1;
			return Aggregator.LITERAL.CompareTo(ShowAsPopup.LITERAL);
		}
	}
}
