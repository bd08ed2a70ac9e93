/*
 * Defines a maximum-keeping function token: its base is built with the fifth flag true and the
 * sixth false, Evaluate uses SharpGridView.Consecutive as aggregator, and Start4 keeps the largest
 * value.
 */
namespace FlexCel.Core
{
    internal sealed class QualifiedType : PropertyKey
    {
        internal QualifiedType(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, true, false)
        {
        }

        internal override void Start4(double d, ref double res, bool first, TRangeAggregator target)
        {
            // The first value always replaces res, so e.g. -2, -5 leaves -2.
            if (first || d > res)
            {
                res = d;
            }
        }

        internal override object Evaluate(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
        {
            return base.Evaluate(editLine, lParams, (TRangeAggregator)SharpGridView.Consecutive, appDir, PageContext);
        }
    }
}
