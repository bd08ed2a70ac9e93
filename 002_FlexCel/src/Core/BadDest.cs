#region

// ReSharper disable RedundantUsingDirective
using FlexCel.Core;
// ReSharper restore RedundantUsingDirective

#endregion

namespace FlexCel.Core
{
    /// <summary>
    /// Evaluates the first argument as an array, and the object that VerifyCallback builds from it
    /// steers how the second argument is evaluated; only an array or an error from that second step
    /// is passed on.
    /// </summary>
    internal sealed class BadDest : TFunctionToken
    {

        internal BadDest(TParsedTokenKind responseWriter, TFunctionAndCache bookmarks)
            : base(2, responseWriter, bookmarks)
        {
        }

        internal override object Evaluate(TParsedTokenList computedValues, TFormulaCellContext iCrackers, TRangeAggregator operation, TEvalState RI, TEvaluationId vCellRef)
        {
            object[,] lookupArray = computedValues.EvaluateNextWith(iCrackers, PositionMode.TheDescription, RI, vCellRef) as object[,];
            // A first argument that is not a two-dimensional array continues as a 1x1 array whose
            // one cell is null.
            if (lookupArray == null) lookupArray = new object[1, 1];

            SeatCreated state = SeatCreated.VerifyCallback(lookupArray);
            // A null from VerifyCallback gives #N/A, and the second argument is then never
            // evaluated.
            if (state == null) return TFlxFormulaErrorValue.ErrNA;

            object result = computedValues.EvaluateNextWith(iCrackers, state, RI, vCellRef);
            if (result is TFlxFormulaErrorValue) return result;

            object[,] resultArray = result as object[,];
            // A scalar result from the second argument also gives #N/A.
            if (resultArray == null) return TFlxFormulaErrorValue.ErrNA;
            return resultArray;
        }
    }
}
