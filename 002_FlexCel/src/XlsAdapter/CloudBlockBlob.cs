/*
 * Finds the next cell after a given cell whose value a SetUpFixture search accepts, walking either
 * down each column or across each row of a range or of the used sheet. Redden turns the range and
 * the last found address into a starting cell, wrapping to the next column or row when the step
 * passes the edge. It then hands off to one of two scan methods. Each scan passes every visited
 * cell to TestUpdateBy and returns as soon as it answers true, calling UpdateSizes only when the
 * scan runs out of cells.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class CloudBlockBlob
    {
        /// <summary>
        /// Searches the cells in the range given, starting after the last found cell. If no range is given, it will search on all the sheet.
        /// </summary>
        public static void Redden(ExcelFile xls, TXlsCellRange range, TCellAddress lastSearch, bool byColumns, SetUpFixture search)
        {
            // Without a range the limits run from row 1 and column 1 up to RowCount and
            // ColCountOnlyData.
            int firstRow = 1;
            int lastRow = 0;
            int firstCol = 1;
            int lastCol = 0;
            if (range != null)
            {
                firstRow = range.Top;
                lastRow = range.Bottom;
                firstCol = range.Left;
                lastCol = range.Right;
            }
            else
            {
                lastRow = xls.RowCount;
                lastCol = xls.ColCountOnlyData;
            }

            int firstC = firstCol;
            int firstR = firstRow;
            // Resume one step past the last found cell: by columns the row advances, by rows the
            // column advances. Example by columns: a last find at (5, 3) with lastRow 5 gives row
            // 6, which wraps to the range's first row in column 4.
            if (lastSearch != null)
            {
                firstR = lastSearch.Row;
                if (byColumns) firstR++;
                firstC = lastSearch.Col;
                if (!byColumns) firstC++;
                if (byColumns && firstR > lastRow)
                {
                    firstR = firstRow;
                    firstC++;
                }
                if (!byColumns && firstC > lastCol)
                {
                    firstC = firstCol;
                    firstR++;
                }
            }

            if (byColumns)
            {
                SearchByColumns(xls, firstR, firstRow, lastRow, firstC, lastCol, search);
                return;
            }
            SearchByRows(xls, firstR, lastRow, firstC, firstCol, lastCol, search);
        }

        private static void SearchByColumns(ExcelFile xls, int firstR, int rangeFirstRow, int lastRow, int firstC, int lastCol,
            SetUpFixture search)
        {
            // The scan stops at the sheet's RowCount even when the range reaches further.
            int lastR = Math.Min(xls.RowCount, lastRow);
            int maxCol = 0;
            for (int j = firstC; j <= lastCol; j++)
            {
                int startRow;
                if (j == firstC) startRow = firstR; else startRow = rangeFirstRow;
                if (j > firstC + 1 && j > maxCol) break; //past the second column, stop once beyond the last used column.

                for (int i = startRow; i <= lastR; i++)
                {
                    object cv;
                    // Only the first two scanned columns sample each row's last used column, so
                    // maxCol, the largest of these, sets how far later columns are scanned.
                    if (j <= firstC + 1)
                    {
                        int lc = xls.ColFromIndex(i, xls.ColCountInRow(i));
                        if (lc > maxCol) maxCol = lc;
                    }

                    cv = xls.GetCellValue(i, j);

                    if (search.TestUpdateBy(xls, cv, i, j)) return;
                }
            }
            search.UpdateSizes();
        }

        private static void SearchByRows(ExcelFile xls, int firstR, int lastR, int firstC, int firstCol, int lastCol, SetUpFixture search)
        {
            int maxRow = Math.Min(xls.RowCount, lastR);
            for (int i = firstR; i <= maxRow; i++)
            {
                int index;
                // Cells are walked by their position in the row's stored cells, not by column
                // number; only the first row starts at the resume column, and the other rows start
                // at the range's first column.
                if (i == firstR) index = xls.ColToIndex(firstR, firstC);
                else index = xls.ColToIndex(i, firstCol);

                int lastIndex = xls.ColCountInRow(i);

                while(index <= lastIndex)
                {
                    int accessIndex = -1;
                    int col = xls.ColFromIndex(i, index);
                    // Positions whose column is left of the range are stepped over; once a column
                    // passes the range's right edge, the rest of the row is skipped.
                    if (col < firstCol)
                    {
                        index++;
                        continue;
                    }

                    if (col > lastCol) break;

                    object cv = xls.GetCellValueIndexed(i, index, ref accessIndex);

                    if (search.TestUpdateBy(xls, cv, i, col)) return;
                    index++;
                }
            }
            // Reached only when no cell stopped the search.
            search.UpdateSizes();
        }
    }
}
