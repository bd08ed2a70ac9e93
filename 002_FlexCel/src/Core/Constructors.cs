/*
 * Two formula function tokens that search a one-dimensional range or array for a lookup value.
 * InventoryItem returns the 1-based position of the value, with a match type choosing an exact
 * search (0), an ascending sorted search (positive, the default) or a descending one (negative).
 * EmittedLinkTo runs the same search as an ascending one and returns the item at that position
 * from a result vector, or from the last row or column of the lookup area. The token list yields
 * the optional trailing argument first, then the range, then the lookup value. UsingNamespace
 * scans worksheet cells and shares what it reads with the workbook's Identifier cache, while
 * VarWrapsVar scans in-memory arrays. Both skip entries whose comparison reports an error.
 */
using System;

using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Render;
using FlexCel.Report;

using FlexCel.Pdf;
namespace FlexCel.Core
{
    /// <summary>
    /// Position search token: evaluates its arguments, rejects ranges that span two sheets, and
    /// then either searches once or, when the lookup value or the match type is an array, searches
    /// once per element and returns an array of positions.
    /// </summary>
    internal class InventoryItem : TFunctionToken
    {
        internal InventoryItem(int tokenId, TParsedTokenKind node, TFunctionAndCache definition): base(tokenId, node, definition)
        {}
    /// <summary>
    /// Only called with a value already known to be an error: ErrValue from the match type argument
    /// is reported as ErrRef, and any other error passes through unchanged.
    /// </summary>
    static private object TestSetup(object value)
        {
            if ((TFlxFormulaErrorValue)value == TFlxFormulaErrorValue.ErrValue) return TFlxFormulaErrorValue.ErrRef;
            return value;
        }

        internal override object Evaluate(TParsedTokenList tokens, TFormulaCellContext workbookInfo, TRangeAggregator aggregate, TEvalState calcState, TEvaluationId calcStack)
        {
            // Without a third argument the search is the ascending sorted one.
            int matchType = 1;
            object[,] matchTypes = null;
            object[,] test = null;
            if (FArgCount > 2)
            {
                object matchArg = tokens.EvaluateNext(workbookInfo, calcState, calcStack);
                if (matchArg is TFlxFormulaErrorValue) return TestSetup(matchArg);
                TFlxFormulaErrorValue err;
                // The match type may be an array, kept in matchTypes for per-element evaluation,
                // or a single value that SpecTestSub turns into an int; if it is neither, the
                // error SpecTestSub reports is returned.
                if (!TParsedToken.IsBaseProperty(matchArg, out matchTypes) && !TParsedToken.SpecTestSub(matchArg, out matchType, out err)) return err;
            }

            TCellRef firstCell, lastCell;
            object[,] score;
            // The range comes back either as two corner references (firstCell and lastCell) or as
            // an in-memory array in score; any result other than 255 is returned as the formula's
            // error.
            TFlxFormulaErrorValue error = TParsedToken.SetFontFamily(tokens, workbookInfo, calcState, calcStack, out firstCell, out lastCell, out score, TFlxFormulaErrorValue.ErrNA, true);
            if (error != (TFlxFormulaErrorValue)255) return error;

            // Both corners must share Defaulto and FireMethod, which UsingNamespace takes as
            // workbook and sheet, so a range spanning two sheets gives ErrRef.
            if (firstCell != null)
                if (!(firstCell.Defaulto == lastCell.Defaulto && firstCell.FireMethod == lastCell.FireMethod)) return TFlxFormulaErrorValue.ErrRef;

            object lookupValue = tokens.EvaluateNext(workbookInfo, calcState, calcStack);
            if (lookupValue is TFlxFormulaErrorValue) return lookupValue;

            // The element-wise path runs when either the lookup value or the match type is an
            // array; SetName is applied to both so that EnumDiff can read either one by row and
            // column.
            if (TParsedToken.IsBaseProperty(lookupValue, out test) || matchTypes != null)
            {
                TParsedToken.SetName(ref matchTypes, matchType);
                TParsedToken.SetName(ref test, lookupValue);

                // ReadConstant failing means the two operands cannot be combined, and the whole
                // result is ErrNA rather than an array.
                if (!TParsedToken.ReadConstant(test, matchTypes)) return TFlxFormulaErrorValue.ErrNA;
                object[,] results = TParsedToken.GetFamily(test, matchTypes);

                // Both loops fill the same results array; an error in the lookup element or the
                // match element is copied into its cell and no search is run for it.
                if (score != null)
                    for (int row = 0; row < results.GetLength(0); row++)
                        for (int col = 0; col < results.GetLength(1); col++)
                        {
                            lookupValue = TParsedToken.EnumDiff(test, row, col);
                            if (lookupValue is TFlxFormulaErrorValue) results[row, col] = lookupValue;
                            else
                            {
                                object matchValue = TParsedToken.EnumDiff(matchTypes, row, col);
                                if (matchValue is TFlxFormulaErrorValue) results[row, col] = matchValue;
                                else
                                {
                                    TFlxFormulaErrorValue matchError;
                                    // matchType is overwritten here for each element, so each cell
                                    // uses its own match type against the in-memory array.
                                    if (!TParsedToken.SpecTestSub(matchValue, out matchType, out matchError)) results[row, col] = matchError;
                                    else results[row, col] = TParsedToken.ReadFile(VarWrapsVar(score, lookupValue, matchType, workbookInfo.Dates1904), workbookInfo.Dates1904);
                                }
                            }
                        }
                else
                    for (int row = 0; row < results.GetLength(0); row++)
                        for (int col = 0; col < results.GetLength(1); col++)
                        {
                            lookupValue = TParsedToken.EnumDiff(test, row, col);
                            if (lookupValue is TFlxFormulaErrorValue) results[row, col] = lookupValue;
                            else
                            {
                                object matchValue = TParsedToken.EnumDiff(matchTypes, row, col);
                                if (matchValue is TFlxFormulaErrorValue) results[row, col] = matchValue;
                                else
                                {
                                    TFlxFormulaErrorValue matchError;
                                    // Same per-element step against the worksheet range;
                                    // allowRange is false, so a two-dimensional range gives ErrNA
                                    // in each cell.
                                    if (!TParsedToken.SpecTestSub(matchValue, out matchType, out matchError)) results[row, col] = matchError;
                                    else results[row, col] = TParsedToken.ReadFile(UsingNamespace( firstCell.Defaulto, firstCell.FireMethod, firstCell.GetterRole, firstCell.Scrollable, lastCell.GetterRole, lastCell.Scrollable, lookupValue, matchType, calcState, calcStack, false), workbookInfo.Dates1904);
                                }
                            }
                        }
                return TParsedToken.SetFullName(results);
            }

            // Scalar case: a single search with the match type found above, run on the array or on
            // the range depending on which one the range argument produced.
            if (score != null)
                return TParsedToken.ReadFile(VarWrapsVar(score, lookupValue, matchType, workbookInfo.Dates1904), workbookInfo.Dates1904);

            else
                return TParsedToken.ReadFile(UsingNamespace( firstCell.Defaulto, firstCell.FireMethod, firstCell.GetterRole, firstCell.Scrollable, lastCell.GetterRole, lastCell.Scrollable, lookupValue, matchType, calcState, calcStack, false), workbookInfo.Dates1904);
        }

        /// <summary>
        /// The cache is used for every sorted search, and for an exact search only when the search
        /// string is not a pattern; a pattern can match many different cell values, so cached
        /// single-value hits do not apply to it.
        /// </summary>
        private static bool ResumeAll(int matchType, string searchString)
        {
            return matchType != 0 || !TParsedToken.AppendType(searchString);
        }

        /// <summary>
        /// Scans the range cell by cell and returns a 1-based int position or ErrNA/ErrRef. With
        /// allowRange true, a two-dimensional range is searched along its longer side, starting
        /// from the first row or column.
        /// </summary>
        internal static object UsingNamespace(ExcelFile workbook, int sheet, int row1, int col1, int row2, int col2, object lookupValue, int matchType, TEvalState calcState, TEvaluationId calcStack, bool allowRange)
        {
            int sheet1 = 0;
            int sheet2 = 0;

            // The corner coordinates are passed by ref, so everything below uses them as
            // SendRunnerPage leaves them; the two sheet values are local and not read again.
            TParsedToken.SendRunnerPage(ref sheet1, ref sheet2, ref row1, ref col1, ref row2, ref col2);
            if (!allowRange && (row1 != row2 && col1 != col2)) return TFlxFormulaErrorValue.ErrNA;
            // Rows win ties: a range covering rows 1 to 10 of one column gives 9 >= 0, so it is
            // vertical with first = 1 and last = 10, and a single cell is also treated as
            // vertical.
            bool vertical = checked(row2 - row1 >= col2 - col1);
            int first = vertical ? row1 : col1;
            int last = vertical ? row2 : col2;
            // first equal to last + 1 is accepted as an empty range, which skips the loop and ends
            // in ErrNA; anything further inverted is ErrRef.
            if (checked(first - 1) > last) return TFlxFormulaErrorValue.ErrRef;

            object searchValue = TParsedToken.ReadFile(lookupValue, workbook.OptionsDates1904);
            string searchString = lookupValue as string;
            bool isPattern = TParsedToken.AppendType(searchString);

            int cachedPos;
            // An exact cache hit returns at once, moved by LastOfRun to the end of a run of equal
            // values when the search is sorted.
            if (workbook.Identifier != null && workbook.Identifier.Nonnegative(sheet, row1, col1, row2, col2, searchValue, false, out cachedPos)) return LastOfRun(cachedPos) - first + 1;

            // For a sorted search, PauseJobs is called on the cache entry for this range before
            // any other cache call on it.
            if (matchType != 0)
                 if (workbook.Identifier != null)
                     workbook.Identifier.PauseJobs(sheet, row1, col1, row2, col2, false);

            int lastCached = checked(first - 1);
            int cachedMatch = -1;
            int start = first;

            if (workbook.Identifier != null && ResumeAll(matchType, searchString))
            {
                lastCached = workbook.Identifier.DoDecompile(sheet, row1, col1, row2, col2, false, checked(first - 1));
                start = lastCached + 1;
                if (matchType == -1) workbook.Identifier.ForEachFormat(sheet, row1, col1, row2, col2, false, searchValue, true, out cachedMatch);
                else if (matchType == 1) workbook.Identifier.ForEachFormat(sheet, row1, col1, row2, col2, false, searchValue, false, out cachedMatch);
            }

            int lastFound = 0;
            // Empty cells (null) are skipped entirely: they neither match nor stop a sorted
            // search.
            for (int pos = start; pos <= last; pos++)
            {
                object cellValue = vertical ? workbook.Adjust(sheet, pos, col1, -1, calcState, calcStack) : workbook.Adjust(sheet, row1, pos, -1, calcState, calcStack);
                if (cellValue != null)
                {
                    object convertedValue = TParsedToken.ReadFile(cellValue, workbook.OptionsDates1904);
                    // Only cells past lastCached are added to the cache, so cells already stored
                    // are not written twice.
                    if (workbook.Identifier != null)
                        if (pos > lastCached)
                            workbook.Identifier.TestLengthNine(sheet, row1, col1, row2, col2, false, pos, convertedValue, pos, matchType != 0);
                        
                    TFlxFormulaErrorValue compareError;
                    // Values are passed through ReadFile with the workbook's 1904 date setting
                    // first, so cell values and the search value are compared in the same form; a
                    // comparison error makes the loop skip that cell.
                    int comparison = TParsedToken.GetResource(convertedValue, searchValue, searchString, isPattern, matchType == 0, true, out compareError);
                    if (compareError == (TFlxFormulaErrorValue)255)
                    {
                        if (comparison == 0 && matchType == 0)
                            return pos - first + 1;

                        // A sorted search stops at the first cell past the lookup value. Ascending
                        // over 10, 20, 30 with 25 sets lastFound to 1, then 2, and returns 2 when
                        // it reaches 30.
                        if ((matchType > 0 && comparison > 0 ) || (matchType < 0 && comparison < 0))
                        {
                            if (lastFound > 0) return lastFound;
                            if (cachedMatch != -1) return LastOfRun(cachedMatch) - first + 1;
                            return TFlxFormulaErrorValue.ErrNA; //#N/A
                        }
                        // Set for every compared cell, exact searches included, but exact searches
                        // never return it.
                        lastFound = pos - first + 1;
                    }
                }
            }
            // A sorted search that reached the end returns its last compared position only if
            // BuildPath accepts that cell against the lookup value; otherwise it falls back to the
            // cached match, then to ErrNA.
            if (lastFound > 0 && matchType != 0)
                if (TParsedToken.BuildPath(vertical ? workbook.Adjust(sheet, row1 + lastFound - 1, col1, -1, calcState, calcStack) : workbook.Adjust(sheet, row1, col1 + lastFound - 1, -1, calcState, calcStack), lookupValue))
                    return lastFound;
            if (cachedMatch != -1) return LastOfRun(cachedMatch) - first + 1;
            return TFlxFormulaErrorValue.ErrNA; //#N/A

            // The cache keeps the first position of a value; a sorted search takes the last of a run of equal values.
            int LastOfRun(int pos)
            {
                // Exact searches return the cached position as is.
                if (matchType == 0) return pos;
                // Example: cached position 4 where cells 5 and 6 hold the same value and cell 7
                // differs gives 6; the loop stops at the first cell that differs or whose
                // comparison reports an error.
                object runValue = TParsedToken.ReadFile(vertical ? workbook.Adjust(sheet, pos, col1, -1, calcState, calcStack) : workbook.Adjust(sheet, row1, pos, -1, calcState, calcStack), workbook.OptionsDates1904);
                int lastEqual = pos;
                for (pos++; pos <= last; pos++)
                {
                    object next = TParsedToken.ReadFile(vertical ? workbook.Adjust(sheet, pos, col1, -1, calcState, calcStack) : workbook.Adjust(sheet, row1, pos, -1, calcState, calcStack), workbook.OptionsDates1904);
                    if (next == null) continue; // empty cells, which the scan skips too
                    if (TParsedToken.GetResource(next, runValue, null, false, false, true, out TFlxFormulaErrorValue runError) != 0 || runError != (TFlxFormulaErrorValue)255) break;
                    lastEqual = pos;
                }
                return lastEqual;
            }
        }

        /// <summary>
        /// Array form of the search: the array must be a single row or a single column, and the
        /// result is a 1-based position or ErrNA.
        /// </summary>
        internal static object VarWrapsVar(object[,] values, object lookupValue, int matchType, bool dates1904)
        {
            if (values.GetLength(0) > 1 && values.GetLength(1) > 1) return TFlxFormulaErrorValue.ErrNA; //#N/A

            // A one-row array (or an empty one) is walked along its columns, otherwise along its
            // rows; a 1 by 3 array gives dimension 1 and reads values[0, i].
            int dimension = values.GetLength(0) <= 1 ? 1 : 0;
            object searchValue = TParsedToken.ReadFile(lookupValue, dates1904);
            string searchString = lookupValue as string;
            bool isPattern = TParsedToken.AppendType(searchString);

            int lastFound = 0;
            for (int i = 0; i < values.GetLength(dimension); i++)
            {
                TFlxFormulaErrorValue compareError;
 
                int comparison = dimension == 0 
                    ? TParsedToken.GetResource(TParsedToken.ReadFile(values[i, 0], dates1904), searchValue, searchString, isPattern, matchType == 0, true, out compareError) 
                    : TParsedToken.GetResource(TParsedToken.ReadFile(values[0, i], dates1904), searchValue, searchString, isPattern, matchType == 0, true, out compareError);
 
                // Elements whose comparison reports an error are skipped, as in the worksheet
                // scan.
                if (compareError == (TFlxFormulaErrorValue)255)
                {
                    if (comparison == 0 && matchType == 0)
                        return i + 1;

                    if ((matchType > 0 && comparison > 0 ) || (matchType < 0 && comparison < 0))
                    {
                        // The answer is the last element before it that compared (errors are
                        // skipped, as in UsingNamespace). If there is none, the result is ErrNA.
                        if (lastFound > 0) return lastFound;
                        return TFlxFormulaErrorValue.ErrNA; //#N/A
                    }
                    lastFound = i + 1;
                }
            }
            // A sorted search that never passes the lookup value returns the last element that
            // compared, also when there is only one element.
            if (matchType != 0 && values.GetLength(dimension) > 0 && lastFound > 0) return lastFound;
            
            return TFlxFormulaErrorValue.ErrNA; //#N/A
        }
}

    /// <summary>
    /// Vector and array lookup: finds the position of the lookup value with an ascending search,
    /// then returns the entry at the same index from the result vector.
    /// </summary>
    internal class EmittedLinkTo : TFunctionToken
    {
        internal EmittedLinkTo(int tokenId, TParsedTokenKind node, TFunctionAndCache definition)
            : base(tokenId, node, definition)
        {}

        internal override object Evaluate(TParsedTokenList tokens, TFormulaCellContext workbookInfo, TRangeAggregator aggregate, TEvalState calcState, TEvaluationId calcStack)
        {
            TCellRef resultFirst = null;
            TCellRef resultLast = null;
            object[,] score = null;
            // With three arguments the result vector is read first; a reference whose ends lie on
            // different sheets gives ErrValue here, not ErrRef as in InventoryItem.
            if (FArgCount > 2)
            {
                TFlxFormulaErrorValue resultError = TParsedToken.SetFontFamily(tokens, workbookInfo, calcState, calcStack, out resultFirst, out resultLast, out score, TFlxFormulaErrorValue.ErrNA, true);
                if (resultError != (TFlxFormulaErrorValue)255) return resultError;

                if (resultFirst != null)
                    if (!(resultFirst.Defaulto == resultLast.Defaulto && resultFirst.FireMethod == resultLast.FireMethod)) return TFlxFormulaErrorValue.ErrValue;
            }

            TCellRef lookupFirst, lookupLast;
            object[,] lookupArray;
            // The lookup range is read the same way and must also stay on one sheet.
            TFlxFormulaErrorValue lookupError = TParsedToken.SetFontFamily(tokens, workbookInfo, calcState, calcStack, out lookupFirst, out lookupLast, out lookupArray, TFlxFormulaErrorValue.ErrNA, true);
            if (lookupError != (TFlxFormulaErrorValue)255) return lookupError;
            if (lookupFirst != null && lookupLast != null)
                if (!(lookupFirst.Defaulto == lookupLast.Defaulto && lookupFirst.FireMethod == lookupLast.FireMethod)) return TFlxFormulaErrorValue.ErrValue;
            // With two arguments the single area supplies both vectors: AsCompleted splits an
            // array, IsAliasUsed splits a reference, and whichever of them got null input returns
            // at once.
            if (FArgCount <= 2)
            {
                AsCompleted(ref lookupArray, ref score);
                IsAliasUsed(ref lookupFirst, ref lookupLast, ref resultFirst, ref resultLast);
            }
            
            object lookupValue = tokens.EvaluateNext(workbookInfo, calcState, calcStack);
            if (lookupValue is TFlxFormulaErrorValue) return lookupValue;

            object position = null;
            // Both searches run with match type 1; the cell search passes allowRange true, so a
            // two-dimensional lookup reference is searched along its longer side.
            if(lookupArray != null)
                position = InventoryItem.VarWrapsVar(lookupArray, lookupValue, 1, workbookInfo.Dates1904);

            else
                position = InventoryItem.UsingNamespace(lookupFirst.Defaulto, lookupFirst.FireMethod, lookupFirst.GetterRole, lookupFirst.Scrollable, lookupLast.GetterRole, lookupLast.Scrollable, lookupValue, 1, calcState, calcStack, true);

            if (position is TFlxFormulaErrorValue) return position;

            // Anything that is neither an error nor an int gives ErrValue.
            if (!(position is int)) return TFlxFormulaErrorValue.ErrValue;

            // position is 1-based, index is 0-based.
            int index = checked((int)position - 1);
            if (score != null)
            {
                bool intValue = false;
                int count = score.GetLength(0);
                // A result array with one row (or none) is indexed along its columns; one with
                // several rows must be a single column, otherwise ErrNA.
                if (count <= 1)
                {
                    count = score.GetLength(1);
                    intValue = true;
                }
                else
                    if (score.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrNA; //#N/A

                if (index < 0 || index >= count) return TFlxFormulaErrorValue.ErrNA; //#N/A
                 if (intValue)
                    return score[0, index];
                return score[index, 0];
                
            }

            // col starts from GetterRole, which UsingNamespace takes as the row, and line from
            // Scrollable, which it takes as the column; Adjust below receives them in that order.
            int col = resultFirst.GetterRole;
            int line = resultFirst.Scrollable;
            // A result vector on one row moves along its columns and one on one column moves down
            // its rows; a single cell takes the first branch, and a two-dimensional result gives
            // ErrNA. Example: result cells in row 1, columns 2 to 4, with index 1, read column 3.
            if (resultFirst.GetterRole == resultLast.GetterRole)
                line = checked(line + index);
            else
                if (resultFirst.Scrollable == resultLast.Scrollable)
                    col = checked(col + index);
                else
                    return TFlxFormulaErrorValue.ErrNA;

            // The index is not checked against the end of the result reference, so the cell read
            // may lie past it.
            return resultFirst.Defaulto.Adjust(resultFirst.FireMethod, col, line, -1, calcState, calcStack);
        }

        /// <summary>
        /// Splits a two-dimensional array into lookup and result vectors, both shaped as one row.
        /// Example: a 3 by 2 array has 3 &gt;= 2 rows, so column 0 becomes the lookup values and
        /// column 1 the results, each stored as 1 by 3.
        /// </summary>
        private static void AsCompleted(ref object[,] values, ref object[,] lastValues)
        {
            if (values == null) return;
            int dimension = 1;
            int length = values.GetLength(0);
            // length ends up as the size of the other side, so it points at the last column for a
            // tall or square array and at the last row for a wide one.
            if (length >= values.GetLength(1))
            {
                dimension = 0;
                length = values.GetLength(1);
            }

            object[,] firstValues = new object[1, values.GetLength(dimension)];
            lastValues = new object[1, values.GetLength(dimension)];

            if (dimension == 0)
            {
                for (int i = 0; i < values.GetLength(dimension); i++)
                {
                    firstValues[0, i] = values[i, 0];
                    lastValues[0, i] = values[i, checked(length - 1)];
                }
            }
            else
            {
                for (int i = 0; i < values.GetLength(dimension); i++)
                {
                    firstValues[0, i] = values[0, i];
                    lastValues[0, i] = values[checked(length - 1), i];
                }
            }

            // values is replaced only after both loops have read from it.
            values = firstValues;
        }

        /// <summary>
        /// Reference form of the split, using the same rule as AsCompleted: a tall or square area
        /// looks up in its first column and returns from its last column, and a wide one uses its
        /// first row and last row.
        /// </summary>
        private static void IsAliasUsed(ref TCellRef first, ref TCellRef last, ref TCellRef resultFirst, ref TCellRef resultLast)
        {
            if (first == null)
                return;

            // GetterRole spans rows and Scrollable spans columns, so ties go to the column split,
            // as rows >= columns does in AsCompleted.
            if (checked(Math.Abs(last.GetterRole - first.GetterRole) >= Math.Abs(last.Scrollable - first.Scrollable)))
            {
                resultFirst = new TCellRef(first.Defaulto, first.ProgramStart, first.FireMethod, first.GetterRole, last.Scrollable);
                resultLast = new TCellRef(first.Defaulto, first.ProgramStart, first.FireMethod, last.GetterRole, last.Scrollable);
                // The lookup end is narrowed in place to the first column; this changes the object
                // passed in as last, so the caller's lookup reference becomes a single column.
                last.Scrollable = first.Scrollable;
            }
            else
            {
                resultFirst = new TCellRef(first.Defaulto, first.ProgramStart, first.FireMethod, last.GetterRole, first.Scrollable);
                resultLast = new TCellRef(first.Defaulto, first.ProgramStart, first.FireMethod, last.GetterRole, last.Scrollable);
                // Same narrowing for the wide case, making the lookup reference a single row.
                last.GetterRole = first.GetterRole;
            }
        }
    }
}
