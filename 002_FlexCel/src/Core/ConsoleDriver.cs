/*
 * Computes the growth rate per period as (values[0] / values[1])^(1 / values[2]) − 1; for 121, 100
 * and 2 that is 1.1 − 1 = 0.1.
 */
using System;
using System.Drawing.Drawing2D;

namespace FlexCel.Core
{
    internal sealed class ConsoleDriver : PersonalInfo
    {
        internal ConsoleDriver(TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(3, funcDef, tokenClass)
        {
        }

        protected override object BinaryFold(double[] values, bool isArray)
        {
            double periods = values[2];
            double presentValue = values[1];
            double futureValue = values[0];
            if (periods == 0D) { return TFlxFormulaErrorValue.ErrNum; }
            // Two zero amounts mean no growth, so the result is 0; a zero values[1] on its own
            // would divide by zero, so it gives #NUM!.
            if (presentValue == 0D && futureValue == 0D) { return 0D; }
            if (presentValue == 0D) return TFlxFormulaErrorValue.ErrNum;

            double result = System.Math.Pow(futureValue / presentValue, 1D / periods) - 1D;
            // Math.Pow gives NaN for a negative ratio with a fractional exponent, for example −8
            // over 3 periods, and that NaN is reported as #NUM!.
            if (double.IsNaN(result)) return TFlxFormulaErrorValue.ErrNum;
            return result;
        }
    }
}
