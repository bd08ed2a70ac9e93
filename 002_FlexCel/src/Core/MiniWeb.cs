/*
 * Computes the present value of a series of payments from rate, number of periods, payment, future
 * value and payment type, read by ReadLoanArgs with no period argument. The formula is in the
 * static CreateNew.
 */
using System;
using FlexCel.Core;
using FlxFormulaErrorValue = FlexCel.Core.TFlxFormulaErrorValue;

namespace FlexCel.Core
{
    internal sealed class MiniWeb : TFinancialFunction
    {
        internal MiniWeb(int Id, TParsedTokenKind env, TFunctionAndCache options)
            : base(Id, env, options)
        {
        }

        internal override object Evaluate(TParsedTokenList mapper, TFormulaCellContext sheet, TRangeAggregator expr,
            TEvalState parent, TEvaluationId stack)
        {
            double rate;
            double per;
            double nper;
            double pmt;
            double fv;
            object f = ReadLoanArgs(mapper, sheet, parent, stack, false, out rate, out per, out nper, out pmt, out fv, out int dt);
            if (f != null) return f;

            return CreateNew(rate, nper, pmt, fv, dt);
        }

        internal static object CreateNew(double rate, double nper, double pmt, double fv, int paymentType)
        {
            // At zero rate the general formula would divide by the rate, so the linear form −fv −
            // pmt·nper is used.
            if (rate == 0) return -fv - pmt*nper;

            double temp = 1;

            // Payments at the start of a period earn one extra period of interest, so they are
            // scaled by 1 + rate.
            if (paymentType != 0) temp += rate;

            double temp2 = Math.Pow(1 + rate, nper);

            // Example: rate 0.1, nper 2, pmt −100, fv 0, end-of-period payments: 100·0.21/0.1 =
            // 210, divided by 1.21 gives ≈ 173.55.
            return (-fv - pmt*temp*(temp2 - 1)/rate)/temp2;
        }
    }
}
