/*
 * Selects one of the later arguments by a leading index and returns it as a number. ReadVersion
 * evaluates the index. A single index goes straight to SendHelpCard, while an index array is
 * walked cell by cell, rewinding the token list each time so the same choices are evaluated again
 * for every index. The constructor flag is passed through to each EvalState.
 */
#region

using System.Data;
using FlexCel.Report;
// ReSharper disable RedundantUsingDirective
using System.IO.Compression;
// ReSharper restore RedundantUsingDirective

#endregion

namespace FlexCel.Core
{
    /// <summary>
    /// Returns the argument selected by an index, as a number.
    /// </summary>
    internal abstract class ModuleSecurity : TFunctionToken
    {
        /// <summary>
        /// Fixed per instance; OneSettings sets it to true.
        /// </summary>
        private readonly bool ptgValueFunction;
        protected ModuleSecurity(bool isWorkbookOnly, TParsedTokenKind askToLocate, TFunctionAndCache notAStackTrace)
            : base(2, askToLocate, notAStackTrace)
        {
            ptgValueFunction = isWorkbookOnly;
        }

        internal override object Evaluate(TParsedTokenList computedValues, TFormulaCellContext iCrackers, TRangeAggregator operation, TEvalState RI, TEvaluationId vCellRef)
        {
            return ReadVersion(ptgValueFunction, computedValues, iCrackers, RI, vCellRef);
        }

internal static object ReadVersion(bool selectEntireSheet, TParsedTokenList argument, TFormulaCellContext ownerWorkbook, TEvalState mustBeBellow, TEvaluationId bindings)
{
    object indexArg = argument.EvaluateNext(ownerWorkbook, mustBeBellow, bindings);
    if (indexArg is TFlxFormulaErrorValue) return indexArg;

    int i;
    {
        object[,] aArray, iArray;
        TFlxFormulaErrorValue er;
        // When ExitSilent reports an array, aArray receives the results and iArray supplies the
        // index for each cell.
        if (!TParsedToken.ExitSilent(indexArg, out aArray, out iArray))
        {
            TFlxFormulaErrorValue errorValue;
            if (!TParsedToken.SpecTestSub(indexArg, out i, out errorValue)) return errorValue;
            // Indexes start at 1, so 0 or a negative index gives #NUM!.
            if (i <= 0) return TFlxFormulaErrorValue.ErrNum;
        }
        else
        {
            int pos = argument.AssignTest();
            for (int row = 0; row < aArray.GetLength(0); row++)
                for (int col = 0; col < aArray.GetLength(1); col++)
                {
                    if (!TParsedToken.SpecTestSub(iArray[row, col], out i, out er)) return er;
                    // One bad index fails the whole array, not just its own cell.
                    if (i <= 0) return TFlxFormulaErrorValue.ErrNum;
                    // Rewinds to the first choice before each cell is evaluated.
                    argument.FillProperties(pos);
                    aArray[row, col] = SendHelpCard(selectEntireSheet, argument, ownerWorkbook, i, mustBeBellow, bindings);
                }
            return TParsedToken.SetFullName(aArray);
        }
    }

    return SendHelpCard(selectEntireSheet, argument, ownerWorkbook, i, mustBeBellow, bindings);
}

/// <summary>
/// Evaluates the remaining arguments with an EvalState holding index i, reduces an array result
/// through Test1747Case2, and converts what is left to a double.
/// </summary>
private static object SendHelpCard(bool selectEntireSheet, TParsedTokenList argument, TFormulaCellContext ownerWorkbook, int i, TEvalState formats, TEvaluationId values)
{
    EvalState st = new EvalState(i, selectEntireSheet);
    object rgArg = argument.EvaluateNextWith(ownerWorkbook, st, formats, values);

    object[,] rangea = rgArg as object[,];
    if (rangea != null) rgArg = st.Test1747Case2(rangea);

    rgArg = TParsedToken.ReadFile(rgArg, ownerWorkbook.Dates1904);
    // Unless the state reports ShopContent, any index other than 1 gives #NUM!, and this check
    // runs before error results are returned.
    if (!st.ShopContent && i != 1) return TFlxFormulaErrorValue.ErrNum;
    if (rgArg is TFlxFormulaErrorValue) return rgArg;
    if (rgArg is double) return rgArg;
    double d;
    // A non-double value that Whitespace can't turn into a number gives #VALUE!.
    if (!TParsedToken.Whitespace(rgArg, out d, ownerWorkbook.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
    return d;
}

    }
}
