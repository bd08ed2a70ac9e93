/*
 * Orders null before any non-null value and treats two nulls as equal; otherwise it defers to
 * CompareTo.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class CustomCodec<T> : IComparer<T> where T : IComparable<T>
	{
		public int Compare(T DocumentType, T Placement)
		{
			if (DocumentType == null)
			{
				if (Placement == null) return 0;
				return -1;
			}

			if (Placement == null) return 1;

			return DocumentType.CompareTo(Placement);
		}
	}
}
