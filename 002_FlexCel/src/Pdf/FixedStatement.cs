#nullable disable
using FlexCel.Core;
using System;

namespace FlexCel.Pdf
{
    internal class FixedStatement : IComparable 
    {
        internal uint NthdayOfWeek;
        internal uint ComparisonFunc; 
        internal uint DRightToLeft; 
        internal uint TheSimpleChain;
        internal uint Filter3;


        internal FixedStatement(uint returned, uint cannotInitialized, uint dependDirection, uint bigr, uint bighten)
        {
            NthdayOfWeek = returned;
            ComparisonFunc = cannotInitialized;
            DRightToLeft = dependDirection;
            TheSimpleChain = bigr;
            Filter3 = bighten;

        }

        #region IComparable Members
        /// <summary>
        /// Only ComparisonFunc is compared, so a sort by this order leaves entries with the same
        /// ComparisonFunc in no set order among themselves. Anything that is not a FixedStatement
        /// sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            FixedStatement b = obj as FixedStatement;
            if (b == null) return -1;
            return ComparisonFunc.CompareTo(b.ComparisonFunc);
        }
        #endregion
    }
}
