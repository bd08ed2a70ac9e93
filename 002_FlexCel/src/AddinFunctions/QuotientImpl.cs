using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    public class QuotientImpl : TUserDefinedFunction
    {

        public QuotientImpl()
            : base("QUOTIENT")
        {
        }

        public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
        {
            TFlxFormulaErrorValue v;
            if (!CheckParameters(parameters, 2, out v)) return v;
            double numerator;
            double denominator;

            if (!TryGetDouble(arguments.Xls, parameters[0], out numerator, out v)) return v; //v will have a #VALUE! or a #NUM! error.
            if (!TryGetDouble(arguments.Xls, parameters[1], out denominator, out v)) return v;//v will have a #VALUE! or a #NUM! error.
            // Zero denominator is checked first so it returns #DIV/0! instead of an infinite or
            // NaN quotient.
            if (denominator == 0) return TFlxFormulaErrorValue.ErrDiv0;

            // Truncate rounds toward zero, so -7 / 2 gives -3 where Floor would give -4.
            return Math.Truncate(numerator / denominator);
        }

    }
}
