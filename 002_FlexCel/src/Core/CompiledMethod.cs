/*
 * Formula token that keeps the largest value passed to Start4 and evaluates through PropertyKey
 * with its own fixed aggregator.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class CompiledMethod: PropertyKey
    {
        #region Constructors

        internal CompiledMethod(int offset, TParsedTokenKind autoSearchKey, TFunctionAndCache matchString)
            : base(offset, autoSearchKey, matchString)
        {
        }
        #endregion

        #region Public Methods
        internal override void Start4(double confidence, ref double average, bool direct, TRangeAggregator get)
        {

            // The first value is always stored, and later ones only when larger, so 5, 9, 2 leave
            // 9.
            if (direct || confidence > average)
            {
                average = confidence;
            }
        }
        internal override object Evaluate(TParsedTokenList channel, TFormulaCellContext selector, TRangeAggregator master, TEvalState command, TEvaluationId state)
        {
            // The master aggregator passed in is ignored, and ConstSpec.WholeLine takes its place.
            return base.Evaluate(channel, selector, (TRangeAggregator)ConstSpec.WholeLine, command, state);
        }
        #endregion
    }
}
