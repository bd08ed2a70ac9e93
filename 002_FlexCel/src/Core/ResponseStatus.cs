/*
 * Returns the difference of two results over the arguments from ReadLoanArgs:
 * DestType.RenderChildren, which is called without per, minus OAuthControl.OffsetToString, which
 * is called with per.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class ResponseStatus : TFinancialFunction
    {
        internal ResponseStatus(int argCount, TParsedTokenKind kind, TFunctionAndCache file)
            : base(argCount, kind, file) { }

        internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context, TRangeAggregator parent, TEvalState left, TEvaluationId right)
        {
            double rate;
            double per;
            double nper;
            double pv;
            double fv;
            int type;

            object res = ReadLoanArgs(args, context, left, right, true,
                out rate, out per, out nper, out pv, out fv, out type);
            if (res != null) return res;

            return AppendCount(rate, per, nper, pv, fv, type, context.Dates1904);
        }

        internal static object AppendCount(double rate,
            double per, double nper, double pv, double fv, int type, bool _fRollback)
        {
            // Each part passes through TParsedToken.ReadFile. Anything that is not a double, such
            // as an error value, is returned at once, so a failing first part skips the second.
            object beg = TParsedToken.ReadFile(DestType.RenderChildren(rate, nper, pv, fv, type), _fRollback);
            if (!(beg is double))
                return beg;

            double begv = (double)beg;

            object end = TParsedToken.ReadFile(OAuthControl.OffsetToString(rate, per, nper, pv, fv, type), _fRollback);
            if (!(end is double))
                return end;

            double endv = (double)end;

            // For parts 50 and 20, the result is 30.
            return begv - endv;
        }
    }
}
