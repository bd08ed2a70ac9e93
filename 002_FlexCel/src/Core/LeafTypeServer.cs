/*
 * Formula token built with the longer PropertyKey constructor, which adds 0, true and false to the
 * usual arguments, and evaluated through AddWhitespace with TVarianceFunction.MaxLength and the
 * flag true.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class LeafTypeServer: PropertyKey
    {
        #region Constructors

        internal LeafTypeServer(int hashMethod, TParsedTokenKind distribution, TFunctionAndCache methodNotSupported)
            : base(hashMethod, distribution, methodNotSupported, 0, true, false)
        {
        }

        #endregion

        #region Public Methods
        internal override object Evaluate(TParsedTokenList channel, TFormulaCellContext selector, TRangeAggregator master, TEvalState command, TEvaluationId state)
        {
            return AddWhitespace(channel, selector, TVarianceFunction.MaxLength, command, state, true);
        }

        #endregion
    }
}
