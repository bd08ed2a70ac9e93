/*
 * Defines a product-building function token: Evaluate runs the inherited evaluation with
 * ViewModel3.GenericParam as aggregator, and Start4 multiplies the values together.
 */
namespace FlexCel.Core
{
    internal class Indirection : PropertyKey
    {
        internal Indirection(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, false, true)
        {
        }

        internal override object Evaluate(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
        {
            return base.Evaluate(editLine, lParams, (TRangeAggregator)ViewModel3.GenericParam, appDir, PageContext);
        }

        internal override void Start4(double d, ref double res, bool first, TRangeAggregator target)
        {
            // The first value seeds res instead of being multiplied into it; e.g. 2, 3, 4 gives 2,
            // then 6, then 24.
            if (first) res = d;
            else res *= d;
        }
    }
}
