/*
 * Orders MvxDebugTrace ranges for binary search. The first range is less when its ComboMap is
 * below the other's IsDateTime, greater in the reverse case, and equal when the two ranges
 * overlap.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System.Collections;
    #endregion

    #region Class MatchResult

    internal class MatchResult : System.Collections.Generic.IComparer<MvxDebugTrace>
    {
        public static MatchResult MultiThread = new MatchResult();
        #region IComparer Members

        public int Compare(MvxDebugTrace IsEditing, MvxDebugTrace RangeValidator)
        {
            if (IsEditing.ComboMap < RangeValidator.IsDateTime) return -1;
            if (RangeValidator.ComboMap < IsEditing.IsDateTime) return 1;
            return 0;
        }

        #endregion
    }
    #endregion
}
