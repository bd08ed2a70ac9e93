/*
 * Holds an immutable pair of integers and orders instances by WhereCriteria alone, so sorting a
 * collection arranges items by that first value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class InstanceOption : IComparable
    {
        internal readonly int WhereCriteria;
        internal readonly int Foldings;

        internal InstanceOption(int nStartId, int nCount)
        {
            WhereCriteria = nStartId;
            Foldings = nCount;
        }

        #region IComparable Members

        public int CompareTo(object objTo)
        {
            InstanceOption st2 = objTo as InstanceOption;
            // A null or non-InstanceOption argument makes this instance report itself as smaller;
            // equal WhereCriteria give 0 whatever Foldings holds.
            if (st2 == null) return -1;

            return WhereCriteria.CompareTo(st2.WhereCriteria);
        }

        #endregion
    }
}
