/*
 * Runs a lookup formula function whose arguments come off the parsed token stack from last to
 * first: search mode, match mode, a not-found value, the return range or array, the lookup range
 * or array, and finally the value sought. Unsubscribe validates each argument and decides whether
 * the lookup runs vertically or horizontally. It then checks that the return source has as many
 * rows or columns as the lookup and hands the search to MouseLLHook (vertical) or NullProxy
 * (horizontal). A hit becomes a result through a callback built from one of two getter sets:
 * Evaluate passes getters that read cell values, and ReadResolution passes getters that build
 * TCellRef corners.
 */
#pragma warning disable 1591
using System;
using System.ComponentModel.Design.Serialization;
using System.Linq.Expressions;

namespace FlexCel.Core
{
    /// <summary>
    /// Evaluates the lookup for both calling paths. Evaluate returns cell values and
    /// ReadResolution returns cell references. Only the callbacks passed to Unsubscribe differ.
    /// </summary>
    internal class CtorDelegate : TFunctionToken
    {
        /// <summary>
        /// Sentinel that GetStackValue's result is compared against; any other value is an error
        /// that Unsubscribe returns unchanged as the formula result.
        /// </summary>
        private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

        internal CtorDelegate(int argCount, TParsedTokenKind node, TFunctionAndCache authority)
            : base(argCount, node, authority)
        {
        }

        /// <summary>
        /// Reads one row of the return range, columns firstCol through lastCol, through xls.Adjust.
        /// A single column yields the bare value; a wider span yields a 1×n array.
        /// </summary>
        private static object GetRowValues(ExcelFile xls, int sheet, int row, int firstCol, int lastCol, TEvalState proxy, TEvaluationId watcher, int index)
        {
            if (firstCol == lastCol)
            {
                return xls.Adjust(sheet, row, firstCol, -1, proxy, watcher);
            }

            // Width is inclusive: columns 3..5 give 5 - 3 + 1 = 3 slots, each written at c -
            // firstCol, so column 3 lands in ret[0,0].
            object[,] ret = new object[1, lastCol - firstCol + 1];
            for (int c = firstCol; c <= lastCol; c++)
            {
                ret[0, c - firstCol] = xls.Adjust(sheet, row, c, -1, proxy, watcher);
            }
            return ret;
        }

        /// <summary>
        /// Array counterpart of GetRowValues: row index of the return array comes back as its lone
        /// element when the array has one column, otherwise as a 1×nCols copy of that row.
        /// </summary>
        private static object GetArrayRow(object[,] values, int index)
        {
            int nCols = values.GetLength(1);
            if (nCols == 1) return values[index, 0];

            object[,] ret = new object[1, nCols];
            for (int c = 0; c < nCols; c++)
            {
                ret[0, c] = values[index, c];
            }
            return ret;
        }

        /// <summary>
        /// Column counterpart of GetRowValues for horizontal lookups: it reads rows
        /// firstRow..lastRow of column col and gives a bare value for one row, otherwise an n×1
        /// array.
        /// </summary>
        private static object GetColumnValues(ExcelFile xls, int sheet, int firstRow, int lastRow, int col, TEvalState proxy, TEvaluationId watcher, int index)
        {
            if (firstRow == lastRow)
            {
                return xls.Adjust(sheet, firstRow, col, -1, proxy, watcher);
            }

            object[,] ret = new object[lastRow - firstRow + 1, 1];
            for (int r = firstRow; r <= lastRow; r++)
            {
                ret[r - firstRow, 0] = xls.Adjust(sheet, r, col, -1, proxy, watcher);
            }
            return ret;
        }

        /// <summary>
        /// Copies column index of the return array as an nRows×1 array, or returns the lone element
        /// when the array has one row.
        /// </summary>
        private static object GetArrayColumn(object[,] values, int index)
        {
            int nRows = values.GetLength(0);
            if (nRows == 1) return values[0, index];

            object[,] ret = new object[nRows, 1];
            for (int c = 0; c < nRows; c++)
            {
                ret[c, 0] = values[c, index];
            }
            return ret;
        }

        /// <summary>
        /// Reference form of GetRowValues: it returns a TCellRef for a single cell, or a
        /// two-element array with the first and last cell of the span. For example, row 7 with
        /// columns 3..5 gives corners (7,3) and (7,5).
        /// </summary>
        private static object GetRowReference(ExcelFile xls, int sheet, int row, int firstCol, int lastCol, TEvalState proxy, TEvaluationId watcher, int index)
        {
            if (firstCol == lastCol)
            {
                return new TCellRef(xls, sheet, row, firstCol);
            }

            return new[]
            {
                new TCellRef(xls, sheet, row, firstCol),
                new TCellRef(xls, sheet, row, lastCol),
            };
        }

        /// <summary>
        /// A return array holds values, not cells, so the reference path has no address to give and
        /// answers ErrValue; GetArrayColumnReference does the same.
        /// </summary>
        private static object GetArrayRowReference(object[,] values, int index)
        {
            return TFlxFormulaErrorValue.ErrValue;
        }

        /// <summary>
        /// Column counterpart of GetRowReference: it returns one cell, or the top and bottom
        /// corners of rows firstRow..lastRow in column col.
        /// </summary>
        private static object GetColumnReference(ExcelFile xls, int sheet, int firstRow, int lastRow, int col, TEvalState proxy, TEvaluationId watcher, int index)
        {
            if (firstRow == lastRow)
            {
                return new TCellRef(xls, sheet, firstRow, col);
            }

            return new[]
             {
                 new TCellRef(xls, sheet, firstRow, col),
                 new TCellRef(xls, sheet, lastRow, col),
             };
        }

        private static object GetArrayColumnReference(object[,] values, int index)
        {
            return TFlxFormulaErrorValue.ErrValue;
        }

        /// <summary>
        /// Each argument is checked before the next one is read, and any error value met along the
        /// way becomes the result at once. With isMatch the not-found and return arguments are
        /// absent, and the lookup range itself serves as the return source.
        /// </summary>
        public static object Unsubscribe(int argCount, TParsedTokenList stack, TFormulaCellContext context, TEvalState proxy, TEvaluationId watcher, bool isMatch,
            Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, object> getColumnResult,
            Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, object> getRowResult,
            Func<object[,], int, object> getArrayColumn,
            Func<object[,], int, object> getArrayRow)
        {
            int searchMode = 1;
            int matchMode = 0;
            object notFound = TFlxFormulaErrorValue.ErrNA;
            // With isMatch the optional arguments sit two places earlier, so the thresholds shift:
            // search mode is read when argCount > 3 instead of > 5, and match mode when argCount >
            // 2 instead of > 4.
            int skippedArgs = isMatch ? 2 : 0;

            // Search mode is only present when enough arguments were passed. An omitted argument
            // (TMissingArg) keeps the default of 1.
            if (argCount > 5 - skippedArgs)
            {
                object searchArg = stack.EvaluateNext(context, proxy, watcher);
                if (searchArg is TFlxFormulaErrorValue) return searchArg;
                if (!(searchArg is TMissingArg))
                {
                    TFlxFormulaErrorValue searchErr;
                    if (!TParsedToken.SpecTestSub(searchArg, out searchMode, out searchErr)) return searchErr;
                    // Accepted search modes are -2, -1, 1 and 2; values such as 3 or 0 give
                    // ErrValue. The sign sets fromEnd, and the magnitude picks which of two
                    // searcher methods is called below.
                    if (searchMode > 2 || searchMode < -2) return TFlxFormulaErrorValue.ErrValue;
                    if (searchMode == 0) return TFlxFormulaErrorValue.ErrValue;
                }
            }

            if (argCount > 4 - skippedArgs)
            {
                object matchArg = stack.EvaluateNext(context, proxy, watcher);
                if (matchArg is TFlxFormulaErrorValue) return matchArg;
                if (!(matchArg is TMissingArg))
                {
                    TFlxFormulaErrorValue matchErr;
                    if (!TParsedToken.SpecTestSub(matchArg, out matchMode, out matchErr)) return matchErr;
                    // Match mode must lie in -1..2, so the cast to TLookupMatchMode below only
                    // sees one of those four values.
                    if (matchMode > 2 || matchMode < -1) return TFlxFormulaErrorValue.ErrValue;
                }
            }
            TLookupMatchMode matchType = (TLookupMatchMode)matchMode;

            // The not-found argument is read only when there are four or more arguments and never
            // with isMatch; a missing one falls back to ErrNA.
            if (argCount > 3 && !isMatch)
            {
                notFound = stack.EvaluateNext(context, proxy, watcher);
                if (notFound is TFlxFormulaErrorValue) return notFound;
                if (notFound is TMissingArg) notFound = TFlxFormulaErrorValue.ErrNA;
            }
            // The default ErrNA also passes through ReadFile, together with the workbook's
            // 1904-date setting.
            notFound = TParsedToken.ReadFile(notFound, context.Dates1904);

            TCellRef retAddr1 = null;
            TCellRef retAddr2 = null;
            object[,] retArray = null;
            if (!isMatch)
            {
                // Reads the return argument into corner references or an array; everything below
                // tests retArray first and uses the corners only when it is null.
                TFlxFormulaErrorValue retErr = TParsedToken.GetStackValue(stack, context, proxy, watcher, out retAddr1, out retAddr2, out retArray, TFlxFormulaErrorValue.ErrValue, true, false, true);
                if (retErr != NoError) return retErr;
                if (retAddr1 != null)
                {
                    // Both corners must share the same Defaulto object and FireMethod, the value
                    // later passed to the getters as the sheet; otherwise the result is ErrValue.
                    if (!ReferenceEquals(retAddr1.Defaulto, retAddr2.Defaulto) || retAddr1.FireMethod != retAddr2.FireMethod) return TFlxFormulaErrorValue.ErrValue;
                }
            }

            TCellRef lookAddr1 = null;
            TCellRef lookAddr2 = null;
            object[,] lookArray = null;
            TFlxFormulaErrorValue lookErr = TParsedToken.GetStackValue(stack, context, proxy, watcher, out lookAddr1, out lookAddr2, out lookArray, TFlxFormulaErrorValue.ErrValue, true, false, true);
            if (lookErr != NoError) return lookErr;
            if (lookAddr1 != null && lookAddr2 != null)
            {
                if (!ReferenceEquals(lookAddr1.Defaulto, lookAddr2.Defaulto) || lookAddr1.FireMethod != lookAddr2.FireMethod) return TFlxFormulaErrorValue.ErrValue;
                // Corners written bottom first, as in A3:A1, are put in order before the counts
                // and offsets below are taken from them.
                TCellRef corner = lookAddr1;
                // Example: A3:A1 arrives with rows 3 and 1; the new corners take the row minimum 1
                // and maximum 3, and likewise for columns.
                lookAddr1 = new TCellRef(corner.Defaulto, corner.ProgramStart, corner.FireMethod, Math.Min(corner.GetterRole, lookAddr2.GetterRole), Math.Min(corner.Scrollable, lookAddr2.Scrollable));
                lookAddr2 = new TCellRef(lookAddr2.Defaulto, lookAddr2.ProgramStart, lookAddr2.FireMethod, Math.Max(corner.GetterRole, lookAddr2.GetterRole), Math.Max(corner.Scrollable, lookAddr2.Scrollable));
            }

            if (isMatch)
            {
                // For a match lookup, positions map onto the lookup range itself, so
                // CheckReturnSize compares the source with its own size.
                retAddr1 = lookAddr1;
                retAddr2 = lookAddr2;
                retArray = lookArray;
            }

            // The value sought is the first argument, so it comes off the stack last.
            object lookupValue = stack.EvaluateNext(context, proxy, watcher);
            if (lookupValue is TFlxFormulaErrorValue) return lookupValue;

            bool fromEnd = searchMode < 0;
            bool vertical;

            // Lookup given as an array: positions are 0-based indexes into it, and the getters add
            // index to the return range's first row or column.
            if (lookArray != null)
            {
                if (!GetDirection(lookArray.GetLength(0), lookArray.GetLength(1), out vertical)) return TFlxFormulaErrorValue.ErrValue;
                int count = vertical ? lookArray.GetLength(0) : lookArray.GetLength(1);
                // A vertical lookup of 5 entries needs a return source of exactly 5 rows, of any
                // width; a horizontal lookup compares columns instead.
                if (!CheckReturnSize(vertical, count, retAddr1, retAddr2, retArray)) return TFlxFormulaErrorValue.ErrValue;

                if (vertical)
                {
                    Func<int, object> getRow;
                    if (retArray != null)
                    {
                        getRow = index => getArrayRow(retArray, index);
                    }
                    else
                    {
                        // Example: a hit at index 2 with return C10:D14 reads row 10 + 2 = 12,
                        // columns C..D, as a 1×2 array.
                        getRow = index => getRowResult(context.Workbook, retAddr1.FireMethod, retAddr1.GetterRole + index, retAddr1.Scrollable, retAddr2.Scrollable, proxy, watcher, index);
                    }

                    switch (searchMode)
                    {
                        case -1:
                        case 1:
                            // Modes 1 and -1 share one searcher, and 2 and -2 share another;
                            // fromEnd carries the direction.
                            return MouseLLHook.InitConnect(lookArray, lookupValue, context.Dates1904, fromEnd, matchType, notFound, getRow);
                        case -2:
                        case 2:
                            return MouseLLHook.IncludeType(lookArray, lookupValue, context.Dates1904, fromEnd, false, matchType, notFound, getRow);
                        default:
                            return TFlxFormulaErrorValue.ErrValue;
                    }
                }

                Func<int, object> getColumn;
                if (retArray != null)
                {
                    getColumn = index => getArrayColumn(retArray, index);
                }
                else
                {
                    // Horizontal case: index is added to the return range's first column, and the
                    // full row span from retAddr1 to retAddr2 is read.
                    getColumn = index => getColumnResult(context.Workbook, retAddr1.FireMethod, retAddr1.GetterRole, retAddr2.GetterRole, retAddr1.Scrollable + index, proxy, watcher, index);
                }

                switch (searchMode)
                {
                    case -1:
                    case 1:
                        return NullProxy.ProcessRequest(lookArray, lookupValue, context.Dates1904, fromEnd, matchType, notFound, getColumn);
                    case -2:
                    case 2:
                        return NullProxy.TestColumns(lookArray, lookupValue, context.Dates1904, fromEnd, false, matchType, notFound, getColumn);
                    default:
                        return TFlxFormulaErrorValue.ErrValue;
                }
            }

            if (lookAddr1.FireMethod != lookAddr2.FireMethod) return TFlxFormulaErrorValue.ErrValue;
            // Range lookup: counts are inclusive, so rows 5..9 give rowCount 5.
            int rowCount = lookAddr2.GetterRole - lookAddr1.GetterRole + 1;
            int colCount = lookAddr2.Scrollable - lookAddr1.Scrollable + 1;
            if (!GetDirection(rowCount, colCount, out vertical)) return TFlxFormulaErrorValue.ErrValue;
            int rangeCount = vertical ? rowCount : colCount;
            if (!CheckReturnSize(vertical, rangeCount, retAddr1, retAddr2, retArray)) return TFlxFormulaErrorValue.ErrValue;

            // This runs after the size checks. The lambdas below read lookAddr1 when they are
            // called, so they see any change made here. A search from the last row keeps the range's
            // end: the empty rows after the used ones are met from there, and its scan caps itself.
            if (searchMode != -1) TParsedToken.TestVerbose(ref lookAddr1, ref lookAddr2);

            if (vertical)
            {
                Func<int, object> getRangeRow;
                if (retArray != null)
                {
                    getRangeRow = row => getArrayRow(retArray, row - lookAddr1.GetterRole);
                }
                else
                {
                    // Here row is an absolute sheet row of the lookup range, and subtracting
                    // lookAddr1.GetterRole gives the offset into the return range. Example: lookup
                    // A5:A9, return C10:C14, hit on row 7 gives offset 2 and return row 12.
                    getRangeRow = row => getRowResult(context.Workbook, retAddr1.FireMethod, retAddr1.GetterRole + row - lookAddr1.GetterRole, retAddr1.Scrollable, retAddr2.Scrollable, proxy, watcher, row - lookAddr1.GetterRole);
                }

                switch (searchMode)
                {
                    case -1:
                    case 1:
                        return MouseLLHook.ConvertImport(context.Workbook, lookAddr1.FireMethod, lookAddr1.GetterRole, lookAddr1.Scrollable, lookAddr2.GetterRole, lookAddr2.Scrollable, lookupValue, proxy, watcher, fromEnd, matchType, notFound, getRangeRow);
                    case -2:
                    case 2:
                        return MouseLLHook.CheckModifier(context.Workbook, lookAddr1.FireMethod, lookAddr1.GetterRole, lookAddr1.Scrollable, lookAddr2.GetterRole, lookAddr2.Scrollable, lookupValue, proxy, watcher, fromEnd, false, matchType, notFound, getRangeRow);
                    default:
                        return TFlxFormulaErrorValue.ErrValue;
                }
            }

            Func<int, object> getRangeColumn;
            if (retArray != null)
            {
                getRangeColumn = col => getArrayColumn(retArray, col - lookAddr1.Scrollable);
            }
            else
            {
                // The same mapping runs across columns: a hit in column col reads return column
                // retAddr1.Scrollable + (col - lookAddr1.Scrollable) over all return rows.
                getRangeColumn = col => getColumnResult(context.Workbook, retAddr1.FireMethod, retAddr1.GetterRole, retAddr2.GetterRole, retAddr1.Scrollable + col - lookAddr1.Scrollable, proxy, watcher, col - lookAddr1.Scrollable);
            }

            switch (searchMode)
            {
                case -1:
                case 1:
                    return NullProxy.ParseThreeGate(context.Workbook, lookAddr1.FireMethod, lookAddr1.GetterRole, lookAddr1.Scrollable, lookAddr2.GetterRole, lookAddr2.Scrollable, lookupValue, proxy, watcher, fromEnd, matchType, notFound, getRangeColumn);
                case -2:
                case 2:
                    return NullProxy.GetTop(context.Workbook, lookAddr1.FireMethod, lookAddr1.GetterRole, lookAddr1.Scrollable, lookAddr2.GetterRole, lookAddr2.Scrollable, lookupValue, proxy, watcher, fromEnd, false, matchType, notFound, getRangeColumn);
                default:
                    return TFlxFormulaErrorValue.ErrValue;
            }
        }

        /// <summary>
        /// Checks that the return source spans exactly count rows (vertical) or count columns
        /// (horizontal). Only the lookup direction is compared, so a vertical lookup may return
        /// several columns. Corners on different FireMethod values fail.
        /// </summary>
        private static bool CheckReturnSize(bool vertical, int count, TCellRef retAddr1, TCellRef retAddr2, object[,] retArray)
        {
            if (vertical)
            {
                if (retArray != null) return retArray.GetLength(0) == count;
                if (retAddr1.FireMethod != retAddr2.FireMethod) return false;
                return retAddr2.GetterRole - retAddr1.GetterRole + 1 == count;
            }

            if (retArray != null) return retArray.GetLength(1) == count;
            if (retAddr1.FireMethod != retAddr2.FireMethod) return false;
            return retAddr2.Scrollable - retAddr1.Scrollable + 1 == count;
        }

        /// <summary>
        /// Classifies a lookup shape and reports false for two-dimensional or empty ones. For
        /// example, 5×1 is vertical and valid, 1×4 and 1×1 count as horizontal and valid, 3×2 sets
        /// vertical but returns false, and 0 rows returns false.
        /// </summary>
        private static bool GetDirection(int rowCount, int colCount, out bool vertical)
        {
            if (rowCount > 1)
            {
                vertical = true;
                return colCount == 1;
            }

            vertical = false;
            return rowCount == 1;
        }

        internal override object Evaluate(TParsedTokenList stack, TFormulaCellContext context, TRangeAggregator boxed, TEvalState proxy, TEvaluationId watcher)
        {
            // Value path: a hit becomes the cell values of the matching return row or column.
            return Unsubscribe(FArgCount, stack, context, proxy, watcher, false, GetColumnValues, GetRowValues, GetArrayColumn, GetArrayRow);
        }

        internal override object ReadResolution(TParsedTokenList stack, TFormulaCellContext context, TEvalState proxy, TEvaluationId watcher)
        {
            // Reference path: a hit becomes TCellRef corners instead of values; both entry points
            // pass isMatch false.
            return Unsubscribe(FArgCount, stack, context, proxy, watcher, false, GetColumnReference, GetRowReference, GetArrayColumnReference, GetArrayRowReference);
        }
    }
}
