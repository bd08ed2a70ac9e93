/*
 * Finds the smallest number in the chosen field of the records that match the criteria, with
 * CalcNewSizes feeding each matched value to GetFieldSig and Evaluate returning what is left in
 * Nominator.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class FnMethod : CStringId
    {
        internal FnMethod(TParsedTokenKind r, TFunctionAndCache emails)
           : base(r, emails)
        {
        }

        override protected object GetFieldSig(object value, BaseAuto method)
        {
            // A matched error value stops the scan and becomes the result.
            if (value is TFlxFormulaErrorValue) return value;

            if (value is double)
            {
                // While MD5Size is still set, the first number is taken as is; after that a number
                // replaces Nominator only when smaller, e.g. 5, 3, 7 leaves 3.
                if (method.MD5Size || (double)value < method.Nominator)
                {
                    method.Nominator = (double)value;
                    method.MD5Size = false;
                }
            }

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
