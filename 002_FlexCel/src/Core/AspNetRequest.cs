/*
 * Solves presentValue·(1 + r)^n = futureValue for the rate r, reading n from p[2], the present
 * value from p[1] and the future value from p[0].
 */
using System;
using FlexCel.Core;
using FlxFormulaErrorValue = FlexCel.Core.TFlxFormulaErrorValue;

namespace FlexCel.Core
{
    internal sealed class AspNetRequest : Type1Point1
    {
        internal AspNetRequest(TParsedTokenKind env, TFunctionAndCache options)
            : base(3, env, options)
        {
        }

        protected override object AsActionResult(double[] p, bool n1p)
        {
            double n = p[2];
            double presentValue = p[1];
            double futureValue = p[0];

            if (n == 0) return FlxFormulaErrorValue.ErrNum;

            // Both values zero gives 0, while a zero present value on its own would divide by
            // zero, so that case returns #NUM!.
            if (presentValue == 0 && futureValue == 0) return 0;

            if (presentValue == 0) return FlxFormulaErrorValue.ErrNum;

            // Example: future 121, present 100, n = 2 gives 1.21^0.5 − 1 = 0.1. A negative ratio
            // with a fractional exponent yields NaN, which is reported as #NUM!.
            double result = Math.Pow(futureValue / presentValue, 1/n) - 1;
            if (double.IsNaN(result)) return FlxFormulaErrorValue.ErrNum;
            return result;
        }
    }
}
