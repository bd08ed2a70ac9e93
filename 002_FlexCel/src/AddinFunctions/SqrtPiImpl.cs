/*
 * Implements SQRTPI, returning the square root of the argument multiplied by pi after validating
 * the argument count and type.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    public class SqrtPiImpl : TUserDefinedFunction
    {

        public SqrtPiImpl()
            : base("SQRTPI")
        {

        }

        public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
        {
            TFlxFormulaErrorValue v;
            if (!CheckParameters(parameters, 1, out v)) return v;
            double number;

            if (!TryGetDouble(arguments.Xls, parameters[0], out number, out v)) return v; //v will have a #VALUE! or a #NUM! error.
            // A negative input has no real root; for example, 2 gives sqrt(6.2832) ≈ 2.5066.
            if (number < 0) return TFlxFormulaErrorValue.ErrNum;
            return Math.Sqrt(number * Math.PI);
        }

    }
}
