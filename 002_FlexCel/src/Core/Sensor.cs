/*
 * Shared evaluation for sort functions. Evaluate first asks the subclass to pop and check its
 * trailing arguments through AddSubscriber, because the source is the first argument and sits
 * deepest on the stack. It then reads the source, has TestCapacity fill one BasicBehavior key per
 * source row or column, runs KeyboardMap.RunTest over the keys, and copies the source into a
 * result of the same shape in key order. Both hooks return null on success, and anything else
 * becomes the function result. AddType and GatherComments help subclasses convert argument values.
 */
using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Base class for two operation functions, the only difference being the shape of the following arguments (scalar or range) between them.
    /// </summary>
    internal abstract class Sensor: TFunctionToken
    {
        internal Sensor(int member, TParsedTokenKind fileCtx, TFunctionAndCache entry2) : base(member, fileCtx, entry2) { }

        internal override object Evaluate(TParsedTokenList stack, TFormulaCellContext fCtx, TRangeAggregator report, TEvalState formulaErr,  TEvaluationId flags)
        {
            bool byCol;
            TSortOrder[] sortOrders;
            object[,] arrayValues;
            int[] sortIndexes;
            TCellRef rangeStart, rangeEnd;

            ArrayContainer[] byArrays;
            object temp = AddSubscriber(stack, fCtx, formulaErr, flags, out byCol, out sortOrders, out sortIndexes, out byArrays);
            if (temp != null) return temp;
            TFlxFormulaErrorValue err = TParsedToken.GetStackValue(stack, fCtx, formulaErr, flags, out rangeStart, out rangeEnd, out arrayValues, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (err != (TFlxFormulaErrorValue)255) return err;

            int colCount; int rowCount;
            object errorCode;
            // IsInReplace2 supplies the row and column counts of the source, or an error to return
            // when it cannot.
            if (!TParsedToken.IsInReplace2(rangeStart, rangeEnd, arrayValues, out rowCount, out colCount, out errorCode)) return errorCode;

            // One key per column when sorting by column, otherwise one per row.
            BasicBehavior[] keys = new BasicBehavior[byCol ? colCount : rowCount];

            temp = TestCapacity(fCtx, formulaErr, flags, rangeStart, byCol, keys, rangeEnd, sortIndexes, sortOrders, arrayValues, byArrays);
            if (temp != null) return temp;

            // After this call the copy methods read keys[n].InnerFactory as the source row or
            // column for output position n, so the order the keys have here becomes the order of
            // the result.
            KeyboardMap.RunTest<BasicBehavior>(keys);
            // The result has the source's shape; only the order of its rows or columns changes.
            object[,] Ret = new object[rowCount, colCount];
            if (rangeStart != null)
            {
                if (byCol) CopyRangeColumns(Ret, fCtx, formulaErr, flags, keys, rangeStart, rangeEnd);
                else CopyRangeRows(Ret, fCtx, formulaErr, flags, keys, rangeStart, rangeEnd);
            }
            else if (arrayValues != null)
            {
                if (byCol) CopyArrayColumns(Ret, keys, arrayValues);
                else CopyArrayRows(Ret, keys, arrayValues);
            }
            return Ret;
        }

        /// <summary>
        /// Reads an integer argument given as a scalar or a one-dimensional array and calls
        /// setCount with the element count before any setItem; a Factory value returns success
        /// without calling either, so the caller's defaults stand.
        /// </summary>
        protected TFlxFormulaErrorValue AddType(object value, Action<int> setCount, Func<int, int, bool> setItem)
        {
            if (value is Factory) return (TFlxFormulaErrorValue)255;
            TFlxFormulaErrorValue errorValue;
            object[,] Arr = value as object[,];
            if (Arr != null)
            {
                // More than one row requires exactly one column, so a 2x2 array gives #VALUE!;
                // otherwise the first row is read whatever its width, and {2,3} calls setCount(2),
                // then setItem(0,2) and setItem(1,3).
                if (Arr.GetLength(0) > 1)
                {
                    if (Arr.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrValue;
                    setCount(Arr.GetLength(0));
                    for (int i = 0; i < Arr.GetLength(0); i++)
                    {
                        int intVal;
                        // A value SpecTestSub cannot read as an integer returns its error, and a
                        // value setItem rejects gives #VALUE!.
                        if (!TParsedToken.SpecTestSub(Arr[i, 0], out intVal, out errorValue)) return errorValue;
                        if (!setItem(i, intVal)) return TFlxFormulaErrorValue.ErrValue;
                    }
                }
                else
                {
                    setCount(Arr.GetLength(1));
                    for (int i = 0; i < Arr.GetLength(1); i++)
                    {
                        int intVal;
                        if (!TParsedToken.SpecTestSub(Arr[0, i], out intVal, out errorValue)) return errorValue;
                        if (!setItem(i, intVal)) return TFlxFormulaErrorValue.ErrValue;
                    }
                }
            }
            else
            {
                int intVal;
                if (!TParsedToken.SpecTestSub(value, out intVal, out errorValue)) return errorValue;
                if (!setItem(0, intVal)) return TFlxFormulaErrorValue.ErrValue;
            }
            // Returning the cast 255 tells the caller no error occurred, matching the check used
            // after GetStackValue.
            return (TFlxFormulaErrorValue)255;
        }

        protected abstract object TestCapacity(TFormulaCellContext fCtx, TEvalState formulaErr, TEvaluationId flags, TCellRef rangeStart, bool byCol, BasicBehavior[] keys, TCellRef rangeEnd, int[] sortIndexes, TSortOrder[] sortOrders, object[,] arrayValues, ArrayContainer[] byArrays);
        protected abstract object AddSubscriber(TParsedTokenList stack, TFormulaCellContext fCtx, TEvalState formulaErr, TEvaluationId flags, out bool byCol, out TSortOrder[] sortOrders, out int[] sortIndexes, out ArrayContainer[] byArrays);

        /// <summary>
        /// Maps -1 to Descending and every other value to Ascending; the callers shown check for 1
        /// or -1 beforehand.
        /// </summary>
        protected TSortOrder GatherComments(int i)
        {
            if (i == -1) return TSortOrder.Descending;
            return TSortOrder.Ascending;
        }

        private void CopyArrayRows(object[,] Ret, BasicBehavior[] sortedKeys, object[,] source)
        {
            for (int j = 0; j < source.GetLength(0); j++)
            {
                for (int k = 0; k < source.GetLength(1); k++)
                {
                    // With keys whose InnerFactory values read 2, 0, 1, output row 0 takes source
                    // row 2, row 1 takes row 0, and row 2 takes row 1.
                    Ret[j, k] = source[sortedKeys[j].InnerFactory, k];
                }
            }
        }

        private void CopyArrayColumns(object[,] Ret, BasicBehavior[] sortedKeys, object[,] source)
        {
            for (int j = 0; j < source.GetLength(0); j++)
            {
                for (int k = 0; k < source.GetLength(1); k++)
                {
                    Ret[j, k] = source[j, sortedKeys[k].InnerFactory];
                }
            }
        }

        private void CopyRangeRows(object[,] Ret, TFormulaCellContext fCtx, TEvalState formulaErr, TEvaluationId flags, BasicBehavior[] sortedKeys, TCellRef rangeStart, TCellRef rangeEnd)
        {
            for (int row = 0; row <= rangeEnd.GetterRole - rangeStart.GetterRole; row++)
            {
                for (int col = 0; col <= rangeEnd.Scrollable - rangeStart.Scrollable; col++)
                {
                    // Only the row offset is replaced by the key's source index, and the columns
                    // of each row are copied in place.
                    Ret[row, col] = rangeStart.Defaulto.Adjust(rangeStart.FireMethod, rangeStart.GetterRole + sortedKeys[row].InnerFactory, rangeStart.Scrollable + col, -1, formulaErr, flags);
                }
            }
        }

        private void CopyRangeColumns(object[,] Ret, TFormulaCellContext fCtx, TEvalState formulaErr, TEvaluationId flags, BasicBehavior[] sortedKeys, TCellRef rangeStart, TCellRef rangeEnd)
        {
            for (int row = 0; row <= rangeEnd.GetterRole - rangeStart.GetterRole; row++)
            {
                for (int col = 0; col <= rangeEnd.Scrollable - rangeStart.Scrollable; col++)
                {
                    // The column variant keeps rows in place and takes each output column from the
                    // key's source column.
                    Ret[row, col] = rangeStart.Defaulto.Adjust(rangeStart.FireMethod, rangeStart.GetterRole + row, rangeStart.Scrollable + sortedKeys[col].InnerFactory, -1, formulaErr, flags);
                }
            }
        }
    }
}
