#nullable disable
using FlexCel.Core;
using System;

namespace FlexCel.Pdf
{
    internal class TTableRecord : IComparable 
    {
        internal uint NthdayOfWeek;
        internal uint ComparisonFunc; 
        internal uint DRightToLeft; 
        internal uint TheSimpleChain;
        internal uint Filter3;


        internal TTableRecord(uint returned, uint cannotInitialized, uint dependDirection, uint bigr, uint bighten)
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
        /// ComparisonFunc in no set order among themselves. Anything that is not a TTableRecord
        /// sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            TTableRecord b = obj as TTableRecord;
            if (b == null) return -1;
            return ComparisonFunc.CompareTo(b.ComparisonFunc);
        }
        #endregion
    }
}
