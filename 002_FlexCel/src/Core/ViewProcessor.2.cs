/*
 * A comparer that puts null before any value and treats two nulls as equal; otherwise it uses
 * CompareTo.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class ViewProcessor<T> : IComparer<T> where T : IComparable<T>
	{
		public int Compare(T IsTableEntity, T UserUrl)
		{
			if (IsTableEntity == null)
			{
				if (UserUrl == null) return 0;
				return -1;
			}
			
			if (UserUrl == null) return 1;
			return IsTableEntity.CompareTo(UserUrl);
		}
	}
}
