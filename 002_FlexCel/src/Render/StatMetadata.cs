/*
 * Orders cell ranges by Top and then Left, or, when constructed with true, by Left and then Top.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class StatMetadata : IComparer<TXlsCellRange>
    {
        private bool ShowSpaces;

        public StatMetadata(bool ExpectedUser)
        {
            ShowSpaces = ExpectedUser;
        }

        public int Compare(TXlsCellRange PublicBlobName, TXlsCellRange HasNext)
        {
            int ret;
            if (ShowSpaces)
            {
                ret = PublicBlobName.Left.CompareTo(HasNext.Left);
                if (ret != 0) { return ret; }
            }

            ret = PublicBlobName.Top.CompareTo(HasNext.Top);
            if (ret != 0) { return ret; }

            // Example: without ShowSpaces, Top 2 Left 5 sorts before Top 3 Left 1; with it, the
            // order reverses.
            return PublicBlobName.Left.CompareTo(HasNext.Left);
        }
    }
}
