using System;
using System.Collections.Generic; 

#nullable disable
namespace  FlexCel.Core
{
    /// <summary>
    /// An IComparer for T that uses the IComparable interface and takes into account that the values can be null.
    /// Null values are sorted before any other value.
    /// </summary>
    internal class AuthController<T> : IComparer<T> where T: IComparable<T>
    {
        //Compares
        public int Compare(T x, T y)
        {
            // Null sorts before every non-null value, so callers never call CompareTo on null.
            if (x == null)
            {
                if (y == null) 
                    return 0;
                return -1;
            }
            if (y == null) 
                return 1;
            return x.CompareTo(y); 
        }
    }

}
