/*
 * Reorders the lines of a range, as rows or as columns, by keys read from their cells.
 * ClearServers recalculates, collects one ChromeManager entry per line into a SurfaceDiff and
 * hands the table to NullOptimizer.WriteFlags. CreateIdMap then moves lines so that each position
 * holds the line named by its entry's IsInterface. The moves go cycle by cycle through a spare
 * line inserted just past the range and deleted afterwards.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Collections;
using System.Linq;

namespace FlexCel.XlsAdapter
{
    internal static class QueueMessage
    {
        internal static void ClearServers(ExcelFile workbook, TXlsCellRange range, bool markColumn, int[] columns, TSortOrder[] sortOrder, IComparer comparer, bool customComparer)
        {
            workbook.Recalc(false);
            SurfaceDiff cl = new SurfaceDiff();
            if (markColumn)
                ReplyConflict(cl, workbook, range, columns, sortOrder, comparer);
            else
                EndReply(cl, workbook, range, columns, sortOrder, comparer);

            NullOptimizer.WriteFlags<ChromeManager>(cl);
            CreateIdMap(cl, workbook, range, markColumn, customComparer);
        }

        /// <summary>
        /// Without explicit columns the key is the row's first cells, at most eight: a ten-column
        /// range starting at column 2 uses columns 2 to 9. Given column numbers are absolute sheet
        /// columns.
        /// </summary>
        private static void ReplyConflict(SurfaceDiff masterTable, ExcelFile xls, TXlsCellRange range, int[] columns, 
            TSortOrder[] sortOrder, IComparer comparer)
        {
            for (int row = range.Top; row <= range.Bottom; row++)
            {
                object[] vals;
                if (columns == null)
                {
                    int c = range.ColCount;
                    if (c > 8) c = 8;
                    vals = new object[c];
                    for (int i = 0; i < vals.Length; i++)
                    {
                        vals[i] = xls.GetCellValue(row, range.Left + i);
                    }
                }
                else
                {
                    vals = new object[columns.Length];
                    for (int i = 0; i < columns.Length; i++)
                    {
                        vals[i] = xls.GetCellValue(row, columns[i]);
                    }
                }
                masterTable.Add(new ChromeManager(row, vals, sortOrder, comparer, xls.OptionsDates1904));
            }
        }

        /// <summary>
        /// Same as ReplyConflict with rows and columns swapped: one entry per column, keyed by
        /// cells down that column.
        /// </summary>
        private static void EndReply(SurfaceDiff masterTable, ExcelFile xls, TXlsCellRange range, int[] columns,
          TSortOrder[] sortOrder, IComparer comparer)
        {
            for (int col = range.Left; col <= range.Right; col++)
            {
                object[] vals;
                if (columns == null)
                {
                    int c = range.RowCount;
                    if (c > 8) c = 8;
                    vals = new object[c];
                    for (int i = 0; i < vals.Length; i++)
                    {
                        vals[i] = xls.GetCellValue(range.Top + i, col);
                    }
                }
                else
                {
                    vals = new object[columns.Length];
                    for (int i = 0; i < columns.Length; i++)
                    {
                        vals[i] = xls.GetCellValue(columns[i], col);
                    }
                }
                masterTable.Add(new ChromeManager(col, vals, sortOrder, comparer, xls.OptionsDates1904));
            }
        }

        private static void CreateIdMap(SurfaceDiff masterTable, ExcelFile xls, TXlsCellRange srcRange, bool markColumn, bool customComparer)
        {
            // After transposing, Top and Bottom hold the first and last column, so the code below
            // treats columns as rows.
            if (!markColumn)
            {
                srcRange = srcRange.Transpose();
            }

            int n = srcRange.Top;
            n = FirstUnsortedRow(masterTable, srcRange, n);
            // Every position already holds its own line, so nothing has to move.
            if (n > srcRange.Bottom) return;

            int newRow = srcRange.Bottom + 1;
            if (markColumn)
                xls.InsertAndCopyRange(new TXlsCellRange(newRow, srcRange.Left, newRow, srcRange.Right), newRow, srcRange.Left, 1, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.None);
            else
                xls.InsertAndCopyRange(new TXlsCellRange(srcRange.Left, newRow, srcRange.Right, newRow), srcRange.Left, newRow, 1, TFlxInsertMode.ShiftRangeRight, TRangeCopyMode.None);



            do
            {
                int o = n;
                RotateCycle(masterTable, xls, srcRange, markColumn, n, newRow, customComparer);
                n = FirstUnsortedRow(masterTable, srcRange, n);

                // A cycle that fixes nothing would loop forever, so it is raised as an internal
                // error.
                if (o == n) FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            while (n < srcRange.Bottom);

            if (markColumn)
                xls.DeleteRange(new TXlsCellRange(newRow, srcRange.Left, newRow, srcRange.Right), TFlxInsertMode.ShiftRangeDown);
            else
                xls.DeleteRange(new TXlsCellRange(srcRange.Left, newRow, srcRange.Right, newRow), TFlxInsertMode.ShiftRangeRight);
        }

        /// <summary>
        /// Returns the first line at or after n whose entry does not name that line itself, or
        /// Bottom + 1 when there is none.
        /// </summary>
        private static int FirstUnsortedRow(SurfaceDiff masterTable, TXlsCellRange range, int n)
        {
            for (; n <= range.Bottom; n++)
            {
                if (masterTable[n - range.Top].IsInterface != n)
                    break;
            }

            return n;
        }

        /// <summary>
        /// Rotates one cycle. startRow goes to the spare line first; each later step moves into the
        /// vacated line the line its entry names, then sets that entry to its own line so
        /// FirstUnsortedRow skips it. An entry naming startRow is redirected to the spare line,
        /// whose index equals Count and ends the loop. Example with rows 1 to 3, entries [3, 1, 2]
        /// and spare 4: 1 to 4, 3 to 1, 2 to 3, 4 to 2.
        /// </summary>
        private static void RotateCycle(SurfaceDiff masterTable, ExcelFile xls, TXlsCellRange srcRange, bool markColumn, int startRow, int newRow, bool customComparer)
        {
            int start = startRow - srcRange.Top; 
            int previousStart = -1;
            int previousRow = newRow;
            int calls = startRow;
            for (; ; )
            {
                if (calls == previousRow) FlxMessages.ThrowException(FlxErr.ErrInternal);

                MoveLine(xls, srcRange, markColumn, calls, previousRow, customComparer);

                if (previousStart >= 0)
                    masterTable[previousStart].IsInterface = previousRow;
				int oldRow = calls;
                if (start == masterTable.Count) break;
                calls = masterTable[start].IsInterface;
                if (calls == startRow)
                    calls = newRow;

				previousStart = start;
                start = calls - srcRange.Top;
                previousRow = oldRow;
            }
        }

        private static void MoveLine(ExcelFile xls, TXlsCellRange range, bool markColumn, int call, int previousRow, bool customComparer)
        {
            if (markColumn)
                xls.MoveRange(new TXlsCellRange(call, range.Left, call, range.Right), previousRow, range.Left, TFlxInsertMode.NoneDown, customComparer);
            else
                xls.MoveRange(new TXlsCellRange(range.Left, call, range.Right, call), range.Left, previousRow, TFlxInsertMode.NoneDown, customComparer);
        }
    }
}
