/*
 * Formula token that keeps the smallest value passed to Start4 and evaluates through PropertyKey
 * with its own fixed aggregator.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class Channel: PropertyKey
    {
        #region Constructors

        internal Channel(int bufferLen, TParsedTokenKind expect, TFunctionAndCache attributes)
            : base(bufferLen, expect, attributes)
        {
        }
        #endregion

        #region Public Methods
        internal override void Start4(double currentKey, ref double logValues, bool isFirst, TRangeAggregator set)
        { 

            // The first value is always stored, and later ones only when smaller, so 5, 3, 7 leave
            // 3.
            if (isFirst || currentKey < logValues)
            {
                logValues = currentKey;
            }
        }

        internal override object Evaluate(TParsedTokenList channel, TFormulaCellContext selector, TRangeAggregator master, TEvalState command, TEvaluationId state)
        {
            // The master aggregator passed in is ignored and replaced.
            return base.Evaluate(channel, selector, (TRangeAggregator)SomeInput.IndexSizes, command, state);
        }
        #endregion
    }
}
