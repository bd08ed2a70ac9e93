/*
 * Solves for the number of periods from the loan arguments read by ReadLoanArgs, using logarithms
 * in LoadVimRc2.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class MarshalInfo: TFinancialFunction
	{
		#region FlxFormulaFunction
		internal MarshalInfo(int minNumArgs, TParsedTokenKind maxNumArgs, TFunctionAndCache id):base(minNumArgs, maxNumArgs, id)
		{
		}
	
	
	    /// <summary>
	    /// Returns the number of periods for an investment based on periodic, constant payments and a constant interest rate.
	    /// </summary>
	    /// <param name="flxFormulaCompilationManager"></param>
	    /// <param name="position"></param>
	    /// <param name="argumentCount"></param>
	    /// <param name="flxModelHelper"></param>
	    /// <param name="flxConvertOptions"></param>

	    internal override object Evaluate(TParsedTokenList flxFormulaCompilationManager, TFormulaCellContext position, TRangeAggregator argumentCount, 
            TEvalState flxModelHelper, TEvaluationId flxConvertOptions)
		{
            double r;
			double nPer;
			double pv;
			double fv;
			double pmt;
			int type;
			object ret = ReadLoanArgs(flxFormulaCompilationManager, position, flxModelHelper, flxConvertOptions, false, out r, out nPer, out pmt, out pv, out fv, out type);
			if (ret != null) return ret;

			// At r = -1 the divisor Math.Log(1 + r) would be the log of zero, and below -1 the log
			// is undefined.
			if (r <= -1) return TFlxFormulaErrorValue.ErrNum;

            return LoadVimRc2(r, pmt, pv, fv, type);
		}

 
		internal static object LoadVimRc2(double r, double pmt, double pv, double fv, int type)
		{
			if (r == 0) 
			{
				// With a zero rate the count is (-fv - pv) / pmt, which needs a non-zero pmt.
				if (pmt == 0) return TFlxFormulaErrorValue.ErrDiv0;
				return (-fv - pv)/pmt;
			}


			double pmtF = type != 0 ? pmt * (r + 1)/r : pmt/r;
			double temp1 = -fv + pmtF;
			double temp2 = pv + pmtF;
			// Both logs need positive arguments, and two negatives are flipped because their ratio
			// is unchanged. For example, r 0.1, pmt -110, pv 100 and fv 0 give -1100 and -1000,
			// which become 1100 and 1000, and ln(1.1) / ln(1.1) = 1.
			if (temp1 < 0 && temp2 < 0)
			{
				temp1 = -temp1;
				temp2 = -temp2;
			}
			else if (temp2 <= 0 || temp1 <= 0) return TFlxFormulaErrorValue.ErrNum;

			return (Math.Log(temp1) - Math.Log(temp2))/Math.Log(1 + r);
		}
		#endregion
	}
}
