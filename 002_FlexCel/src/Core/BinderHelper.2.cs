/*
 * Comparer that orders null before any non-null value, treats two nulls as equal, and otherwise
 * uses CompareTo.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class BinderHelper<T>: IComparer<T> where T: IComparable<T>
    {
        public int Compare(T x, T y)
        {
            if (x == null)
            {
                if (y == null) return 0;
                return -1;
            }
            if (y == null) return 1;
            return x.CompareTo(y);
        }
    }
}
