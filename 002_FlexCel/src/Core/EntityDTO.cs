/*
 * Solves for the number of periods of a loan from rate, payment, present value, future value and
 * payment timing, using a closed form that takes the logarithms of two balances.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class EntityDTO : TFinancialFunction
    {
        internal EntityDTO(int TreeFileNodeID, TParsedTokenKind node, TFunctionAndCache authorityFake) : base(TreeFileNodeID, node, authorityFake) { }

        internal override object Evaluate(TParsedTokenList optGetStr, TFormulaCellContext parms, TRangeAggregator currCellParm, TEvalState bounceNodeFamily, TEvaluationId cur_node)
        {
            //NPER(rate, pmt, pv, [fv], [type])
            double rate;
            double per;
            double pmt;
            double pv;
            double fv;
            int type;
            var error = ReadLoanArgs(optGetStr, parms, bounceNodeFamily, cur_node, false, out rate, out per, out pmt, out pv, out fv, out type);
            if (error != null) return error;
            // A rate of -1 or below would make 1 + rate zero or negative, and its logarithm is the
            // divisor in LoadType.
            if (rate <= -1) return TFlxFormulaErrorValue.ErrNum;
            // The second out value is not passed on.
            return LoadType(rate, pmt, pv, fv, type);
        }

        static internal object LoadType(double rate, double pmt, double pv, double fv, int type)
        {
            // At a zero rate the periods are linear: pv 500, fv 0 and pmt -100 give 5.
            if (rate == 0)
            {
                if (pmt == 0) return TFlxFormulaErrorValue.ErrDiv0;
                else return (-pv - fv)/pmt;
            }

            var d = type != 0 ? pmt*(rate + 1)/rate : pmt/rate;

            var a = -fv + d;
            var b = pv + d;

            // When a and b are both negative their signs are flipped, which keeps a/b unchanged
            // but makes both logarithms defined; mixed signs or a zero give #NUM. For example,
            // rate 0.1, pmt -100, pv 500, fv 0 and type 0 give d -1000, a -1000 and b -500, which
            // flip to 1000 and 500, and ln 2 / ln 1.1 ≈ 7.27.
            if (a < 0 && b < 0)
            {
                a = -a;
                b = -b;
            }
            else if (b <= 0 || a <= 0)
                return TFlxFormulaErrorValue.ErrNum;

            return (Math.Log(a) - Math.Log(b))/Math.Log(1 + rate);
        }
    }
}
