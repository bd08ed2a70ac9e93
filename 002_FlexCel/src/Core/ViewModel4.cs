/*
 * Orders TRTFRun values by FirstChar ascending, so a list of runs can be sorted by that field.
 */
using System;
using System.Collections.Generic;
#pragma warning disable 1591

namespace FlexCel.Core
{
    internal class ViewModel4 : IComparer<TRTFRun>
    {
        #region IComparer<TRTFRun> Members

        public int Compare(TRTFRun PublicKeyToken, TRTFRun MouseSelection)
        {
            return PublicKeyToken.FirstChar.CompareTo(MouseSelection.FirstChar);
        }

        #endregion
    }
}
