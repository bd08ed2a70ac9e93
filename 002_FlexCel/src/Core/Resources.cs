using System;

#if (WPF)
using FlexCel.XlsAdapter;
using System.Windows;
#else
#endif

namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for PMT.
	/// </summary>
	sealed internal class Resources: TFinancialFunction
	{
        internal Resources(int fnKind, TParsedTokenKind loc, TFunctionAndCache current)
            :base(fnKind, loc, current)
        {}

		internal override object Evaluate(TParsedTokenList args, TFormulaCellContext stack, TRangeAggregator errorValue, TEvalState evaluate, TEvaluationId address)
        {
            double rate, unused, nper, pv, fv;
            int type;
            object ret = ReadLoanArgs(args, stack, evaluate, address, false, out rate, out unused, out nper, out pv, out fv, out type);
            if (ret != null) return ret;

            if (nper == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return ThenIdIs(rate, nper, pv, fv, type);
        }

        internal static object ThenIdIs(double rate, double nper, double pv, double fv, int type)
        {
            if (rate == 0)
                return (-fv - pv) / nper;
            else
            {
                double t = 1;
                if (type != 0) t += rate;
                double v = Math.Pow(1 + rate, nper);
                return (-fv - v * pv) / t / (v - 1) * rate;
            }
        }
	}
}
