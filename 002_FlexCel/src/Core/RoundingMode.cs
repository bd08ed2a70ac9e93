/*
 * Solves the payment equation for the number of periods from rate, payment, present value, future
 * value and payment type. ToNativeColor forms pmtTot, the payment divided by the rate (times 1 +
 * rate for start-of-period payments), and returns ln(Q1/Q2)/ln(1 + rate).
 */
using System;
using FlexCel.Core;
using FlxFormulaErrorValue = FlexCel.Core.TFlxFormulaErrorValue;

namespace FlexCel.Core
{
    internal sealed class RoundingMode : TFinancialFunction
    {
        internal RoundingMode(int Id, TParsedTokenKind env, TFunctionAndCache options)
            : base(Id, env, options)
        {
        }

        internal override object Evaluate(TParsedTokenList mapper, TFormulaCellContext sheet, TRangeAggregator expr,
            TEvalState parent, TEvaluationId stack)
        {
            double rate;
            double per;
            double pmt;
            double pv;
            double fv;
            object f = ReadLoanArgs(mapper, sheet, parent, stack, false, out rate, out per, out pmt, out pv, out fv, out int dt);
            if (f != null) return f;

            // A rate of −1 or below makes ln(1 + rate) zero or undefined.
            if (rate <= -1) return FlxFormulaErrorValue.ErrNum;

            return ToNativeColor(rate, pmt, pv, fv, dt);
        }

        internal static object ToNativeColor(double rate, double pmt, double pv, double fv, int paymentType)
        {
            // At zero rate the count is the amount to cover divided by the payment.
            if (rate == 0)
            {
                if (pmt == 0) return FlxFormulaErrorValue.ErrDiv0;
                return (-pv - fv) / pmt;
            }

            double pmtTot;
            pmtTot = paymentType != 0 ? pmt * (rate + 1) / rate : pmt / rate;

            double Q1 = -fv + pmtTot;
            double Q2 = pv + pmtTot;

            // Both logarithms need positive arguments. Two negatives flip together, which leaves
            // their ratio unchanged; mixed signs or a zero give #NUM!.
            if (Q1 < 0 && Q2 < 0)
            {
                Q1 = -Q1;
                Q2 = -Q2;
            }
            else if (Q2 <= 0 || Q1 <= 0)
                return FlxFormulaErrorValue.ErrNum;


            // Example: rate 0.1, pmt −100, pv 173.55, fv 0, type 0: pmtTot = −1000, Q1 = −1000, Q2
            // ≈ −826.45. After flipping, ln(1.21)/ln(1.1) = 2.
            return (Math.Log(Q1) - Math.Log(Q2))/Math.Log(1 + rate);
        }
    }
}
