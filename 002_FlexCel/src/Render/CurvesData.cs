/*
 * Pairs an integer position with a double value and orders pairs by the value alone, so a sorted
 * list of them gives the original positions in ascending value order.
 */
using System;

namespace FlexCel.Render
{
    internal struct CurvesData : IComparable
    {
        internal int TypeFilters;

        internal double InputStream;

        internal CurvesData(int DefaultRadius, double CreateInstance)
        {
            TypeFilters = DefaultRadius;
            InputStream = CreateInstance;
        }

        #region IComparable Members
        public int CompareTo(object KeyNonceStore)
        {
            return InputStream.CompareTo(((CurvesData)KeyNonceStore).InputStream);
        }
        #endregion
    }
}
