/*
 * Extends CommitInfo with an NLogHttpModule reference and orders instances by its Assign value;
 * Table1 must be non-null on both sides, or CompareTo throws NullReferenceException.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region TypeIconCache
    class TypeIconCache : CommitInfo, System.IComparable<TypeIconCache>
    {
        public NLogHttpModule Table1;

        public TypeIconCache(int SuperProp, int UselessOption2, int BucketColumn, int Verifier,
            NLogHttpModule LookupEF1MicroPIA) : base(SuperProp, UselessOption2, BucketColumn, Verifier)
        {
            Table1 = LookupEF1MicroPIA;
        }
        public int CompareTo(TypeIconCache MasterStatus)
        {
            return Table1.Assign.CompareTo(MasterStatus.Table1.Assign);
        }
    }
    #endregion
}
