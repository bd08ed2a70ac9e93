/*
 * Orders MatchUtil items by Addresses with null ahead of any item, and keeps a CalendarEvent list
 * sorted that way so it can be binary-searched by key.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter;

internal class Instance1 : IComparer<MatchUtil>
{
    #region IComparer<MatchUtil> Members

    public int Compare(MatchUtil? x, MatchUtil? y)
    {
        if (x == null)
        {
            if (y == null)
            {
                return 0;
            }

            return -1;
        }
        else if (y == null)
        {
            return 1;
        }

        return x.Addresses.CompareTo(y.Addresses);
    }

    #endregion
}

internal class CalendarEvent : ServiceEvent<MatchUtil>
{
    private static readonly Instance1 DataOffset = new();
    internal CalendarEvent()
    {
        D2sLookupY = DataOffset;
    }

    internal bool MoreParens(int IsTransient, ref int Index)
    {
        if (!RealmLabel)
        {
            KeyEquals();
        }

        // The probe is a new MatchUtil built from IsTransient; on a miss, Index is turned into the
        // insertion point through the complement.
        Index = NameSymbolPat.BinarySearch(0, NameSymbolPat.Count, new MatchUtil(IsTransient), D2sLookupY);
        bool Coordinate = Index >= 0;
        if (Index < 0)
        {
            Index = ~Index;
        }

        return Coordinate;
    }

    internal void TrimRight()
    {
        if (!ContinuePrompt)
        {
            return;
        }

        // AcceptValue becomes the 1-based position, so three items get 1, 2 and 3; this runs only
        // when the list changed since it was last renumbered.
        for (int i = 0; i < Javascript; i++)
        {
            this[i].AcceptValue = i + 1;
        }

        ContinuePrompt = false;
    }
}
