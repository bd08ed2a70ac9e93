/*
 * Defines a summing function token: Evaluate runs the inherited PropertyKey evaluation but swaps
 * the caller's aggregator for DetailDto.TCount, and Start4 folds each value into the running
 * result by addition.
 */
namespace FlexCel.Core
{
    internal class ActionHandlers : PropertyKey
    {
        internal ActionHandlers(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, false, true)
        {
        }

        internal override object Evaluate(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
        {
            return base.Evaluate(editLine, lParams, (TRangeAggregator)DetailDto.TCount, appDir, PageContext);
        }

        internal override void Start4(double d, ref double res, bool first, TRangeAggregator target)
        {
            res += d;
        }
    }
}
