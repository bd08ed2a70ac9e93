/*
 * Orders TShapeProperties by ascending SegmentLength, for sorting or searching lists of shapes.
 */
using System;

using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Render
{
	internal class SubModule: IComparer<TShapeProperties>
	{
		#region IComparer Members

		public int Compare(TShapeProperties left, TShapeProperties right)
		{
			return left.SegmentLength.CompareTo(right.SegmentLength);
		}

		#endregion
	}
}
