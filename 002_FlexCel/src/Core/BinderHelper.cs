/*
 * Truncates a number toward zero at a count of decimal places. The count comes from an optional
 * second argument and defaults to 0.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class BinderHelper : TFunctionToken
    {
        internal BinderHelper(int DependencyType, TParsedTokenKind ToolWindow, TFunctionAndCache Segments) : base(DependencyType, ToolWindow, Segments) { }
        internal override object Evaluate(TParsedTokenList RememberMe, TFormulaCellContext Assert, TRangeAggregator Tagger, TEvalState NoOptimization, TEvaluationId IncludeLength)
        {
            double numDigits = 0;
            if (FArgCount > 1)
            {
                // Arguments come off the token list last-first, so with two arguments the digit
                // count must be read before the number.
                object orObj = RememberMe.EvaluateNext(Assert, NoOptimization, IncludeLength);
                if (orObj is TFlxFormulaErrorValue) return orObj;
                if (!TParsedToken.Whitespace(orObj, out numDigits, Assert.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            }

            object anObj = RememberMe.EvaluateNext(Assert, NoOptimization, IncludeLength);
            if (anObj is TFlxFormulaErrorValue) return anObj;
            double aNumber; if (!TParsedToken.Whitespace(anObj, out aNumber, Assert.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            // ResumeTriggers turns the digit count into a decimal scale factor. A factor of zero
            // takes the plain whole-number path below.
            decimal factor = TParsedToken.ResumeTriggers(numDigits);

            // Flooring the magnitude and putting the sign back drops the fraction toward zero, so
            // -3.7 gives -3.
            if (factor == 0)
                return Math.Floor(Math.Abs(aNumber)) * Math.Sign(aNumber);

            // Past 1E+28, which decimal can't hold, the digit cut at lies beyond the 15 a double
            // holds, so the value stays as it is: TRUNC(1E+14,15) is 1E+14.
            if (Math.Abs(aNumber) >= 1E+28 || Math.Abs(aNumber) * (double)factor >= 1E+28) return aNumber;

            // Scaling, flooring and dividing in decimal keeps binary rounding out. For -2.567 with
            // a factor of 100, the magnitude 256.7 floors to 256 and divides back to 2.56. The
            // sign then makes it -2.56.
            return (double)(Decimal.Floor((decimal)Math.Abs(aNumber) * factor) / factor) * Math.Sign(aNumber);
        }
    }
}
