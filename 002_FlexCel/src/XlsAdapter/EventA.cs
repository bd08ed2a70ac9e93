/*
 * Looks up EventLogTarget entries by long key with a binary search using the MatchMode comparer.
 * Before searching, OpenBlock runs when Aggregates is false.
 */
using System;

namespace FlexCel.XlsAdapter
{
    internal class EventA: ConstantExpr<EventLogTarget>
    {
        /// <summary>
        /// A single probe is reused by every CalcMD5 call; only its key is overwritten, so no
        /// object is allocated per lookup.
        /// </summary>
        private readonly EventLogTarget Commiting = new EventLogTarget(0);
        #region real implementation
        private static readonly MatchMode LinkHtml = new MatchMode();
        internal EventA()
        {
            MediaElement = LinkHtml;
        }

        internal bool CalcMD5(long key, out int index)
        {
            if (!Aggregates) OpenBlock();
            Commiting.r3430c23f75754f02838a576e3661927a = key;
            index = DefaultLines.BinarySearch(0, DefaultLines.Count, Commiting, MediaElement);
            bool found = index >= 0;
            if (index < 0) index = ~index;
            return found;
        }

        #endregion
    }
}
