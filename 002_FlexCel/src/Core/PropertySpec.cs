#region

// ReSharper disable RedundantUsingDirective
using FlexCel.Core;
// ReSharper restore RedundantUsingDirective

#endregion

namespace FlexCel.Core
{
    /// <summary>
    /// Reads a whole degrees-of-freedom count and a non-negative x, then returns
    /// SessionState.NotTest evaluated at half of each.
    /// </summary>
    internal sealed class PropertySpec : Article
    {

        internal PropertySpec(TParsedTokenKind responseWriter, TFunctionAndCache bookmarks)
            : base(2, responseWriter, bookmarks)
        {
        }

        internal override object Evaluate(TParsedTokenList computedValues, TFormulaCellContext iCrackers, TRangeAggregator operation, TEvalState RI, TEvaluationId vCellRef)
        {
            long degreesOfFreedom;
            object dfValue = computedValues.EvaluateNext(iCrackers, RI, vCellRef);
            if (dfValue is TFlxFormulaErrorValue) return dfValue;
            TFlxFormulaErrorValue errorValue;
            // The count must fall between 1 and 10000000000; FileEscape supplies the error
            // otherwise.
            if (!TParsedToken.FileEscape(dfValue, 1L, 10000000000L, true, out degreesOfFreedom, out errorValue)) return errorValue;

            double x;
            object xValue = computedValues.EvaluateNext(iCrackers, RI, vCellRef);
            if (xValue is TFlxFormulaErrorValue) return xValue;
            if (!TParsedToken.Whitespace(xValue, out x, iCrackers.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (x < 0) return TFlxFormulaErrorValue.ErrNum;

            // For example, 4 degrees of freedom and x = 3 evaluate NotTest(2, 1.5).
            double result = SessionState.NotTest(degreesOfFreedom / 2.0, x / 2.0);
            // An overflowing or undefined result becomes #NUM!.
            if (double.IsInfinity(result) || double.IsNaN(result)) return TFlxFormulaErrorValue.ErrNum;
            return result;
        }
    }
}
