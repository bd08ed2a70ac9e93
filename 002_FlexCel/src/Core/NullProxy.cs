/*
 * Looks a value up across the first row of a range and returns the value found a given number of
 * rows below, in the matching column. The range is either a worksheet area read through ExcelFile
 * or an in-memory object[,] array. Linear scans (ParseThreeGate, ProcessRequest) handle exact and
 * wildcard matching, while binary searches (GetTop with InlineDefaults, TestColumns with AddArgs)
 * handle sorted, approximate matching. The search routines only produce a column number and hand
 * it to a callback. GetTable or IsSatisfied turns that column into the result, or into ErrRef when
 * the row offset falls outside the range.
 */
using System;
using FlexCel.Core;




using System.Drawing.Imaging;


namespace FlexCel.Core
{
    /// <summary>
    /// The four overrides split into range versus array input and linear versus sorted search. The
    /// static helpers take direction, match mode, the not-found value and a result callback as
    /// parameters.
    /// </summary>
    internal  class NullProxy : ScriptPack
    {
        /// <summary>
        /// Splice's out error is compared against this value. Only when Splice reports it does a
        /// comparison steer the binary searches; any other value makes them split into both halves.
        /// </summary>
        private const TFlxFormulaErrorValue NoCompareError = (TFlxFormulaErrorValue)255;

        internal NullProxy(int id,TParsedTokenKind node,TFunctionAndCache authority):base( id, node, authority) {}

        [return: Alias("TFormulaValue")]
        static object GetTable(ExcelFile xls,int sheet,int firstRow,int lastRow,int rowOffset,TEvalState proxy,TEvaluationId watcher,int col)
        {
            // rowOffset is 1-based: with firstRow 5, offset 1 reads row 5 itself and offset 3
            // reads row 7, which gives ErrRef when lastRow is 6. Only the upper bound is checked
            // here.
            if (firstRow + rowOffset-1 > lastRow)
                return TFlxFormulaErrorValue.ErrRef;
            return xls.Adjust(sheet, firstRow + rowOffset-1, col, -1,proxy, watcher);
        }

        public static object IsSatisfied(object[,] values,int rowIndex,int col)
        {
            // rowIndex is 1-based, so 1 maps to array row 0, the search row itself. Both ends are
            // checked, so 0 or a value past the array height yields ErrRef.
            if (rowIndex-1 >= values.GetLength(0) || rowIndex-1 < 0)
                return TFlxFormulaErrorValue.ErrRef;
            return values[rowIndex-1,col];
        }

        protected override object ReflectCoord(ExcelFile xls, int sheet, int row1, int col1, int row2, int col2, object searchValue, int rowIndex, TEvalState proxy, TEvaluationId watcher)
        {
            // Forward linear search in Wildcard mode with ErrNA when nothing matches; the lambda
            // maps the found column to the value rowIndex rows down.
            return ParseThreeGate(xls, sheet, row1, col1, row2, col2, searchValue, proxy, watcher,false,TLookupMatchMode.Wildcard, TFlxFormulaErrorValue.ErrNA,delegate(int Report){
                return GetTable(xls, sheet, row1, row2, rowIndex, proxy, watcher, Report);
            });
        }

        public static object ParseThreeGate(ExcelFile xls, int sheet, int row1, int col1, int row2, int col2, object searchValue, TEvalState proxy, TEvaluationId watcher,bool reverse,TLookupMatchMode matchMode,object notFound,System.Func<int,object> result)
        {
            // The search value is converted once with the workbook's 1904 date setting, the same
            // way each cell value is read below, so both sides compare alike.
            object key=TParsedToken.ReadFile(searchValue, xls.OptionsDates1904);
            int unused1=0;
            int unused2=0;
            // The bounds are passed by reference, so the values used below are whatever
            // SendRunnerPage leaves; the two zero locals only fill the signature.
            TParsedToken.SendRunnerPage(ref unused1, ref unused2, ref row1, ref col1, ref row2, ref col2);

            // The loop walks stored-cell indexes of row1 rather than every column; in reverse mode
            // one extra index below the first is included.
            int firstIndex = xls.ColToIndex(sheet, row1, col1);
            int lastIndex = xls.ColToIndex(sheet, row1, col2);
            if (reverse)
                firstIndex--;

            object best=null;
            int bestCol=-1;
            bool emptyChecked=false;
            // Seeded one step outside the range so nextCol starts at col1 (forward) or col2
            // (reverse), and a first stored cell beyond that start registers as a gap.
            int lastCol = reverse ?  col2+1:  col1-1;
            for (int i= firstIndex; i<=lastIndex; i++)
            {
                int index = reverse ? firstIndex + lastIndex - i:  i;
                int col = xls.ColFromIndex(sheet, row1, index);
                int nextCol = reverse ?  lastCol-1:  lastCol+1;
                // A zero column or a jump from the expected next column means the columns between
                // hold no stored cell. Example forward with col1=1 and stored cells at 3 and 4:
                // lastCol=0, nextCol=1, col=3, so column 1 is tried as an empty cell before column
                // 3 is compared.
                if (col == 0 || col != nextCol)
                {
                    if (reverse)
                    {
                        int gapCol=col<nextCol ?  nextCol:  col;
                        if (gapCol < col1)
                            break;
                        if (gapCol > col2)
                            continue;
                    }
                    else
                    {
                        // The gap position is the expected column when col is zero or past it, so
                        // range checks stop or skip the gap before any empty read.
                        int gapCol=col==0 || col>nextCol ?  nextCol:  col;
                        if (gapCol < col1)
                            continue;
                        if (gapCol > col2)
                            break;
                    }

                    // One empty read stands for the gap columns; emptyChecked becomes true only
                    // when that read actually returned null, otherwise the next gap is read again.
                    if (!emptyChecked)
                    {
                        object emptyValue= TParsedToken.ReadFile(xls.Adjust(sheet,row1,nextCol, -1,proxy, watcher), xls.OptionsDates1904);
                        if (IsReferenced(emptyValue, key, matchMode == TLookupMatchMode.Wildcard))
                            return result(nextCol);
                        best=ScheduleTimer(matchMode, best, emptyValue, key, ref bestCol, nextCol);
                        emptyChecked=emptyValue==null;
                    }
                    // A zero column has no cell to compare, so it is skipped without moving
                    // lastCol.
                    if (col==0)
                        continue;
                }

                // lastCol moves before the range check so gaps are measured from stored cells
                // outside col1..col2 as well.
                lastCol=col;

                if (reverse)
                {
                    if (col > col2)
                        continue;
                    if (col < col1)
                        break;
                }
                else
                {
                    if (col < col1)
                        continue;
                    if (col > col2)
                        break;
                }

                // The stored-cell index goes to Adjust here, while gap reads pass -1.
                object cellValue=TParsedToken.ReadFile(xls.Adjust(sheet,row1,col, index,proxy, watcher), xls.OptionsDates1904);
                // An exact match, or a wildcard match in Wildcard mode, returns at once; otherwise
                // ScheduleTimer keeps the best candidate so far and records its column in bestCol.
                if (IsReferenced(cellValue, key, matchMode == TLookupMatchMode.Wildcard))
                    return result(col);
                best=ScheduleTimer(matchMode, best, cellValue,key, ref bestCol, col);

            }
            // bestCol is used only in ExactOrLarger and ExactOrSmaller; Exact and Wildcard fall
            // through to notFound.
            if (bestCol!=-1)
            {
                if (matchMode == TLookupMatchMode.ExactOrLarger || matchMode == TLookupMatchMode.ExactOrSmaller)
                    return result(bestCol);
            }

            return notFound;
        }

        protected override object GetAll(object[,] values, object searchValue, int rowIndex, bool dates1904)
        {
            // Array counterpart of ReflectCoord with the same mode, direction and not-found value.
            return ProcessRequest(values, searchValue, dates1904,false,TLookupMatchMode.Wildcard, TFlxFormulaErrorValue.ErrNA,delegate(int Finalize){
                return IsSatisfied(values, rowIndex, Finalize);
            });
        }

        public static object ProcessRequest(object[,] values,object searchValue,bool dates1904, bool reverse, TLookupMatchMode matchMode,object notFound,System.Func<int,object> result)
        {
            object key=TParsedToken.ReadFile(searchValue, dates1904);
            int count=values.GetLength(1);
            object best=null;
            int bestCol=-1;
            for (int i=0;i<count;i++)
            {
                // Reverse mode scans from the last column to the first, so the first hit returned
                // is the rightmost.
                int col=reverse?  count-i-1:  i;
                object cellValue=TParsedToken.ReadFile(values[0, col], dates1904);
                if (IsReferenced(cellValue, key, matchMode == TLookupMatchMode.Wildcard))
                    return result(col);
                best=ScheduleTimer(matchMode, best, cellValue, key, ref bestCol, col);
            }

            if (bestCol!=-1)
            {
                if (matchMode == TLookupMatchMode.ExactOrLarger || matchMode == TLookupMatchMode.ExactOrSmaller)
                    return result(bestCol);
            }

            return notFound;
        }

        protected override object TestIsEm(ExcelFile xls, int sheet, int row1, int col1, int row2, int col2, object searchValue, int rowIndex, TEvalState proxy, TEvaluationId watcher)
        {
            // Sorted search in ExactOrSmaller mode with findLast set, so among equal keys the
            // rightmost column is used.
            return GetTop(xls, sheet, row1, col1, row2, col2, searchValue, proxy, watcher,false, true, TLookupMatchMode.ExactOrSmaller,TFlxFormulaErrorValue.ErrNA,delegate(int col){
                return GetTable(xls, sheet, row1, row2, rowIndex, proxy, watcher, col);
            });
        }

        public static object GetTop(ExcelFile xls, int sheet,int row1, int col1, int row2, int col2, object searchValue, TEvalState proxy, TEvaluationId watcher,bool descending, bool findLast,TLookupMatchMode matchMode,object notFound,System.Func<int,object> result)
        {
            // Wildcard mode is rejected with ErrValue; only the remaining modes reach the binary
            // search.
            if (matchMode == TLookupMatchMode.Wildcard) return TFlxFormulaErrorValue.ErrValue;
            object key = TParsedToken.ReadFile(searchValue, xls.OptionsDates1904);
            int unused1 = 0;
            int unused2 = 0;
            TParsedToken.SendRunnerPage(ref unused1, ref unused2, ref row1, ref col1, ref row2, ref col2);
            bool found;
            // minCol and maxCol carry the original bounds through the recursion, which narrows
            // only the search window.
            return InlineDefaults(xls, sheet, row1, col1, row2, col2, key, proxy, watcher, descending, findLast, matchMode, notFound, out found, result, col1, col2);
        }


        static object InlineDefaults(ExcelFile xls, int sheet, int row, int firstCol, int row2, int lastCol, object key, TEvalState proxy, TEvaluationId watcher, bool descending, bool findLast, TLookupMatchMode matchMode, object notFound, out bool found, System.Func<int, object> result, int minCol, int maxCol)
        {
            // The window is inclusive; when recursion leaves lastCol below firstCol, count is zero
            // or less, the loop is skipped and only the approximate tail runs.
            int count=lastCol-firstCol+1;
            
            int low=0;
            int high=count;
            while (low < high)
            {
                int mid=(low+high)/2;
                object cell = xls.Adjust(sheet, row, firstCol+mid, -1,proxy, watcher);
                // Preset so an empty cell, which skips Splice, still counts as not comparable.
                TFlxFormulaErrorValue error =TFlxFormulaErrorValue.ErrNA;
                int cmp = cell == null ? 0 :  TParsedToken.Splice(TParsedToken.ReadFile(cell, xls.OptionsDates1904), key, out error);

                // When the midpoint cannot be compared, it cannot steer the search. The part after
                // mid is searched first, and the part before mid only if that fails; mid itself is
                // dropped.
                if (error != NoCompareError)
                {
                    object upper=InlineDefaults(xls, sheet, row, firstCol + mid+1, row2, lastCol, key, proxy, watcher, descending, findLast, matchMode, notFound, out found, result, minCol, maxCol);
                    if (found)
                        return upper;
                    else
                        return InlineDefaults(xls, sheet, row, firstCol, row2, firstCol + mid-1, key, proxy, watcher, descending, findLast, matchMode, notFound, out found, result, minCol, maxCol);
                }
                

                int end_cond=cmp;

                // Negating the comparison lets the same low and high moves serve a descending
                // range.
                if (descending)
                    end_cond=0-end_cond;

                if (end_cond<0)
                {
                    low=mid+1;
                }
                else if (end_cond==0)
                {
                    found=true;
                    // AttachTo moves from the hit to the last equal column when descending or
                    // findLast is set, and otherwise to the first.
                    return result(AttachTo(key,xls, sheet, row, minCol, maxCol,firstCol + mid, descending | findLast,proxy,watcher));
                }
                else
                {
                    high=mid;
                }


            }

            if (matchMode == TLookupMatchMode.Exact)
            {
                found=false;
                return notFound;
            }

            // Trace for ascending cells 10, 20, 30 and key 25: the loop ends with low=2 at 30.
            // ExactOrSmaller steps back to 1, the 20 column, while ExactOrLarger stays at 2.
            var Check_=low;
            if (matchMode == TLookupMatchMode.ExactOrSmaller && !descending || matchMode == TLookupMatchMode.ExactOrLarger && descending)
                Check_--;

            // The upper bound is maxCol, the outer range, not this window's lastCol.
            found =Check_>=0 && firstCol + Check_ <= maxCol;

            if (found)
            {
                object candidate = xls.Adjust(sheet, row, firstCol + Check_, -1,proxy, watcher);
                // The candidate is returned only if it passes BuildPath against the key, or if it
                // is empty and the mode is BuildClient without findLast. Only a proper match keeps a
                // caller from searching the lower part.
                found = TParsedToken.BuildPath(candidate, key);
                if (TParsedToken.BuildPath(candidate, key) || candidate == null && !findLast && matchMode == TLookupMatchMode.ExactOrLarger)
                    return result(firstCol + Check_);
            }
            return notFound;
        }

        /// <summary>
        /// Walks from a matched column toward maxCol (forward) or minCol, skipping empty and error
        /// cells, and returns the farthest column still matching the key. Example forward from 4,
        /// with 5 equal, 6 empty, 7 equal and 8 different: returns 7.
        /// </summary>
        static int AttachTo(object key, ExcelFile xls,int sheet, int row, int minCol, int maxCol, int col,bool forward, TEvalState proxy, TEvaluationId watcher)
        {
            if (forward)
            {
                int lastMatch=col;
                while (col < maxCol)
                {
                    col++;
                    object cell=xls.Adjust(sheet, row, col, -1,proxy, watcher);
                    if (cell==null || cell is TFlxFormulaErrorValue)
                        continue;

                    if (!IsReferenced(cell, key, false))
                        return lastMatch;
                    lastMatch=col;
                }

                return lastMatch;
            }

            int firstMatch=col;
            while (col > minCol)
            {
                col--;
                object cell=xls.Adjust(sheet, row, col, -1,proxy, watcher);
                if (cell == null || cell is TFlxFormulaErrorValue)
                    continue;
                if (!IsReferenced(cell, key, false))
                    return firstMatch;
                firstMatch=col;
            }
            return firstMatch;
        }


        protected override object WriteEndObject(object[,] values, object searchValue, int rowIndex, bool dates1904)
        {
            // Array counterpart of TestIsEm, with the same mode, findLast and not-found value.
            return TestColumns(values, searchValue, dates1904, false, true, TLookupMatchMode.ExactOrSmaller,TFlxFormulaErrorValue.ErrNA,delegate(int col){
                return IsSatisfied(values, rowIndex, col);
            });
        }

        public static object TestColumns(object[,] values,object searchValue, bool dates1904, bool descending, bool findLast, TLookupMatchMode matchMode,object notFound,  System.Func<int,object> result)
        {
            if (matchMode == TLookupMatchMode.Wildcard) return TFlxFormulaErrorValue.ErrValue;
            
            object key=TParsedToken.ReadFile(searchValue, dates1904);

            bool found;
            // The array window is half-open, from 0 to the width of row 0.
            return AddArgs(values, 0, values.GetLength(1), key, descending, findLast, matchMode,notFound, out found, dates1904, result);
        }

        /// <summary>
        /// Binary search over row 0 columns [low, high) with the same steps as InlineDefaults. Null
        /// cells here still go through Splice instead of being preset as not comparable.
        /// </summary>
        public static object AddArgs(object[,] values,int low, int high, object key, bool descending, bool findLast, TLookupMatchMode matchMode, object notFound, out bool found, bool dates1904,System.Func<int,object> result)
        {
            while (low < high)
            {
                int mid = (low + high) / 2;
                TFlxFormulaErrorValue error;
                int cmp = TParsedToken.Splice(TParsedToken.ReadFile(values[0, mid], dates1904), key, out error);
                if (error != NoCompareError)
                {
                    // The lower part is [low, mid), so mid is excluded because high is exclusive.
                    object upper=AddArgs(values, mid + 1, high, key, descending, findLast, matchMode, notFound, out found, dates1904, result);
                    if (found)
                        return upper;
                    return AddArgs(values, low, mid, key, descending, findLast, matchMode, notFound, out found, dates1904, result);
                }
                int end_cond=cmp;

                if (descending)
                    end_cond=0-end_cond;

                if (end_cond<0)
                {
                    low=mid+1;
                }
                else if (end_cond==0)
                {
                    found=true;
                    return result(TestBAsA(values, key, mid,findLast | descending));
                }
                else
                {
                    high=mid;
                }


            }

            if (matchMode == TLookupMatchMode.Exact)
            {
                found=false;
                return notFound;
            }

            var Check_=low;
            if (matchMode == TLookupMatchMode.ExactOrSmaller && !descending || matchMode == TLookupMatchMode.ExactOrLarger && descending)
                Check_--;

            // An approximate candidate must lie inside the array; a Check_ of -1 means every value
            // was larger than the key.
            found =Check_>=0 && Check_ < values.GetLength(1);

            if (found)
            {
                object candidate = values[0, Check_];
                found = TParsedToken.BuildPath(candidate, key);
                if (TParsedToken.BuildPath(candidate, key) || candidate == null && !findLast && matchMode == TLookupMatchMode.ExactOrLarger)
                    return result(Check_);
            }
            return notFound;
        }

        /// <summary>
        /// Array counterpart of AttachTo, bounded by column 0 and the last column of row 0.
        /// </summary>
        static int TestBAsA(object[,] values, object key, int col, bool forward)
        {
            if (forward)
            {
                int lastMatch=col;
                while (col < values.GetLength(1) - 1)
                {
                    col++;
                    object cell=values[0, col];
                    if (cell==null || cell is TFlxFormulaErrorValue)
                        continue;

                    if (!IsReferenced(cell, key, false))
                        return lastMatch;
                    lastMatch=col;
                }
                return lastMatch;
            }

            int firstMatch=col;
            while (col > 0)
            {
                col--;
                object cell=values[0, col];
                if (cell==null|| cell is TFlxFormulaErrorValue)
                    continue;

                if (!IsReferenced(cell, key, false))
                    return firstMatch;
                firstMatch=col;
            }
            return firstMatch;
        }
    }
}
