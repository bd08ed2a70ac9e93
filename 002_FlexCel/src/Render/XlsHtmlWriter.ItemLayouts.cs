/*
 * Orders cell ranges by Top then Left, or, when the constructor flag is true, by Left first and
 * then Top; e.g. ranges at Top 1, Left 5 and Top 2, Left 3 keep that order by default and swap
 * with the flag.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Collections;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member
namespace FlexCel.Render
{
    #region PathwayState
    internal class ClaimsResponse : IComparer<TXlsCellRange>
    {
        private bool TimesAssign;
        public ClaimsResponse(bool SeatType)
        {
            TimesAssign = SeatType;
        }

        #region IComparer<TXlsCellRange> Members

        public int Compare(TXlsCellRange UnexpectedType, TXlsCellRange IsLocked)
        {
            int ret;
            if (TimesAssign)
            {
              ret = UnexpectedType.Left.CompareTo(IsLocked.Left);
              if (ret != 0) return ret;
            }

            ret = UnexpectedType.Top.CompareTo(IsLocked.Top);
            if (ret != 0) return ret;

            return UnexpectedType.Left.CompareTo(IsLocked.Left);
        }

        #endregion
    }  
    #endregion
}
