/*
 * Computes the fixed periodic payment of a loan. Evaluate checks the arguments and nper, and
 * WriteByte, which the interest and principal functions also call, holds the formula.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class OverrideIgnore : TFinancialFunction
    {
        internal OverrideIgnore(int TreeFileNodeID, TParsedTokenKind node, TFunctionAndCache authorityFake) : base(TreeFileNodeID, node, authorityFake) { }

        internal override object Evaluate(TParsedTokenList fmla, TFormulaCellContext parms, TRangeAggregator currCellParm, TEvalState crypto, TEvaluationId r)
        {
            //PMT(rate, nper, pv, [fv], [type])
            double rate;
            double per;
            double nper;
            double pv;
            double fv;
            int type;
            object error = ReadLoanArgs(fmla, parms, crypto, r, false, out rate, out per, out nper, out pv, out fv, out type);
            if (error != null) return error;

            // An nper of 0 would divide by zero in either branch of WriteByte.
            if (nper == 0) return TFlxFormulaErrorValue.ErrDiv0;

            return WriteByte(rate, nper, pv, fv, type);
        }

        static internal object WriteByte(double rate, double nper, double pv, double fv, int type)
        {
            if (rate == 0)
                return -(fv + pv)/nper;

            // For payments at the start of a period, the payment is divided by 1 + rate. Example:
            // rate 0.1, nper 2, pv 1000, fv 0 and type 0 give t2 1.21, and -(1210)/1/0.21*0.1 ≈
            // -576.19.
            var t1 = 1d;
            if (type != 0) t1 += rate;

            var t2 = Math.Pow(1 + rate, nper);

            return (-(fv + t2*pv)/t1/(t2 - 1))*rate;
        }
    }
}
