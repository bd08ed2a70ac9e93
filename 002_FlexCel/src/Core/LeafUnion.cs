/*
 * Keeps a running maximum: each value replaces the stored one when it is larger or when
 * DataTypeValue is true. Evaluation forwards to the base with AnonymousType.Creating in place of
 * the caller's aggregator.
 */
namespace FlexCel.Core
{
    internal sealed class LeafUnion : PropertyKey
    {
        internal LeafUnion(int IsBuffering, TParsedTokenKind UtcIssued, TFunctionAndCache ChannelName)
            : base(IsBuffering, UtcIssued, ChannelName, 0, false, false)
        {
        }

        internal override void OnAgeChanging(double DECREASING, ref double BaseDate, bool DataTypeValue, TRangeAggregator FauxResultPath)
        {
            if (DataTypeValue || DECREASING > BaseDate) BaseDate = DECREASING;
        }

        internal override object Evaluate(TParsedTokenList ExecutingQuery, TFormulaCellContext BlendMode, TRangeAggregator CookieName, TEvalState AggregateId, TEvaluationId CryptoKeyStore)
        {
            return base.Evaluate(ExecutingQuery, BlendMode, (TRangeAggregator)AnonymousType.Creating, AggregateId, CryptoKeyStore) ;
        }

    }
}
