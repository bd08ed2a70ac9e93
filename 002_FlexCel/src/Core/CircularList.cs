/*
 * Computes the logarithm of a number to a base, with base 10 when no base argument is given. Each
 * value is pulled with EvaluateNext, error values are returned unchanged, and
 * TParsedToken.Whitespace turns each value into a double (honouring Dates1904), giving #VALUE!
 * when that fails.
 */
using System;

namespace FlexCel.Core
{
    internal class CircularList: TFunctionToken 
    {
        internal CircularList(int FillText, TParsedTokenKind DotLocation, TFunctionAndCache LookupIndex): base(FillText, DotLocation, LookupIndex)
        {
        }

        internal override object Evaluate(TParsedTokenList RequestData, TFormulaCellContext TextBox, TRangeAggregator Extract, TEvalState IsCovariant, TEvaluationId HistorySize)
        {
            double log = 10.0;

            if (FArgCount > 1)
            {
                // With more than one argument the base is read from the list before the number, so
                // these two EvaluateNext calls must stay in this order.
                object rlog = RequestData.EvaluateNext(TextBox, IsCovariant, HistorySize);
                if (rlog is TFlxFormulaErrorValue) return rlog;

                if (!TParsedToken.Whitespace(rlog, out log, TextBox.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            }

            object r = RequestData.EvaluateNext(TextBox, IsCovariant, HistorySize);
            if (r is TFlxFormulaErrorValue) return r;

            double d;
            if (!TParsedToken.Whitespace(r, out d, TextBox.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            // Zero and negatives, as number or base, give #NUM!; base 1 (whose log is 0) gives #DIV/0!.
            if (d <= 0 || log <= 0) return TFlxFormulaErrorValue.ErrNum;
            if (log == 1) return TFlxFormulaErrorValue.ErrDiv0;

            // Change of base: number 8 with base 2 gives ln 8 / ln 2 = 3, and number 1000 with the
            // default base gives 3.
            return Math.Log(d) / Math.Log(log);
        }
    }
}
