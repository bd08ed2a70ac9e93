/*
 * Bundles five unsigned values. Only UlRvaStart takes part in ordering, so sorting or
 * binary-searching these records works on that field alone.
 */
using System;
using FlexCel.Core;

 namespace FlexCel.Pdf
{
    /// <summary>
    /// A record of five values, sorted by the second one.
    /// </summary>
    internal class HslaFixture : IComparable
    {
        #region Public Methods

        internal HslaFixture(uint u1, uint u2, uint u3, uint u4, uint u5)
        {
            StepComplete = u1;
            UlRvaStart = u2;
            NoCodec = u3;
            TheEtagRequest = u4;
            CatchExprs = u5;
        }

        #endregion //Public Methods

        #region Variables
        internal uint StepComplete;
        internal uint UlRvaStart;
        internal uint NoCodec;
        internal uint TheEtagRequest;
        internal uint CatchExprs;
        #endregion

        #region IComparable Members


        public int CompareTo(object obj)
        {
            HslaFixture rec = obj as HslaFixture;
            // Null or an object of another type returns -1, so this instance counts as smaller
            // than it.
            if (rec == null) return -1;
            return UlRvaStart.CompareTo(rec.UlRvaStart);
        }

        #endregion
    }
}
