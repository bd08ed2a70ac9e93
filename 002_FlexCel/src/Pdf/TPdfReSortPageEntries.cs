/*
 * OutliningData pairs two ints and sorts by VariantBool only; BeforePipeline is a plain pair of
 * uint values.
 */
using System;
#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal class OutliningData : IComparable
    {
        internal int VariantBool;
        internal int StateUnlocked;

        internal OutliningData(int trackingPoint, int indexInQuery)
        {
            VariantBool = trackingPoint;
            StateUnlocked = indexInQuery;
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            OutliningData r2 = obj as OutliningData;
            // A non-OutliningData sorts first. Equal VariantBool values compare as 0 regardless of
            // StateUnlocked, so their relative order after List.Sort is not fixed.
            if (r2 == null) return -1;

            int res;
            res = VariantBool.CompareTo(r2.VariantBool);
            return res;
        }

        #endregion
    }

    internal struct BeforePipeline
    {
        internal uint DaysOfMonth;
        internal uint SnFixup;

        internal BeforePipeline(uint firstValue, uint secondValue)
        {
            DaysOfMonth = firstValue;
            this.SnFixup = secondValue;
        }
    }
}
