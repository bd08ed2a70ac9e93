/*
 * Defines a maximum-keeping function token: Evaluate runs the inherited evaluation with
 * SharpGridView.IsInDesignMode as aggregator, and Start4 keeps the largest value it is handed.
 */
namespace FlexCel.Core
{
    internal sealed class EditTextBox : PropertyKey
    {
        internal EditTextBox(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, false, false)
        {
        }

        internal override void Start4(double d, ref double res, bool first, TRangeAggregator target)
        {
            // The first flag lets the first value replace whatever res held, so e.g. 3, 7, 5
            // leaves 7.
            if (first || d > res)
            {
                res = d;
            }
        }

        internal override object Evaluate(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
        {
            return base.Evaluate(editLine, lParams, (TRangeAggregator)SharpGridView.IsInDesignMode, appDir, PageContext);
        }
    }
}
