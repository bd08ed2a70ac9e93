using System;
using System.Collections;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Orders entries by RouteLength alone, so entries with equal RouteLength compare as equal and
	/// their relative order after a sort is not defined.
	/// </summary>
	internal class ResultEmitter: IComparer<FoodTypeInfo>
	{
		#region IComparer<FoodTypeInfo> Members

		/// <summary>
		/// Compares two objects.
		/// </summary>
		/// <param name="FailingScanLine">First object of the comparison.</param>
		/// <param name="BodyReference">Second object of the comparison.</param>
		/// <returns>&gt;0 if Obj1 is bigger than O2, 0 if they are equal, and &lt;0 if Obj1 is smaller than O2</returns>
		public int Compare(FoodTypeInfo FailingScanLine, FoodTypeInfo BodyReference)
		{
			return FailingScanLine.RouteLength.CompareTo(BodyReference.RouteLength);
		}
		#endregion
	}
}
