/*
 * Sorts shape properties by PropertyCustom in ascending order. Null entries sort after all
 * non-null ones, and two nulls compare as equal.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class NetworkSender : IComparer<TShapeProperties>
	{
		#region IComparer<TShapeProperties> Members

		public int Compare(TShapeProperties x, TShapeProperties y)
		{
			if (x == null) return y != null? 1: 0;
			if (y == null) return -1;
			return x.PropertyCustom.CompareTo(y.PropertyCustom);
		}

		#endregion
	}
}
