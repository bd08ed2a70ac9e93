/*
 * Formula token that hands its evaluation to the inherited AddWhitespace helper with
 * Evaluator.ReadingMode and the final flag set to false; the master aggregator is not used.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class CorDebug: PropertyKey
    {
        #region Constructors

        internal CorDebug(int nestedLevel, TParsedTokenKind iis, TFunctionAndCache cur)
            : base(nestedLevel, iis, cur)
        {
        }

        #endregion

        #region Public Methods

        internal override object Evaluate(TParsedTokenList channel, TFormulaCellContext selector, TRangeAggregator master, TEvalState command, TEvaluationId state)
        {
            return AddWhitespace(channel, selector, Evaluator.ReadingMode, command, state, false);
        }

        #endregion
    }
}
