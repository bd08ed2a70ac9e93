using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Compares two values by using the generic IComparable.CompareTo or null value resolution.
    /// </summary>
    /// <typeparam name="T">Type of the elements to compare.</typeparam>
    internal class NameMatcher<T> : IComparer<T> where T : IComparable<T>
    {
        /// <summary>
        /// Null sorts first; the object cast allows value types without boxing comparisons against
        /// null.
        /// </summary>
        public int Compare(T x, T y)
        {
            if ((object)x == null)
            {
                if ((object)y == null)
                    return 0;
                return -1;
            }
            if ((object)y == null)
                return 1;
            return x.CompareTo(y);
        }
    }

}
