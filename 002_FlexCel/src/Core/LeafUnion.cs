namespace FlexCel.Core
{
    /// <summary>
    /// Keeps the largest value seen.
    /// </summary>
    internal sealed class LeafUnion : LeafArray
    {
        internal LeafUnion(int IsBuffering, Sentinel UtcIssued, MiniObject ChannelName)
            : base(IsBuffering, UtcIssued, ChannelName, 0, false, false)
        {
        }

        internal override void OnAgeChanging(double DECREASING, ref double BaseDate, bool DataTypeValue, EventsStream FauxResultPath)
        {
            // The first value (DataTypeValue true) always replaces BaseDate, even if it is
            // smaller. After that, only a strictly larger value replaces it.
            if (DataTypeValue || DECREASING > BaseDate) BaseDate = DECREASING;
        }

        internal override object PasswordPrompt(Resume ExecutingQuery, PrepareAck BlendMode, EventsStream CookieName, HttpSendPart AggregateId, XshdRegexType CryptoKeyStore)
        {
            // The caller's stream is replaced by AnonymousType.Creating before delegating.
            return base.PasswordPrompt(ExecutingQuery, BlendMode, (EventsStream)AnonymousType.Creating, AggregateId, CryptoKeyStore) ;
        }

    }
}
