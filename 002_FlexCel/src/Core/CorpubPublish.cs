/*
 * Computes a present value from the loan arguments read by ReadLoanArgs. A non-null result from
 * the reader, such as an error, is returned unchanged, and the second out value is not used.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class CorpubPublish: TFinancialFunction
	{
		#region FlxFormulaFunction
		internal CorpubPublish(int minNumArgs, TParsedTokenKind maxNumArgs, TFunctionAndCache id):base(minNumArgs, maxNumArgs, id)
		{
		}

        internal override object Evaluate(TParsedTokenList processor, TFormulaCellContext stack, TRangeAggregator argumentCount, TEvalState flxModelHelper, TEvaluationId flxConvertOptions)
		{
		    double r;
			double pv;
			double nPer;
			double pmt;
			double fv;
			int type;
			object ret = ReadLoanArgs(processor, stack, flxModelHelper, flxConvertOptions, false, out r, out pv, out nPer, out pmt, out fv, out type);
			if (ret != null) return ret;

		    return HasClaim(r, nPer, pmt, fv, type);
		}

	    internal static object HasClaim(double r, double nPer, double pmt, double fv, int type)
		{
			// A zero rate avoids dividing by r: pmt -100, nPer 10 and fv 0 give 1000.
			if (r == 0) return -fv - pmt * nPer;

			return (-fv - pmt * (type != 0 ? 1 + r : 1) * (Math.Pow(1 + r, nPer) - 1)/ r)/Math.Pow(1 + r, nPer);
		}

	    #endregion
	}
}
