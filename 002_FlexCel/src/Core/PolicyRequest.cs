/*
 * Computes a present value from rate, nper, pmt, fv and type, all read by ReadLoanArgs.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class PolicyRequest : TFinancialFunction
    {
        internal PolicyRequest(int argCount, TParsedTokenKind kind, TFunctionAndCache file)
            : base(argCount, kind, file) { }

        internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context, TRangeAggregator parent, TEvalState left, TEvaluationId right)
        {
            double rate;
            double per;
            double nper;
            double pmt;
            double fv;
            int type;

            object res = ReadLoanArgs(args, context, left, right, false,
                out rate, out per, out nper, out pmt, out fv, out type);
            if (res != null) return res;

            return OnOrderPlaced(rate, nper, pmt, fv, type);
        }

        internal static object OnOrderPlaced(double rate, double nper, double pmt, double fv, int type)
        {
            // At zero rate there is no discounting, so the result is -fv - pmt·nper.
            if (rate == 0)
                return -fv - pmt * nper;
            double pw1 = 1;
            if (type != 0)
                pw1 += rate;

            // pw1 is 1, or 1 + rate when type is nonzero. For rate 0.1, nper 1, pmt -110, fv 0 and
            // type 0, the result is (110·0.1/0.1)/1.1 = 100.
            double pow = Math.Pow(1 + rate, nper);
            return (-fv - pmt * pw1 * (pow - 1) / rate) / pow;
        }
    }
}
