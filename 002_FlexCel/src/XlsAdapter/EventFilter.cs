/*
 * Defines an internal enum with five contiguous values, -1 through 3; -1 sits apart from the
 * zero-based members.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    enum EventFilter
    {
        /// <summary>
        /// No mutuall exclusion.
        /// </summary>
        NoMutex = -1,
        KeyLength = 0,
        GetMemberCall = 1,
        QueryClause = 2,
        HtmlFeedCodec = 3
    }
}
