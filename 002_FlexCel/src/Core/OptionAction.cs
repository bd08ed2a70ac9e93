/*
 * Computes declining-balance depreciation for one period. Evaluate reads an optional month count z
 * and then the other arguments through Reparse, checks them, and calls AccDepr.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class OptionAction : TcpMessage
    {
        internal OptionAction(int argCount, TParsedTokenKind kind, TFunctionAndCache file)
            : base(argCount, kind, file) { }

        internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context, TRangeAggregator parent, TEvalState left, TEvaluationId right)
        {
            // z defaults to 12; when it is given, it must lie in 1..12.
            int z = 12;
            if (this.FArgCount > 4)
            {
                object valx = args.EvaluateNext(context, left, right);
                if (valx is TFlxFormulaErrorValue) return valx;
                TFlxFormulaErrorValue formulaErr;
                if (!TParsedToken.SpecTestSub(valx, out z, out formulaErr))
                    return formulaErr;

                if (z < 1 || z > 12)
                    return TFlxFormulaErrorValue.ErrNum;
            }

            double f;
            double p;
            double pv;
            double fv;

            object res = Reparse(args, context, left, right, true, out f, out p, out pv, out fv);
            if (res != null) return res;

            if (fv < 0)
                return TFlxFormulaErrorValue.ErrNum;

            // The period is truncated, and 0 counts as 1. A partial first year allows one extra
            // period, p + 1, unless z is 12.
            int per = (int)f;
            if (per == 0) per = 1;
            if (per > p + 1 || (z == 12 && per > p))
                return TFlxFormulaErrorValue.ErrNum;
            if (fv == 0)
                return 0;

            return AccDepr(fv, pv, p, per, z);
        }

        static private object AccDepr(
            double acost, double datePurchased, double periods, int period, int month)
        {
            // delta is 1 - (datePurchased/acost)^(1/periods), rounded to three decimals. For acost
            // 1000, datePurchased 100 and periods 2, delta is 0.684, period 1 gives 684, and
            // period 2 gives (1000 - 684)·0.684 = 216.144.
            double delta = Math.Round(1 - Math.Pow(datePurchased / acost, 1 / periods), 3);
            double val = acost * delta * month / 12;

            double total = val;
            double prior = Math.Min(period, (int)periods);
            for (int p = 1; p < prior; p++)
            {
                val = (acost - total) * delta;
                total += val;
            }

            // The extra period beyond periods gets only the remaining 12 - month months.
            if (period > (int)periods)
                val = (acost - total) * delta * (12 - month) / 12;
            return val;
        }


    }
}
