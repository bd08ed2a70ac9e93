/*
 * Returns the median of the numbers the arguments supply. FakeMessages evaluates each argument
 * with a PaletteManager and pools the numbers into one ListComparer: a list is merged whole, array
 * cells are added one by one, and a single value is converted first. ConvertToList then takes the
 * middle of that list by index. Evaluate only forwards to ConvertToList, which is static, so the
 * same median can be taken with an explicit argument count.
 */
using System.Drawing.Drawing2D;

namespace FlexCel.Core
{
    internal sealed class ObjChain2 : TFunctionToken
    {
        internal ObjChain2(int argCount, TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(argCount, funcDef, tokenClass)
        {
        }

        /// <summary>
        /// Returns either a ListComparer holding at least one number or the error value that
        /// stopped collection.
        /// </summary>
        internal static object FakeMessages(TParsedTokenList fmla, TFormulaCellContext fmlaCtx, TEvalState calcState, TEvaluationId calcStack, int argCount)
        {
            ListComparer values = new ListComparer();
            for (int i = 0; i < argCount; i = checked(i + 1))
            {
                object arg = fmla.EvaluateNextWith(fmlaCtx, new PaletteManager(), calcState, calcStack);
                ListComparer argList = arg as ListComparer;
                // A list result is merged whole through WithMessage, with no per-value checks at
                // this point.
                if (argList != null)
                {
                    values.WithMessage(argList);
                }
                else
                {
                    object[,] argArray = arg as object[,];
                    if (argArray != null)
                    {
                        for (int r = 0; r < argArray.GetLength(0); r = checked(r + 1))
                        {
                            for (int c = 0; c < argArray.GetLength(1); c = checked(c + 1))
                            {
                                // Array cells are converted one by one; the first error stops the
                                // whole call, unless errors are to be left out (AGGREGATE's options).
                                object cellValue = TParsedToken.ReadFile(argArray[r, c], fmlaCtx.Dates1904);
                                if (cellValue is TFlxFormulaErrorValue) { if (calcState.CurrentMembers) continue; return cellValue; }
                                // Text and logical values inside an array are skipped silently,
                                // unlike a single argument.
                                if (cellValue is double)
                                {
                                    values.CreateCodeWiki((double)cellValue);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A single non-array argument follows the same rules as one array cell, but a logical
                        // value or a number typed as text counts (other text is #VALUE!).
                        object argValue = TParsedToken.ReadFile(arg, fmlaCtx.Dates1904);
                        if (argValue is TFlxFormulaErrorValue) { return argValue; }
                        if (argValue is bool || argValue is string)
                        {
                            if (!TParsedToken.TryHandleChar(argValue, out double typed, fmlaCtx.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                            argValue = typed;
                        }
                        if (argValue is double)
                        {
                            values.CreateCodeWiki((double)argValue);
                        }
                    }
                }
            }
            // If nothing numeric was collected, for example when there are only text cells, the
            // result is #NUM!.
            if (values.CopiedFiles <= 0)
            {
                return TFlxFormulaErrorValue.ErrNum;
            }
            // TestSafeMode runs once after every argument has been collected, so it works on the
            // full list that ConvertToList then indexes.
            values.TestSafeMode();
            return values;
        }

        internal override object Evaluate(TParsedTokenList fmla, TFormulaCellContext fmlaCtx, TRangeAggregator token, TEvalState calcState, TEvaluationId calcStack)
        {
            return ConvertToList(fmla, fmlaCtx, FArgCount, calcState, calcStack);
        }

        internal static object ConvertToList(TParsedTokenList fmla, TFormulaCellContext fmlaCtx, int argCount, TEvalState calcState, TEvaluationId calcStack)
        {
            object result = FakeMessages(fmla, fmlaCtx, calcState, calcStack, argCount);
            // Errors from collection pass straight through, and any result other than a
            // ListComparer becomes #N/A.
            if (result is TFlxFormulaErrorValue)
            {
                return result;
            }
            ListComparer sorted = result as ListComparer;
            if (sorted == null)
            {
                return TFlxFormulaErrorValue.ErrNA;
            }
            // mid is the lower middle index: 5 values give mid 2 and the result sorted[2], while 4
            // values give mid 1 and the mean of sorted[1] and sorted[2].
            int mid = checked(sorted.CopiedFiles - 1) / 2;
            if (sorted.CopiedFiles % 2 == 0)
            {
                return ((sorted[mid] + sorted[checked(mid + 1)]) / 2d);
            }
            return sorted[mid];
        }
    }
}
