/*
 * Formula token that hands its whole evaluation to the inherited AddWhitespace helper, with
 * StringCrypto.BytesReceived and the final flag set to true; the master aggregator is not used.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class ConfirmOrder : PropertyKey
    {
        #region Constructors

        internal ConfirmOrder(int startingLine, TParsedTokenKind page, TFunctionAndCache id)
            : base(startingLine, page, id)
        {
        }

        #endregion

        #region Public Methods
        internal override object Evaluate(TParsedTokenList channel, TFormulaCellContext selector, TRangeAggregator master, TEvalState command, TEvaluationId state)
        {
            return AddWhitespace(channel, selector, StringCrypto.BytesReceived, command, state, true);
        }

        #endregion
    }
}
