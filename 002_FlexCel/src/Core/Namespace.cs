/*
 * Evaluate reads the loan arguments with ReadLoanArgs and passes four of them to AtomDollar1,
 * which works out a compounded closing balance.
 */
using System.Diagnostics.CodeAnalysis;
using System;

namespace FlexCel.Core
{
	sealed class Namespace : TFinancialFunction
	{
		internal Namespace(int argCount, TParsedTokenKind cacheKey, TFunctionAndCache extensions)
			: base(argCount, cacheKey, extensions)
		{

		}

		internal override object Evaluate(TParsedTokenList script, TFormulaCellContext state, TRangeAggregator report, TEvalState core, TEvaluationId manifest)
		{
			double pv;
			double fv;
			double pmt;
			double nper;
			double rate;
			int isEndPayments;
			object err = ReadLoanArgs(script, state, core, manifest, false, out pv, out fv, out pmt, out nper, out rate, out isEndPayments);
			if (err != null) return err;
			return AtomDollar1(pv, pmt, nper, rate, isEndPayments);
		}

		internal static object AtomDollar1(double pv, double pmt, double nper, double rate, int isEndPayments)
		{
			// With a zero first argument there is no growth, so the result is the negated sum of
			// rate and nper times pmt.
			if (pv == 0.0) return -rate - nper * pmt;
			double t = 1.0;
			if (isEndPayments != 0) t += pv;
			// Here pv acts as the growth per step and pmt as the exponent; a non-zero
			// isEndPayments scales the nper term by 1 + pv.
			double f = Math.Pow(1 + pv, pmt);

			return -(rate * f) - t * nper / pv * (f - 1);
		}
	}
}
