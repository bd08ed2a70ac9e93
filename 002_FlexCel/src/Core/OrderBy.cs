/*
 * Computes the constant payment per period from rate, number of periods, present value, future
 * value and payment type, read by ReadLoanArgs with no period argument. SetWatermark holds the
 * formula.
 */
using System;
using FlexCel.Core;
using FlxFormulaErrorValue = FlexCel.Core.TFlxFormulaErrorValue;

namespace FlexCel.Core
{
    internal sealed class OrderBy : TFinancialFunction
    {
        internal OrderBy(int Id, TParsedTokenKind env, TFunctionAndCache options)
            : base(Id, env, options)
        {
        }

        internal override object Evaluate(TParsedTokenList mapper, TFormulaCellContext sheet, TRangeAggregator expr,
            TEvalState parent, TEvaluationId stack)
        {
            double rate;
            double per;
            double nper;
            double pv;
            double fv;
            object f = ReadLoanArgs(mapper, sheet, parent, stack, false, out rate, out per, out nper, out pv, out fv, out int dt);
            if (f != null) return f;

            // Both branches of SetWatermark divide by zero when nper is 0: directly at zero rate,
            // and through (1 + rate)^0 − 1 otherwise.
            if (nper == 0) return FlxFormulaErrorValue.ErrDiv0;

            return SetWatermark(rate, nper, pv, fv, dt);
        }

        internal static object SetWatermark(double rate, double nper, double pv, double fv, int paymentType)
        {
            // At zero rate the total pv + fv is spread evenly over the periods.
            if (rate == 0)
                return -(fv + pv)/ nper;

            double temp = 1;

            if (paymentType != 0) temp += rate;


            double temp2 = Math.Pow(1 + rate, nper);

            // Example: rate 0.1, nper 2, pv 100, fv 0, end-of-period payments: −121 / 0.21 · 0.1 ≈
            // −57.62.
            return -(fv + temp2*pv)/temp/(temp2 - 1)*rate;
        }
    }
}
