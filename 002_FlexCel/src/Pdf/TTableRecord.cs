#nullable disable
using FlexCel.Core;
using System;

namespace FlexCel.Pdf
{
    internal class TTableRecord : IComparable 
    {
        internal uint TagPosition;
        internal uint SortKey; 
        internal uint CheckSum; 
        internal uint Offset;
        internal uint Length;


        internal TTableRecord(uint tagPosition, uint sortKey, uint checkSum, uint offset, uint length)
        {
            TagPosition = tagPosition;
            SortKey = sortKey;
            CheckSum = checkSum;
            Offset = offset;
            Length = length;

        }

        #region IComparable Members
        /// <summary>
        /// Only SortKey is compared, so a sort by this order leaves entries with the same
        /// SortKey in no set order among themselves. Anything that is not a TTableRecord
        /// sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            TTableRecord b = obj as TTableRecord;
            if (b == null) return -1;
            return SortKey.CompareTo(b.SortKey);
        }
        #endregion
    }
}
