/*
 * Counts sheets. With no argument it returns the evaluating workbook's sheet count. Otherwise it
 * counts the sheets spanned by a reference, using the sheet indices of the reference's corners.
 */
using System;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    internal sealed class ItemsSample : TFunctionToken
    {
        internal ItemsSample(int Quoting, TParsedTokenKind UnsavedValue, TFunctionAndCache ProcessName) : base(Quoting, UnsavedValue, ProcessName) { }

        internal override object Evaluate(TParsedTokenList Briefcase, TFormulaCellContext ActiveEvals, TRangeAggregator NamespaceName, 
            TEvalState HeaderView, TEvaluationId Guilty)
        {
            if (FArgCount < 1) return ActiveEvals.Workbook.SheetCount;

            // The value from AssignTest is kept so that, if reading the argument as a reference
            // gives #N/A, FillProperties can be given it before the argument is read again with
            // EvaluateNext. In that case text gives #VALUE! and anything else gives #N/A. Other
            // errors are returned unchanged.
            int errorkind = Briefcase.AssignTest();

            object dest = Briefcase.TestMonthShift(ActiveEvals, HeaderView, Guilty);
            if (dest is TFlxFormulaErrorValue)
            {
                if ((TFlxFormulaErrorValue)dest != TFlxFormulaErrorValue.ErrNA) return dest;
                Briefcase.FillProperties(errorkind);
                dest = Briefcase.EvaluateNext(ActiveEvals, HeaderView, Guilty);
                
                if (dest is TRichString || dest is string) return TFlxFormulaErrorValue.ErrValue;
                return TFlxFormulaErrorValue.ErrNA;
            }

            TCellRef TheRef = dest as TCellRef;
            if (TheRef != null) return 1;

            TCellRef[] TheRef2 = dest as TCellRef[];
            if (TheRef2 != null)
            {
                // A pair of corners must belong to the same Defaulto. The count is the distance
                // between their sheet indices plus one, so sheets 2 and 4 give 3 in either order.
                if (TheRef2.Length != 2 || TheRef2[0].Defaulto != TheRef2[1].Defaulto) return TFlxFormulaErrorValue.ErrName;
                return Math.Abs(TheRef2[0].FireMethod - TheRef2[1].FireMethod) + 1;
            }
            return TFlxFormulaErrorValue.ErrName;
        }
    }
}
