/*
 * Holds five unsigned 32-bit values and sorts by the second one, AllRequired, through IComparable.
 */
using System;

using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
    internal class SourceWithList: IComparable
    {
        internal UInt32 Coarseness;
        internal UInt32 AllRequired;
        internal UInt32 ValidateServer;
        internal UInt32 DefAttribute;
        internal UInt32 Typename;

        internal SourceWithList(UInt32 first, UInt32 sortKey, UInt32 third, UInt32 fourth, UInt32 fifth)
        {
            this.Coarseness = first;
            this.AllRequired = sortKey;
            this.ValidateServer = third;
            this.DefAttribute = fourth;
            this.Typename = fifth;
        }

        #region IComparable Members

        /// <summary>
        /// Orders only by AllRequired, so entries with equal AllRequired compare as 0 whatever
        /// their other fields hold. Any object that is not a SourceWithList, including null, makes
        /// this instance compare as -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            SourceWithList y = obj as SourceWithList;
            if (y == null) return -1;

            return this.AllRequired.CompareTo(y.AllRequired);
        }

        #endregion
    }
}
