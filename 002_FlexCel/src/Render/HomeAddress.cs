/*
 * Orders TShapeProperties ascending by RepeatInterval using that field's CompareTo; equal
 * intervals compare as 0.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class HomeAddress : IComparer<TShapeProperties>
	{
		#region IComparer<TShapeProperties> Members

		public int Compare(TShapeProperties x, TShapeProperties y)
		{
			return x.RepeatInterval.CompareTo(y.RepeatInterval);
		}

		#endregion
	}
}
