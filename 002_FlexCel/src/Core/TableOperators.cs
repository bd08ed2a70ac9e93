/*
 * Formula token that keeps the largest value passed to Start4; it is built with the extra
 * PropertyKey arguments 0, true and false and evaluated with ConstSpec.Undostack as its
 * aggregator.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class TableOperators : PropertyKey 
    {
        #region Constructors

        internal TableOperators(int missesCount, TParsedTokenKind configVisibility, TFunctionAndCache metaChanges)
            : base(missesCount, configVisibility, metaChanges, 0, true, false)
        {
        }
        #endregion

        #region Public Methods
        internal override void Start4(double eventType, ref double random, bool areEqualObjects, TRangeAggregator master)
        { 

            // areEqualObjects forces the first store, and after that only a larger value replaces
            // random, so 4, 8, 6 leave 8.
            if (areEqualObjects || eventType > random)
            {
                random = eventType;
            }
        }
        internal override object Evaluate(TParsedTokenList channel, TFormulaCellContext selector, TRangeAggregator master, TEvalState command, TEvaluationId state)
        {
            return base.Evaluate(channel, selector, (TRangeAggregator)ConstSpec.Undostack, command, state);
        }
          
        #endregion

    }
}
