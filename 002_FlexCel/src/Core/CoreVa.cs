/*
 * Implements two cumulative loan functions that share one argument reader. MdbWriter.AddChain
 * pulls the six arguments, checks them, and returns either an error value or null. DarkenFunction
 * and Invoice then add up per-period amounts over the whole periods between start and end.
 * DarkenFunction sums interest from AttrManyRegSym.EndGetResponse, while Invoice sums principal
 * from ZoomBlurEffect.IsLink and passes the 1904 date flag through. Both stop at the first
 * non-numeric period result and return it.
 */
using System;

namespace FlexCel.Core
{
    internal abstract class MdbWriter : TFunctionToken
    {
        internal MdbWriter(TParsedTokenKind node, TFunctionAndCache authorityFake) : base(6, node, authorityFake) { }

        /// <summary>
        /// Returns null when every argument is valid, otherwise the first error value it meets.
        /// Callers must check this before using the out values, which are zeroed first so that
        /// early returns leave them defined.
        /// </summary>
        protected object AddChain(TParsedTokenList fmla, TFormulaCellContext parms, TEvalState currnode, TEvaluationId r, out double rate, out double nper, out double pv, out double start_period, out double end_period, out int type)
        {
            rate = 0;
            nper = 0;
            start_period = 0;
            end_period = 0;
            type = 0;
            pv = 0;
            //CUMIPMT/CUMPRINC(rate, nper, pv, start_period, end_period, type)


            double tipo;
            // Arguments come off the list last to first: type, end_period, start_period, pv, nper,
            // then rate. This order lets each range check use values already read, such as
            // end_period against start_period and nper.
            object typeTmp = fmla.EvaluateNext(parms, currnode, r);
            if (typeTmp is TFlxFormulaErrorValue) return typeTmp;
            // Type must already be a number, unlike the later arguments, which go through
            // TParsedToken.Whitespace. Anything other than exactly 0 or 1 gives #NUM, and 1
            // becomes type 1.
            if (!(typeTmp is double)) return TFlxFormulaErrorValue.ErrValue;
            tipo = (double)typeTmp;
            if (tipo != 0 && tipo != 1) return TFlxFormulaErrorValue.ErrNum;
            if (tipo != 0) type = 1;

            object end_periodTmp = fmla.EvaluateNext(parms, currnode, r);
            if (end_periodTmp is TFlxFormulaErrorValue) return end_periodTmp;
            if (!TParsedToken.Whitespace(end_periodTmp, out end_period, parms.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            // Both periods must be at least 1, and end_period must not be below start_period or
            // above nper. Fractional values pass here and are rounded in the summing loops.
            if (end_period < 1) return TFlxFormulaErrorValue.ErrNum;

            object start_periodTmp = fmla.EvaluateNext(parms, currnode, r);
            if (start_periodTmp is TFlxFormulaErrorValue) return start_periodTmp;
            if (!TParsedToken.Whitespace(start_periodTmp, out start_period, parms.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (start_period < 1) return TFlxFormulaErrorValue.ErrNum;
            if (end_period < start_period) return TFlxFormulaErrorValue.ErrNum;

            object pvObj = fmla.EvaluateNext(parms, currnode, r);
            if (pvObj is TFlxFormulaErrorValue) return pvObj;
            if (!TParsedToken.Whitespace(pvObj, out pv, parms.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            // pv, nper and rate must all be strictly positive, so a zero or negative rate gives
            // #NUM instead of reaching the calculation.
            if (pv <= 0) return TFlxFormulaErrorValue.ErrNum;

            object nperTmp = fmla.EvaluateNext(parms, currnode, r);
            if (nperTmp is TFlxFormulaErrorValue) return nperTmp;
            if (!TParsedToken.Whitespace(nperTmp, out nper, parms.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (nper <= 0) return TFlxFormulaErrorValue.ErrNum;
            if (end_period > nper) return TFlxFormulaErrorValue.ErrNum;

            object rateTmp = fmla.EvaluateNext(parms, currnode, r);
            if (rateTmp is TFlxFormulaErrorValue) return rateTmp;
            if (!TParsedToken.Whitespace(rateTmp, out rate, parms.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (rate <= 0) return TFlxFormulaErrorValue.ErrNum;

            return null;
        }
    }

    internal sealed class DarkenFunction : MdbWriter
    {
        internal DarkenFunction(TParsedTokenKind node, TFunctionAndCache authorityFake) : base(node, authorityFake) { }

        internal override object Evaluate(TParsedTokenList deleteTypeface, TFormulaCellContext parms21, TRangeAggregator reserved, TEvalState fetch_recursive, TEvaluationId cur_alloc_size)
        {
            //CUMIPMT(rate, nper, pv, start_period, end_period, type)
            double rate;
            double nper;
            double pv;
            double start_period;
            double end_period;
            int type;
            object error = AddChain(deleteTypeface, parms21, fetch_recursive, cur_alloc_size, out rate, out nper, out pv, out start_period, out end_period, out type);
            if (error != null) return error;

            return SendPlotPoints(rate, nper, pv, start_period, end_period, type);
        }

        /// <summary>
        /// Sums the interest of each whole period from the ceiling of start_period to the floor of
        /// end_period, with fv 0. For example, 1.5 and 3.2 give periods 2 and 3, while 1.2 and 1.8
        /// give start 2 and end 1, so the loop never runs and the total is 0.
        /// </summary>
        private object SendPlotPoints(double rate, double nper, double pv, double start_period, double end_period, int type)
        {
            // The checked casts and increments throw an overflow exception instead of wrapping
            // when a period is beyond int range.
            int start = checked((int)Math.Ceiling(start_period));
            int end = checked((int)Math.Floor(end_period));
            double total = 0;
            for (int i = start; i <= end; i = checked(i + 1))
            {
                object o1 = AttrManyRegSym.EndGetResponse(rate, i, nper, pv, 0, type);
                // The first non-double result, such as an error value, ends the loop and is
                // returned instead of a partial total.
                if (!(o1 is double)) return o1;
                total += (double)o1;
            }
            return total;
        }
    }

    internal sealed class Invoice : MdbWriter
    {
        internal Invoice(TParsedTokenKind node, TFunctionAndCache authorityFake) : base(node, authorityFake) { }

        internal override object Evaluate(TParsedTokenList fmla, TFormulaCellContext parms, TRangeAggregator reserved, TEvalState currNode, TEvaluationId cur_alloc_size)
        {
            //CUMPRINC(rate, nper, pv, start_period, end_period, type)
            double rate;
            double nper;
            double pv;
            double start_period;
            double end_period;
            int type;
            object error = AddChain(fmla, parms, currNode, cur_alloc_size, out rate, out nper, out pv, out start_period, out end_period, out type);
            if (error != null) return error;

            return ConvertBack(rate, nper, pv, start_period, end_period, type, parms.Dates1904);
        }

        /// <summary>
        /// Uses the same loop as SendPlotPoints but sums principal. The html4Colors parameter
        /// receives parms.Dates1904 and is passed on to IsLink.
        /// </summary>
        private object ConvertBack(double rate, double nper, double pv, double start_period, double end_period, int type, bool html4Colors)
        {
            int start = checked((int)Math.Ceiling(start_period));
            int end = checked((int)Math.Floor(end_period));
            double total = 0;
            for (int i = start; i <= end; i = checked(i + 1))
            {
                object o1 = ZoomBlurEffect.IsLink(rate, i, nper, pv, 0, type, html4Colors);
                if (!(o1 is double)) return o1;
                total += (double)o1;
            }
            return total;
        }
    }
}
