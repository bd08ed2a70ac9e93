/*
 * Averages the numbers found in the chosen field of the table records that match the criteria.
 * CStringId.CalcNewSizes does the matching and passes each matched value to GetFieldSig, which
 * keeps a running total and count; Evaluate then divides the total by the count.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class DerivedEvent : CStringId
    {
        internal DerivedEvent(TParsedTokenKind r, TFunctionAndCache emails)
           : base(r, emails)
        {
        }

        protected override object GetFieldSig(object value, BaseAuto method)
        {
            // An error value in a matched cell stops the scan and becomes the result.
            if (value is TFlxFormulaErrorValue) return value;

            if (value is double)
            {
                method.SpecialName++;
                method.Nominator += (double)value;
            }

            return null;
        }

        override internal object Evaluate(TParsedTokenList size, TFormulaCellContext fragment, TRangeAggregator parameter, TEvalState gradient, TEvaluationId position)
        {
            BaseAuto sum = new BaseAuto();
            object z = CalcNewSizes(size, sum, fragment, gradient, position);
            if (z != null) return z;
            // If no matched value was a number, the result is a division error; e.g. values 2, 4
            // and a string give 6 / 2 = 3.
            if (sum.SpecialName == 0) return TFlxFormulaErrorValue.ErrDiv0;

            return sum.Nominator / sum.SpecialName;
        }

    }
}
