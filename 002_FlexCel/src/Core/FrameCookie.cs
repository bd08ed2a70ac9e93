/*
 * Takes the Count-th root of the Value that ValidateString gathers from the arguments, passing
 * errors through and guarding the case where nothing was counted.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class FrameCookie : PropertyKey
    {
        internal FrameCookie(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, false, false)
        {}

        internal override object Evaluate(TParsedTokenList editLine, TFormulaCellContext lParams, TRangeAggregator targetParent, TEvalState appDir, TEvaluationId PageContext)
        {
            object r = ValidateString(editLine, lParams, ConvertUtils.CbParams, appDir, PageContext, false, true);
            
            if (r is TFlxFormulaErrorValue) return r;
            // A result that is neither an error nor a TValueAndCount gives #N/A.
            if (r is not TValueAndCount p) return TFlxFormulaErrorValue.ErrNA;
            // With no counted values #NUM! is returned before the exponent becomes 1 / 0;
            // otherwise e.g. Value 8 with Count 3 gives 2.
            if (p.Count == 0) return TFlxFormulaErrorValue.ErrNum;
            return Math.Pow(p.Value, 1 / (double)p.Count);

        }
    }
}
