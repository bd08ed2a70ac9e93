using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// Compares ranges by their top row and then by their left column.
	/// </summary>
	internal class SparkleWatcher: IComparer<Int32ToEnum>
	{
		public int Compare(Int32ToEnum dataRow2, Int32ToEnum kid)
		{
			// Ties on the top row fall back to the left column.
			if (dataRow2.LocationsBag != kid.LocationsBag)
				return dataRow2.LocationsBag.CompareTo(kid.LocationsBag);

			return dataRow2.Friend.CompareTo(kid.Friend);
		}
	}
}
