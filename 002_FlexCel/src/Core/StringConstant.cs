/*
 * Case-insensitive char comparer that upper-cases both chars with current-culture rules before
 * comparing.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class StringConstant:IComparer<char>
	{
		#region IComparer Members

		public int Compare(char SelectionEnd, char ControllerName)
		{
			return char.ToUpper(SelectionEnd).CompareTo(char.ToUpper(ControllerName));
		}

		#endregion
	}
}
