/*
 * Defines a sum-of-squares function token: Evaluate runs the inherited evaluation with
 * RectangleTool.DoneEvent as aggregator, and Start4 adds the square of each value.
 */
namespace FlexCel.Core
{
    internal class OAuthViewModel : PropertyKey
    {
        internal OAuthViewModel(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, false, true)
        {
        }

        internal override object Evaluate(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
        {
            return base.Evaluate(editLine, lParams, (TRangeAggregator)RectangleTool.DoneEvent, appDir, PageContext);
        }

        internal override void Start4(double d, ref double res, bool first, TRangeAggregator target)
        {
            // e.g. 3 then 4 adds 9 and 16, giving 25 when res starts at 0.
            res += d * d;
        }
    }
}
