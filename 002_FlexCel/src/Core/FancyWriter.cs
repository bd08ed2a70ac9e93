/*
 * Totals the numbers in the chosen field of the records that match the criteria; CalcNewSizes
 * drives the scan, GetFieldSig adds each matched number into Nominator, and Evaluate returns that
 * total.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class FancyWriter : CStringId
    {
        internal FancyWriter(TParsedTokenKind r, TFunctionAndCache emails)
           : base(r, emails)
        {
        }

        override protected object GetFieldSig(object value, BaseAuto method)
        {
            // A matched error value ends the scan and is returned instead of a total; text and
            // empty cells add nothing.
            if (value is TFlxFormulaErrorValue) return value;

            if (value is double) method.Nominator += (double)value;

            return null;
        }

        override internal object Evaluate(TParsedTokenList size, TFormulaCellContext fragment, TRangeAggregator parameter, TEvalState gradient, TEvaluationId position)
        {
            BaseAuto sum = new BaseAuto();
            object z = CalcNewSizes(size, sum, fragment, gradient, position);
            if (z != null) return z;

            return sum.Nominator;
        }

    }
}
