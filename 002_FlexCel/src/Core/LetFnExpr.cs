/*
 * Returns a count. With no argument, it gives the workbook's SheetCount. A single reference gives
 * 1. A two-corner reference with one Defaulto gives the distance between its FireMethod values
 * plus one, so 2 and 4 give 3. Anything else gives #NAME?.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class LetFnExpr : TFunctionToken
    {
        internal LetFnExpr(int DigitsValue, TParsedTokenKind LoggingRules, TFunctionAndCache GotoToken)
            : base(DigitsValue, LoggingRules, GotoToken)
        {
        }

        internal override object Evaluate(TParsedTokenList PaddingBottom, TFormulaCellContext Readers, TRangeAggregator ForToken, TEvalState IsDebugging, TEvaluationId IsEndTag)
        {
			if (FArgCount < 1)
			{
				return Readers.Workbook.SheetCount;
			}
			
			int pos1 = PaddingBottom.AssignTest();
			object o = PaddingBottom.TestMonthShift(Readers, IsDebugging, IsEndTag);
            // Errors other than #N/A pass through. For #N/A, pos1 rewinds the list and the
            // argument is read again as a plain value; text then gives #VALUE!, and anything else
            // keeps #N/A.
            if (o is TFlxFormulaErrorValue)
            {
                if ((TFlxFormulaErrorValue)o != TFlxFormulaErrorValue.ErrNA) return o;
                PaddingBottom.FillProperties(pos1);
                o = PaddingBottom.EvaluateNext(Readers, IsDebugging, IsEndTag);
                if (o is TRichString || o is string) return TFlxFormulaErrorValue.ErrValue;
                return TFlxFormulaErrorValue.ErrNA;
            }

            TCellRef rf = o as TCellRef;
            if (rf != null)
            {
                return 1;
            }

            TCellRef[] ra = o as TCellRef[];
            if (ra != null && ra.Length == 2 && ra[0].Defaulto == ra[1].Defaulto)
            {
                return Math.Abs(ra[0].FireMethod - ra[1].FireMethod) + 1;
            }

            return TFlxFormulaErrorValue.ErrName;
        }
    }
}
