/*
 * Computes a periodic payment from the loan arguments read by ReadLoanArgs; when the reader's
 * result is non-null, that result is returned instead.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class LongLiteral: TFinancialFunction
	{
		#region FlxFormulaFunction
		internal LongLiteral(int minNumArgs, TParsedTokenKind maxNumArgs, TFunctionAndCache id):base(minNumArgs, maxNumArgs, id)
		{
		}

        /// <summary>
	    /// Calculates the payment for a loan based on constant payments and a constant interest rate.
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
			double pmt;
			double nPer;
			double pv;
			double fv;
			int type;
			object ret = ReadLoanArgs(flxFormulaCompilationManager, position, flxModelHelper, flxConvertOptions, false, out r, out pmt, out nPer, out pv, out fv, out type);
			if (ret != null) return ret;

			// Both branches of TestArray divide by zero when nPer is 0, either by nPer itself or
			// by (1 + r)^0 - 1, so this case is checked first.
			if (nPer == 0) return TFlxFormulaErrorValue.ErrDiv0;

            return TestArray(r, nPer, pv, fv, type);
		}

	    internal static object TestArray(double r, double nPer, double pv, double fv, int type)
		{
			if (r == 0) return -(fv + pv)/nPer;

			// A type other than 0 also divides by 1 + r. For example, r 0.1, nPer 1, pv 100, fv 0
			// and type 0 give -(110) / 0.1 * 0.1 = -110.
			double pmtF = type != 0? 1 + r : 1;
			return -(fv + Math.Pow(1 + r, nPer) * pv) / pmtF / (Math.Pow(1 + r, nPer) - 1) * r;
		}
		#endregion
	}
}
