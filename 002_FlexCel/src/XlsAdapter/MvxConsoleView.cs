/*
 * Comparer that orders AsyncAction items by ItemsControl, ascending, with null items sorted before
 * any non-null one and two nulls counted equal.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.XlsAdapter
{
	/// <exclude/>
 	internal class MvxConsoleView: IComparer<AsyncAction>
    {
        public int Compare(AsyncAction FollowUpDays, AsyncAction DisplayText)
        {
            if (FollowUpDays == null)
            {
                if (DisplayText == null)
                {
                    return 0;
                }
                return -1;
            }
            if (DisplayText == null)
            {
                return 1;
            }
            // Long.CompareTo sets the sign, so 5 against 9 gives a negative result.
            return FollowUpDays.ItemsControl.CompareTo(DisplayText.ItemsControl);
        }
    }
}
