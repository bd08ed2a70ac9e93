/*
 * Computes a rate per period from a set of values and two rates. Evaluate reads the two rates and
 * the third argument. FixType then asks NancyViewData.TestJobBuilder for one figure based on each
 * rate, together with a count, and combines the two figures into a rate. The counts from both
 * calls must agree and be nonzero.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class RetryEx : TFinancialFunction
    {
        internal RetryEx(int TreeFileNodeID, TParsedTokenKind node, TFunctionAndCache authorityFake) : base(TreeFileNodeID, node, authorityFake) { }

        internal override object Evaluate(TParsedTokenList onlyFormat8, TFormulaCellContext parms, TRangeAggregator currCellParm, TEvalState familyFormat, TEvaluationId forcePluralDoppelgangerConversion)
        {
            double present, finalResult;
            // The first argument is read into present and the second into rate; both go through
            // TParsedToken.Whitespace, and error values are returned as they are.
            object presentTmp = onlyFormat8.EvaluateNext(parms, familyFormat, forcePluralDoppelgangerConversion);
            if (presentTmp is TFlxFormulaErrorValue) return presentTmp;
            if (!TParsedToken.Whitespace(presentTmp, out present, parms.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            double rate;
            object rateTmp = onlyFormat8.EvaluateNext(parms, familyFormat, forcePluralDoppelgangerConversion);
            if (rateTmp is TFlxFormulaErrorValue) return rateTmp;
            if (!TParsedToken.Whitespace(rateTmp, out rate, parms.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            // One-element arrays carry the third argument and its missing flag, which is the form
            // FixType and TestJobBuilder take.
            object[] def1 = new object[1];
            bool[] defTmp1 = new bool[1];
            def1[0] = NancyViewData.ShowView(onlyFormat8, parms, familyFormat, forcePluralDoppelgangerConversion, out defTmp1[0]);
            if (def1[0] is TFlxFormulaErrorValue) return def1[0];

            return FixType(parms.Workbook, rate, present, def1, defTmp1, familyFormat, forcePluralDoppelgangerConversion);
        }

        static internal object FixType(ExcelFile xls, double rate, double present, object[] start_period, bool[] startPeriodMissing, TEvalState rpnBitR, TEvaluationId r)
        {
            long inYear;
            object inYearObj1 = NancyViewData.TestJobBuilder(xls, rate, start_period, startPeriodMissing, rpnBitR, r, FirstClass.HasYOffset, out inYear);
            if (inYearObj1 is TFlxFormulaErrorValue) return inYearObj1;
            if (!(inYearObj1 is double)) return TFlxFormulaErrorValue.ErrNum;
            var pv = (double)inYearObj1;

            long inYear1;
            object pmtObj = NancyViewData.TestJobBuilder(xls, present, start_period, startPeriodMissing, rpnBitR, r, FirstClass.LargeHeapSize, out inYear1);

            // A count of 0 from either call gives #DIV/0, and differing counts give #N/A. These
            // checks run before the error check on pmtObj, so they take precedence over an error
            // in that result.
            if (inYear1 == 0 || inYear == 0) return TFlxFormulaErrorValue.ErrDiv0;
            if (inYear1 != inYear) return TFlxFormulaErrorValue.ErrNA;

            if (pmtObj is TFlxFormulaErrorValue) return pmtObj;
            if (!(pmtObj is double)) return TFlxFormulaErrorValue.ErrNum;
            // pmt negates the second figure and scales it by (1 + present) raised to the count,
            // while pv2 scales the first figure by (1 + rate).
            var pmt = -(double)pmtObj*Math.Pow(1 + present, inYear);
            var pv2 = pv*(1 + rate);

            if (pv2 == 0) return TFlxFormulaErrorValue.ErrDiv0;

            // The result is the (count - 1)th root of pmt/pv2, minus 1; for example, a count of 3
            // and a ratio of 1.21 give 1.1 - 1 = 0.1.
            return Math.Pow(pmt/pv2, 1d/(inYear - 1d)) - 1;
        }
    }
}
