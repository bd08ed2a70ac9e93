/*
 * Comparer that puts nulls before every other value, treats two nulls as equal, and otherwise uses
 * the first value's CompareTo.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class SimpleAnchor<T>:IComparer<T> where T:IComparable<T>
	{
		#region IComparer Members

		public int Compare(T WindowCommands, T Millis)
		{
			if (WindowCommands == null)
			{
				if (Millis == null) return 0;
				return -1;
			}
			if (Millis == null) return 1;

			return WindowCommands.CompareTo(Millis);
		}

		#endregion
	}
}
