/*
 * Holds two integers and orders instances by FlushTimer only, which is set from q1; TheMimetypes
 * comes from q3 and plays no part in ordering.
 */
using System;

 namespace FlexCel.Pdf
{
    /// <summary>
    /// A pair of values, sorted by the first one.
    /// </summary>
    internal class RgbaFunction : IComparable
    {
        #region Public Methods

        internal RgbaFunction(int q1, int q3)
        {
            FlushTimer = q1;
            TheMimetypes = q3;
        }

        #endregion //Public Methods

        #region Variables
        internal int FlushTimer;
        internal int TheMimetypes;
        #endregion

        #region IComparable Members


        public int CompareTo(object obj)
        {
            RgbaFunction rec = obj as RgbaFunction;
            // Null or a different type returns -1, which ranks this instance first.
            if (rec == null) return -1;
            return FlushTimer.CompareTo(rec.FlushTimer);
        }

        #endregion
    }
}
