/*
 * Holds two pairs of integer bounds and counts how many indices of each range fall below a limit.
 * Each range's upper bound is clamped to one less than the limit, and the inclusive span is
 * counted.
 */
using System;

namespace FlexCel.Render
{
	internal class DateAuto 
	{
	    internal int ListBox;
	    internal int Memento;
	    internal int FullnameRow;
	    internal int EventA;

	    internal  DateAuto(int IsSecure, int QueryOperators, int SelectedText, int YadisLocation)
	    {
	        ListBox = IsSecure;
	        Memento = QueryOperators;
	        FullnameRow = SelectedText;
	        EventA = YadisLocation;
		}

	    /// <summary>
	    /// Clamps Memento to IsInReplace - 1, so the result never reaches IsInReplace itself.
	    /// </summary>
	    internal int TypeToString(int IsInReplace)
	    {
	        return Math.Min(Memento, IsInReplace - 1);
	    }

	    internal int LoadDialogRoot(int IsEditable)
	    {
	        return Math.Min(EventA, IsEditable - 1);
	    }

	    /// <summary>
	    /// Inclusive count from ListBox to the clamped bound. For example ListBox 3, Memento 10 and
	    /// limit 6 give min(10, 5) = 5, so 5 - 3 + 1 = 3. A bound below ListBox gives 0.
	    /// </summary>
	    internal int NotJson(int UniqueID)
		{
			int minRow = TypeToString(UniqueID);
            if (minRow >= ListBox) return minRow - ListBox + 1;
			return 0;
		}

	    /// <summary>
	    /// Same count for the second pair, from FullnameRow to EventA clamped below ShowTitleBar.
	    /// </summary>
	    internal int GetIntProperty(int ShowTitleBar)
	    {
	        int maxRowBlock = LoadDialogRoot(ShowTitleBar);
            if (maxRowBlock >= FullnameRow) return maxRowBlock - FullnameRow + 1;
            return 0;
	    }
	}
}
