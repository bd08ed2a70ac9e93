/*
 * Sorts DeletesEntity items ascending by CodeSize, then by IsSecondary; for LastfmBase these are
 * the Top and Left of its range.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class SByteConstant : System.Collections.Generic.IComparer<DeletesEntity>
    {
        #region IComparer<VisitorEntry Members

        public int Compare(DeletesEntity CornerRadius, DeletesEntity MenuBar)
        {
            if (CornerRadius.CodeSize != MenuBar.CodeSize) return CornerRadius.CodeSize.CompareTo(MenuBar.CodeSize);

            return CornerRadius.IsSecondary.CompareTo(MenuBar.IsSecondary);
        }

        #endregion


    }
}
