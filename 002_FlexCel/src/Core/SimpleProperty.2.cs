using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class ConfigB<T>: IComparer<T> where T: IComparable<T> 
    {
        #region IComparer Members

        public int Compare(T x, T y)
        {
            // Nulls sort before every other value. For value types the null checks never match.
            if (x == null)
            {
                if (y == null) return 0;
                return -1;
            }
            if (y == null) return 1;
            return x.CompareTo(y);
        }

        #endregion
    }
}
