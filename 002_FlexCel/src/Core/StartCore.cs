/*
 * Counts the matching records whose chosen field holds any value, with CalcNewSizes doing the
 * matching and GetFieldSig doing the counting.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class StartCore : CStringId
    {
        internal StartCore(TParsedTokenKind r, TFunctionAndCache emails)
           : base(r, emails)
        {
        }

        protected override object GetFieldSig(object value, BaseAuto method)
        {
            // Any non-null value counts, including text and error values, and none of them stops
            // the scan.
            if (value != null) method.SpecialName++;

            return null;
        }

        override internal object Evaluate(TParsedTokenList size, TFormulaCellContext fragment, TRangeAggregator parameter, TEvalState gradient, TEvaluationId position)
        {
            BaseAuto sum = new BaseAuto();
            object z = CalcNewSizes(size, sum, fragment, gradient, position);
            if (z != null) return z;

            // The count is returned as a double.
            return (double)sum.SpecialName;
        }

    }
}
