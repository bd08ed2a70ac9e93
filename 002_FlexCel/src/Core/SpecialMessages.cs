/*
 * Formula functions here turn a cell range or an array argument into a new array, and the data
 * passes through a shared `Evaluate` in each abstract base. `WriterChoice` flattens its source
 * into a single row or column in two passes. The first pass only counts the values it keeps, and
 * the second fills an array allocated from that count. `TypeIcon` cuts a block of rows and columns
 * from the start or end of the source, and its subclasses decide how the requested counts are
 * read. Subclasses supply only the allocation and placement hooks, while the `CV_LineSection` pair
 * shapes a wrapped two-dimensional result.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Flattening base: which values are skipped is set by an integer mode, and a boolean picks
    /// row-by-row or column-by-column order. `SetupTextBox` and `RouteWhatever` decide whether the
    /// result is a row or a column.
    /// </summary>
    internal abstract class WriterChoice : TFunctionToken
    {
        internal WriterChoice(int inFunctionNo, TParsedTokenKind parseNode, TFunctionAndCache parentNode)
            : base(inFunctionNo, parseNode, parentNode) { }

        /// <summary>
        /// The optional trailing argument is popped first, then the mode, then the source. An error
        /// value from any argument is returned unchanged before the source is touched.
        /// </summary>
        internal override object Evaluate(TParsedTokenList st, TFormulaCellContext op, TRangeAggregator virtm, TEvalState tk, TEvaluationId stm)
        {
            // Stays false when the third argument is absent, null or missing, so the default scan
            // order is row by row.
            bool weThrough = false;
            if (ArgCount > 2)
            {
                object result = st.EvaluateNext(op, tk, stm);
                if (result is TFlxFormulaErrorValue) { return result; }

                if (result != null && !(result is TMissingArg))
                {
                    // If the value cannot be turned into a boolean, the whole call answers
                    // #VALUE!.
                    if (!TParsedToken.UpdateSeats(result, out weThrough))
                    {
                        return TFlxFormulaErrorValue.ErrValue;
                    }
                }
            }

            // Mode 0 falls to the default branch of `TestNormal`, which keeps every value.
            int d = 0;
            if (ArgCount > 1)
            {
                object result = st.EvaluateNext(op, tk, stm);
                if (result is TFlxFormulaErrorValue) { return result; }

                TFlxFormulaErrorValue fe;
                if (!TParsedToken.SpecTestSub(result, out d, out fe)) { return fe; }
            }

            object[,] val;
            TCellRef defaultCon;
            TCellRef getterCon;

            // Either `defaultCon`/`getterCon` are set for a cell range, or `val` holds an array.
            // When `GetStackValue` answers anything other than `DoNothing`, that answer is the
            // result.
            TFlxFormulaErrorValue res = TParsedToken.GetStackValue(st, op, tk, stm, out defaultCon, out getterCon, out val, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (res != TFlxFormulaErrorValue.DoNothing) { return res; }

            int count = -1;
            if (defaultCon != null)
            {
                // Both corners must belong to the same `ExcelFile`, since every cell is then read
                // through `defaultCon.Defaulto` alone.
                if (defaultCon.Defaulto != getterCon.Defaulto)
                {
                    return TFlxFormulaErrorValue.ErrRef;
                }
                // Counting pass: `ans` is null, so nothing is stored and only `count` is produced.
                IgnoreProperty(tk, stm, null, defaultCon, getterCon, d, weThrough, out count);
            }
            else
            {
                if (val != null)
                {
                    IsSameType(null, val, d, weThrough, out count);
                }
                else
                {
                    // Neither a range nor an array was obtained, so there is nothing to flatten.
                    return TFlxFormulaErrorValue.ErrValue;
                }
            }

            // Zero means every value was filtered out, and -1 comes from a source that is only a
            // missing argument.
            if (count == 0) { return TFlxFormulaErrorValue.ErrCalc; }
            if (count < 0) { return TFlxFormulaErrorValue.ErrValue; }

            // Second pass with the allocated array. It walks the same cells in the same order and
            // mode, so it stores exactly `count` values.
            object[,] retval = SetupTextBox(count);

            if (defaultCon != null)
            {
                IgnoreProperty(tk, stm, retval, defaultCon, getterCon, d, weThrough, out count);
            }
            else
            {
                IsSameType(retval, val, d, weThrough, out count);
            }
            return retval;
        }

        /// <summary>
        /// Array version of the scan. A value is kept when `TestNormal` is false, and `i` ends as
        /// the number kept. Kept values are written only when `vals` is non-null.
        /// </summary>
        private void IsSameType(object[,] vals, object[,] toCheck, int choiceClosure, bool choiceClosureBoolean, out int i)
        {
            // A 1x1 array holding only a missing argument reports -1, which `Evaluate` turns into
            // #VALUE!.
            if (toCheck.GetLength(0) == 1 && toCheck.GetLength(1) == 1 && toCheck[0, 0] is TMissingArg)
            {
                i = -1;
                return;
            }

            i = 0;
            int loColFromBlock = 0;
            int hiColFromBlock = toCheck.GetLength(1) - 1;
            int loRowFromBlock = 0;
            int hiRowFromBlock = toCheck.GetLength(0) - 1;

            // False walks rows first: for [[1,2],[3,4]] the order is 1,2,3,4. True walks columns
            // first and gives 1,3,2,4.
            if (!choiceClosureBoolean)
            {
                for (int r = loRowFromBlock; r <= hiRowFromBlock; r++)
                {
                    for (int c = loColFromBlock; c <= hiColFromBlock; c++)
                    {
                        object val = toCheck[r, c];

                        if (!TestNormal(val, choiceClosure))
                        {
                            if (vals != null)
                            {
                                RouteWhatever(vals, i, val);
                            }
                            ++i;
                        }
                    }
                }
            }
            else
            {
                for (int c = loColFromBlock; c <= hiColFromBlock; c++)
                {
                    for (int r = loRowFromBlock; r <= hiRowFromBlock; r++)
                    {
                        object val = toCheck[r, c];

                        if (!TestNormal(val, choiceClosure))
                        {
                            if (vals != null)
                            {
                                RouteWhatever(vals, i, val);
                            }
                            ++i;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Range version of the scan. The min/max of each corner coordinate is used, so the corners
        /// may be given in either order. `FireMethod` is the outermost loop, so each of its values
        /// is finished before the next begins.
        /// </summary>
        private void IgnoreProperty(TEvalState bl, TEvaluationId stm, object[,] ans, TCellRef defaultCon, TCellRef getterCon, int choiceClosure,
            bool choiceClosureBoolean, out int i)
        {
            i = 0;
            int loFireMethod = Math.Min(defaultCon.FireMethod, getterCon.FireMethod);
            int fireMethodLength = Math.Max(defaultCon.FireMethod, getterCon.FireMethod);
            for (int fireMethod = loFireMethod; fireMethod <= fireMethodLength; fireMethod++)
            {
                // These bounds do not depend on `fireMethod`, so every layer covers the same
                // rectangle.
                int loScrollable = Math.Min(defaultCon.Scrollable, getterCon.Scrollable);
                int hiScrollable = Math.Max(defaultCon.Scrollable, getterCon.Scrollable);
                int loGetterRole = Math.Min(defaultCon.GetterRole, getterCon.GetterRole);
                int hiGetterRole = Math.Max(defaultCon.GetterRole, getterCon.GetterRole);

                if (!choiceClosureBoolean)
                {
                    for (int thisRow = loGetterRole; thisRow <= hiGetterRole; thisRow++)
                    {
                        for (int thisCol = loScrollable; thisCol <= hiScrollable; thisCol++)
                        {
                            object val;
                            if (!AutoFromLoMdHi(defaultCon.Defaulto, bl, stm, fireMethod, thisRow, thisCol, out val, choiceClosure, ans != null))
                            {
                                if (ans != null)
                                {
                                    RouteWhatever(ans, i, val);
                                }
                                ++i;
                            }
                        }
                    }
                }
                else
                {
                    for (int thisCol = loScrollable; thisCol <= hiScrollable; thisCol++)
                    {
                        for (int thisRow = loGetterRole; thisRow <= hiGetterRole; thisRow++)
                        {
                            object val;
                            if (!AutoFromLoMdHi(defaultCon.Defaulto, bl, stm, fireMethod, thisRow, thisCol, out val, choiceClosure, ans != null))
                            {
                                if (ans != null)
                                {
                                    RouteWhatever(ans, i, val);
                                }
                                ++i;
                            }
                        }
                    }
                }
            }
        }

        protected abstract object[,] SetupTextBox(int numOfHooks);

        protected abstract void RouteWhatever(object[,] afterThisStretch, int item, object youBloodyMinaret);

        /// <summary>
        /// Returns true for values the mode drops: 1 drops nulls, 2 drops error values, 3 drops
        /// both. Any other mode drops nothing.
        /// </summary>
        private bool TestNormal(object tv, int testVal)
        {
            switch (testVal)
            {
                case 1:
                    return tv == null;
                case 2:
                    return tv is TFlxFormulaErrorValue;
                case 3:
                    return tv is TFlxFormulaErrorValue || tv == null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Reads one cell only when its value matters. When filling, the value is needed for
        /// storage, and in modes 1 to 3 it is needed for the filter.
        /// </summary>
        private bool AutoFromLoMdHi(ExcelFile xls, TEvalState bl, TEvaluationId stm, int fireMethod, int row, int column, out object value, int choiceClosure, bool closuresOn)
        {

            // While counting in a mode outside 1 to 3, no cell is read. The null used instead
            // makes `TestNormal` return false, so the cell is counted.
            if (closuresOn || (choiceClosure >= 1 && choiceClosure <= 3))
            {
                value = xls.Adjust(fireMethod, row, column, -1, bl, stm);
            }
            else
            {
                value = null;
            }
            return TestNormal(value, choiceClosure);
        }
    }

    /// <summary>
    /// Places the flattened values in one row, 1 x count.
    /// </summary>
    internal sealed class MailSource : WriterChoice
    {
        internal MailSource(int inFunctionNo, TParsedTokenKind parseNode, TFunctionAndCache parentNode)
            : base(inFunctionNo, parseNode, parentNode) { }

        protected override object[,] SetupTextBox(int numOfHooks)
        {
            return new object[1, numOfHooks];
        }

        protected override void RouteWhatever(object[,] afterThisStretch, int item, object youBloodyMinaret)
        {
            afterThisStretch[0, item] = youBloodyMinaret;
        }
    }

    /// <summary>
    /// Places the flattened values in one column, count x 1.
    /// </summary>
    internal sealed class TableInfo : WriterChoice
    {
        internal TableInfo(int inFunctionNo, TParsedTokenKind parseNode, TFunctionAndCache parentNode)
            : base(inFunctionNo, parseNode, parentNode) { }

        protected override object[,] SetupTextBox(int numOfHooks)
        {
            return new object[numOfHooks, 1];
        }

        protected override void RouteWhatever(object[,] afterThisStretch, int item, object youBloodyMinaret)
        {
            afterThisStretch[item, 0] = youBloodyMinaret;
        }
    }

    internal sealed class SqlObservable : CV_LineSection
    {
        internal SqlObservable(int inFunctionNo, TParsedTokenKind parseNode, TFunctionAndCache parentNode)
            : base(inFunctionNo, parseNode, parentNode) { }

        /// <summary>
        /// Rows are the ceiling of valueCount/width: 7 values at width 3 give (6)/3+1 = 3. With 0
        /// values C# truncation gives 0+1 = 1, and a width of 0 would throw DivideByZeroException.
        /// </summary>
        protected override object[,] Equality4(int valueCount, int width)
        {
            int cols = width;
            int rows = (valueCount - 1) / width + 1;
            // The allocation has width as its first dimension. ExitCallback names its parameters c, r
            // and writes values[r, c] to match.
            return new object[cols, rows];
        }

        protected override void ExitCallback(object[,] values, object value, int c, int r)
        {
            values[r, c] = value;
        }
    }

    internal sealed class TFChunkDb : CV_LineSection
    {
        internal TFChunkDb(int inFunctionNo, TParsedTokenKind parseNode, TFunctionAndCache parentNode)
            : base(inFunctionNo, parseNode, parentNode) { }

        /// <summary>
        /// Same ceiling as above, here with rows as the first dimension: 7 values at width 3 give a
        /// 3x3 array with two cells left null.
        /// </summary>
        protected override object[,] Equality4(int valueCount, int width)
        {
            int cols = width;
            int rows = (valueCount - 1) / width + 1;
            return new object[rows, cols];
        }

        /// <summary>
        /// Position arrives as (r, c) and is stored directly at [r, c], which matches the [rows,
        /// cols] allocation.
        /// </summary>
        protected override void ExitCallback(object[,] values, object value, int r, int c)
        {
            values[r, c] = value;
        }
    }

    /// <summary>
    /// Cuts a corner block from a range or array. `TestSymbol` turns each requested count into a
    /// signed take count, where a positive value keeps leading items and a negative one keeps
    /// trailing ones.
    /// </summary>
    internal abstract class TypeIcon : TFunctionToken
    {
        protected abstract int TestSymbol(int testValue, int dwarf);

        internal TypeIcon(int inFunctionNo, TParsedTokenKind parseNode, TFunctionAndCache parentNode)
            : base(inFunctionNo, parseNode, parentNode) { }

        /// <summary>
        /// Arguments are popped last first: the column count if present, then the row count, then
        /// the source. A missing count leaves that dimension whole.
        /// </summary>
        internal override object Evaluate(TParsedTokenList st, TFormulaCellContext op, TRangeAggregator virtm, TEvalState tk, TEvaluationId stm)
        {
            bool weThrough = false;
            int loScroll = 0;
            int loShuffle = 0;
            object loShuffleC;
            bool loShuffleB = false;
            TFlxFormulaErrorValue res;
            object[,] values;
            TCellRef firstCell;
            TCellRef lastCell;
            object errorValue;
            int colCount;
            int rowCount;
            object[,] retval;
            if (ArgCount > 2)
            {
                object result = st.EvaluateNext(op, tk, stm);
                if (result is TFlxFormulaErrorValue) { return result; }

                if (!(result is TMissingArg))
                {
                    TFlxFormulaErrorValue fe;
                    if (!TParsedToken.SpecTestSub(result, out loScroll, out fe)) { return fe; }

                    weThrough = true;
                }
            }

            // This argument is read without checking `ArgCount`, so the function relies on having
            // at least two arguments.
            loShuffleC = st.EvaluateNext(op, tk, stm);
            if (loShuffleC is TFlxFormulaErrorValue) { return loShuffleC; }

            if (!(loShuffleC is TMissingArg))
            {
                TFlxFormulaErrorValue fe;
                if (!TParsedToken.SpecTestSub(loShuffleC, out loShuffle, out fe)) { return fe; }

                loShuffleB = true;
            }

            res = TParsedToken.GetStackValue(st, op, tk, stm, out firstCell, out lastCell, out values, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (res != TFlxFormulaErrorValue.DoNothing) { return res; }

            // `IsInReplace2` gives the source size and, on failure, the error value to return.
            if (!TParsedToken.IsInReplace2(firstCell, lastCell, values, out rowCount, out colCount, out errorValue)) { return errorValue; }

            if (colCount <= 0 || rowCount <= 0) { return TFlxFormulaErrorValue.ErrValue; }

            if (weThrough)
            {
                // A count of 0 would make an empty array, which is reported as #CALC!, as for any empty result.
                loScroll = TestSymbol(loScroll, colCount);
                if (loScroll == 0) { return TFlxFormulaErrorValue.ErrCalc; }
            }

            if (loShuffleB)
            {
                loShuffle = TestSymbol(loShuffle, rowCount);
                if (loShuffle == 0) { return TFlxFormulaErrorValue.ErrCalc; }
            }

            // The magnitude is clamped to the size, so 10 columns from a 4-column source keeps 4.
            // An unset count keeps them all.
            int cnt = weThrough ? Math.Min(Math.Abs(loScroll), colCount) : colCount;
            int rCnt = loShuffleB ? Math.Min(Math.Abs(loShuffle), rowCount) : rowCount;

            retval = new object[rCnt, cnt];

            if (firstCell != null)
            {
                // A negative count anchors at the far edge. For rows 3 to 7 with -2: rCnt = 2 and
                // re = 7-2+1 = 6, so rows 6 and 7 are kept. An unset count is 0, which anchors at
                // the first cell.
                int re = loShuffle >= 0 ? firstCell.GetterRole : lastCell.GetterRole - rCnt + 1;
                int rb = loScroll >= 0 ? firstCell.Scrollable : lastCell.Scrollable - cnt + 1;
                for (int r = 0; r < rCnt; r++)
                {
                    for (int c = 0; c < cnt; c++)
                    {
                        // Every cell is read from the first corner's `FireMethod` only, even if
                        // the range corners differ there.
                        object p = firstCell.Defaulto.Adjust(firstCell.FireMethod, re + r, rb + c, -1, tk, stm);
                        retval[r, c] = p;
                    }
                }
            }
            else
            {
                // Same anchoring for arrays using zero-based indexes: 5 rows with -2 gives re =
                // 5-2 = 3, so indexes 3 and 4 are kept.
                int re = loShuffle >= 0 ? 0 : values.GetLength(0) - rCnt;
                int rb = loScroll >= 0 ? 0 : values.GetLength(1) - cnt;
                for (int r = 0; r < rCnt; r++)
                {
                    for (int c = 0; c < cnt; c++)
                    {
                        object thVal = values[re + r, rb + c];
                        retval[r, c] = (thVal);
                    }
                }
            }

            return retval;
        }
    }

    internal sealed class JsonConverter : TypeIcon
    {
        internal JsonConverter(int inFunctionNo, TParsedTokenKind parseNode, TFunctionAndCache parentNode)
            : base(inFunctionNo, parseNode, parentNode) { }

        /// <summary>
        /// Counts pass through unchanged, so the sign alone chooses leading or trailing items.
        /// </summary>
        protected override int TestSymbol(int testValue, int dwarf)
        {
            return testValue;
        }
    }

    internal sealed class DoubleClass : TypeIcon
    {
        internal DoubleClass(int inFunctionNo, TParsedTokenKind parseNode, TFunctionAndCache parentNode)
            : base(inFunctionNo, parseNode, parentNode) { }

        /// <summary>
        /// Turns a count of items to drop into a count to keep. With size 5, dropping 2 gives 2-5 =
        /// -3, which keeps the last 3. Dropping -2 gives 5-2 = 3, which keeps the first 3.
        /// </summary>
        protected override int TestSymbol(int testValue, int dwarf)
        {
            // Dropping the whole size or more leaves nothing. The 0 returned here makes the caller
            // answer #CALC!.
            if (Math.Abs(testValue) >= dwarf) { return 0; }
            if (testValue > 0)
            {
                return testValue - dwarf;
            }
            else
            {
                return dwarf + testValue;
            }
        }
    }
}
