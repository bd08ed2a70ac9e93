/*
 * Parses the trailing arguments of a sort function whose source is ordered by one or more
 * by-arrays, each optionally followed by a sort order. It then builds one sort key per source row
 * or column from the values of those by-arrays. The shared Sensor evaluation calls AddSubscriber
 * first to pop these arguments, reads the source itself, and then calls TestCapacity with the key
 * array to fill.
 */
#region Using directives

using System.Drawing.Imaging;
using System.Drawing.Printing;


#endregion


namespace FlexCel.Core
{
    /// <inheritdoc />
    /// <summary>
    /// Sorts an array by the values of other ranges or arrays.
    /// </summary>
    internal sealed class CFlagSym : Sensor
    {
        internal CFlagSym(int member, TParsedTokenKind fileCtx, TFunctionAndCache entry2) : base(member, fileCtx, entry2) { }

        protected override object AddSubscriber(TParsedTokenList stack, TFormulaCellContext fCtx, TEvalState formulaErr, TEvaluationId flags, out bool byCol, out TSortOrder[] sortOrders, out int[] sortIndexes, out ArrayContainer[] byArrays)
        {
            sortIndexes = null;
            sortOrders = null;
            byCol = false;
            byArrays = null;

            int argCount = ArgCount;
            // A lone by-array may leave out its order; with more than three arguments the count
            // minus one must be even, so four arguments give #N/A.
            if (argCount > 3 && (argCount - 1) % 2 != 0) return TFlxFormulaErrorValue.ErrNA;
            int byArrayCount = (argCount < 3) ? 1 : (argCount - 1) / 2;
            sortOrders = new TSortOrder[byArrayCount];
            byArrays = new ArrayContainer[byArrayCount];

            int firstColCount = -1;
            int firstRowCount = -1;
            for (; argCount > 1; argCount -= 2)
            {
                // Pairs are popped from the last one backwards: with five arguments the first pass
                // fills slot 1 from arguments five and four, the second fills slot 0 from
                // arguments three and two, and the source stays on the stack.
                int iArg = argCount > 2 ? (argCount - 3) / 2 : 0;
                //Sort order
                if (argCount > 2)
                {
                    object temp = stack.EvaluateNext(fCtx, formulaErr, flags);
                    if (temp is TFlxFormulaErrorValue)
                    {
                        return temp;
                    }

                    TFlxFormulaErrorValue err;
                    int sortOrder = 1;
                    // A Factory value keeps the order 1; any other value must convert to an
                    // integer and be exactly 1 or -1.
                    if (!(temp is Factory) && !TParsedToken.SpecTestSub(temp, out sortOrder, out err))
                    {
                        return err;
                    }

                    if (sortOrder != 1 && sortOrder != -1)
                    {
                        return TFlxFormulaErrorValue.ErrValue;
                    }

                    sortOrders[iArg] = GatherComments(sortOrder);
                }

                //By array
                object[,] arrayValues;
                TCellRef rangeStart, rangeEnd;
                TFlxFormulaErrorValue errorValue = TParsedToken.GetStackValue(stack, fCtx, formulaErr, flags, out rangeStart, out rangeEnd, out arrayValues, TFlxFormulaErrorValue.ErrRef, true, true, false);
                if (errorValue != (TFlxFormulaErrorValue)255) return errorValue;
                int rowCount; int colCount;
                object errorCode;
                if (!TParsedToken.IsInReplace2(rangeStart, rangeEnd, arrayValues, out rowCount, out colCount, out errorCode)) return errorCode;
                // A by-array with a single row orders columns; since each pass overwrites byCol,
                // the first by-array, which is popped last, decides the orientation.
                byCol = rowCount == 1;
                if (firstColCount == -1)
                {
                    // firstColCount stays -1 within this method, so every by-array must be a
                    // single row or a single column, and anything wider gives #VALUE!.
                    if (colCount != 1 && rowCount != 1) return TFlxFormulaErrorValue.ErrValue;
                }
                else
                {
                    if (colCount != firstColCount && rowCount != firstRowCount) return TFlxFormulaErrorValue.ErrValue;
                }

                byArrays[iArg] = new ArrayContainer(fCtx, formulaErr, flags, arrayValues, rangeStart, rangeEnd, byCol);
            }

            return null;
        }

        protected override object TestCapacity(TFormulaCellContext fCtx, TEvalState formulaErr, TEvaluationId flags, TCellRef rangeStart, bool byCol, BasicBehavior[] keys, TCellRef rangeEnd, int[] sortIndexes, TSortOrder[] sortOrders, object[,] arrayValues, ArrayContainer[] byArrays)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                object[] args = new object[byArrays.Length];
                for (int j = 0; j < byArrays.Length; j++)
                {
                    // Each by-array must hold exactly one value per source row or column being
                    // sorted; a length mismatch gives #VALUE!.
                    if (byArrays[j].IgnoreFile(0) != keys.Length) return TFlxFormulaErrorValue.ErrValue;
                    args[j] = byArrays[j].AddBeforeSelf(i, 0);
                }
                // The key keeps i, its original position, together with the i-th value of each
                // by-array in argument order and the matching sort orders.
                keys[i] = new BasicBehavior(i, args, sortOrders, null, fCtx.Workbook.OptionsDates1904);
            }
            return null;
        }
    }
}
