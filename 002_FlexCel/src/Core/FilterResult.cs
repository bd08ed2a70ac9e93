/*
 * Computes a declining-balance amount for one period. An optional fifth argument, per, runs from 1
 * to 12 and defaults to 12; it scales the first period and any extra final period by per/12.
 * ColumnInt64 reads the other values, out-of-range input gives #NUM!, and AddBreakpoint does the
 * arithmetic.
 */
using System;
using System.Linq;

namespace FlexCel.Core
{
    internal sealed class FilterResult : BaseEntity
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterResult"/> class. 
        /// </summary>
        /// <param name="minNumArgs">The minNumArgs.</param>
        /// <param name="maxNumArgs">The maxNumArgs.</param>
        /// <param name="id">The id.</param>
        internal FilterResult(int minNumArgs, TParsedTokenKind maxNumArgs, TFunctionAndCache id)
            : base(minNumArgs, maxNumArgs, id)
        {
        }
        #endregion

        #region XlsCompiler Members

        internal override object Evaluate(TParsedTokenList flxFormulaCompilationManager, TFormulaCellContext position, TRangeAggregator argumentCount, 
            TEvalState flxModelHelper, TEvaluationId flxConvertOptions)
        {
            int per = 12;
            if (FArgCount > 4)
            {
                object retPer = flxFormulaCompilationManager.EvaluateNext(position, flxModelHelper, flxConvertOptions);
                if (retPer is TFlxFormulaErrorValue) return retPer;
                TFlxFormulaErrorValue valErrCode;
                if (!TParsedToken.SpecTestSub(retPer, out per, out valErrCode)) return valErrCode;
                // Values outside 1 to 12 give #NUM!, and a failed SpecTestSub returns its own
                // error code.
                if (per < 1 || per > 12) return TFlxFormulaErrorValue.ErrNum;
            }

            double npv;
            double nPer;
            double pv;
            double pmt;
            object retVal = ColumnInt64(flxFormulaCompilationManager, position, flxModelHelper, flxConvertOptions, true, out npv, out nPer, out pv, out pmt);
            if (retVal != null) return retVal;

            if (pmt < 0) return TFlxFormulaErrorValue.ErrNum;

            // The period number is truncated and 0 becomes 1. It may exceed nPer by one only when
            // per is below 12, which adds the partial final period; anything larger gives #NUM!.
            int npmt = (int)npv;
            if (npmt == 0) npmt = 1;
            if (npmt > nPer + 1 || per == 12 && npmt > nPer) return TFlxFormulaErrorValue.ErrNum;
            if (pmt == 0) return 0;

            return AddBreakpoint(pmt, pv, nPer, npmt, per);
        }

        private static object AddBreakpoint(double pmt, double pv, double nPer, int npmt, int per)
        {

            // The rate is rounded to three decimals before use. With pmt 1000, pv 100 and nPer 5
            // it is 1 - 0.631 = 0.369, so with per 12 period 1 yields 369 and period 2 yields
            // (1000 - 369) * 0.369 = 232.839.
            double rate = Math.Round(1 - Math.Pow(pv / pmt, 1 / nPer), 3);
            double interest = pmt * rate * per / 12;
            double acumPmt = interest;
            for (int i = Math.Min(npmt, (int)nPer); i > 1; i--)
            {
                interest = (pmt - acumPmt) * rate;
                acumPmt += interest;
            }

            if (npmt > (int)nPer) interest = (pmt - acumPmt) * rate * (12 - per) / 12;
            return interest;
        }
        #endregion
    }
}
