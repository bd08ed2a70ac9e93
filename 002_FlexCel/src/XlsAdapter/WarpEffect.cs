/*
 * Searches a cell range one cell at a time. Each value goes to a DeniedToHandle until GetIndices
 * returns true, and RouteExecuting is called if the range runs out without that. PagingStep fixes
 * the range and the first cell, then runs either a column-by-column scan (ComputeFlags) or a
 * row-by-row scan (IsNullableType).
 */
using System;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class WarpEffect
    {
        /// <summary>
        /// With no range, the search covers rows 1 to RowCount and columns 1 to ColCountOnlyData.
        /// With ExtraParam, it starts just after that cell: the next row in column order, or the
        /// next column otherwise. At the edge it wraps to the top of the next column or the start
        /// of the next row.
        /// </summary>
        public static void PagingStep(ExcelFile OnFound, TXlsCellRange AfterRequest, TCellAddress ExtraParam, bool OffLabel, DeniedToHandle RecoveryResult)
        {
            int RowStart = 1;
            int RowEnd = 0;
            int ColStart = 1;
            int ColEnd = 0;

            if (AfterRequest != null)
            {
                RowStart = AfterRequest.Top;
                RowEnd = AfterRequest.Bottom;
                ColStart = AfterRequest.Left;
                ColEnd = AfterRequest.Right;
            }
            else
            {
                RowEnd = OnFound.RowCount;
                ColEnd = OnFound.ColCountOnlyData;
            }

            int FirstCol = ColStart;
            int FirstRow = RowStart;
            if (ExtraParam != null)
            {
                FirstRow = ExtraParam.Row;
                if (OffLabel) FirstRow++;
                FirstCol = ExtraParam.Col;
                if (!OffLabel) FirstCol++;

                if (OffLabel && FirstRow > RowEnd)
                {
                    FirstRow = RowStart;
                    FirstCol++;
                }

                if (!OffLabel && FirstCol > ColEnd)
                {
                    FirstCol = ColStart;
                    FirstRow++;
                }
            }

            if (OffLabel)
                ComputeFlags(OnFound, FirstRow, RowStart, RowEnd, FirstCol, ColEnd, RecoveryResult);
            else
                IsNullableType(OnFound, FirstRow, RowEnd, FirstCol, ColStart, ColEnd, RecoveryResult);

        }

        /// <summary>
        /// Reads every cell, empty ones included. While scanning the first two columns, it records
        /// the furthest used column of each row. Later columns beyond that maximum end the search,
        /// since no row has data there.
        /// </summary>
        private static void ComputeFlags(ExcelFile IsEndTag, int AnythingElse, int IsDocumentType, int Employees, int RestartMessage, int WrittenEvents, DeniedToHandle IsApproved)
        {
            int EndRow = Math.Min(IsEndTag.RowCount, Employees);

            int MaxSearchColNoDataItm = 0;
            for (int c = RestartMessage; c <= WrittenEvents; c++)
            {
                int iRow = int.MinValue;
                // Only the first column resumes at the start row; later columns begin at the range
                // top.
                if (c == RestartMessage) iRow = AnythingElse;
                else iRow = IsDocumentType;

                if (c > RestartMessage + 1 && c > MaxSearchColNoDataItm) break;

                for (int j = iRow; j <= EndRow; j++)
                {
                    if (c <= RestartMessage + 1)
                    {
                        int Column = IsEndTag.ColFromIndex(j, IsEndTag.ColCountInRow(j));
                        if (Column > MaxSearchColNoDataItm) MaxSearchColNoDataItm = Column;
                    }

                    object cv = IsEndTag.GetCellValue(j, c);

                    if (IsApproved.GetIndices(IsEndTag, cv, j, c)) return;
                }
            }

            IsApproved.RouteExecuting();

        }

        /// <summary>
        /// Visits only the cells each row stores, by index within the row, so empty cells are never
        /// offered. Cells left of the range are stepped over, and the first cell past its right
        /// edge ends the row.
        /// </summary>
        private static void IsNullableType(ExcelFile HasLayoutInfo, int RoleName, int IsBoundary, int DoubleNull, int NullableEnum, int NumberToSkip, DeniedToHandle NullPointer)
        {
            int l2 = Math.Min(HasLayoutInfo.RowCount, IsBoundary);
            for (int i = RoleName; i <= l2; i++)
            {
                int j = (i == RoleName) ? HasLayoutInfo.ColToIndex(RoleName, DoubleNull) : HasLayoutInfo.ColToIndex(i, NullableEnum);
                int lastInRow = HasLayoutInfo.ColCountInRow(i);
                while (j <= lastInRow)
                {
                    int cellIndex = -1;
                    int Col = HasLayoutInfo.ColFromIndex(i, j);
                    if (Col < NullableEnum)
                    {
                        j++;
                        continue;
                    }
                    if (Col > NumberToSkip) break;

                    object cv = HasLayoutInfo.GetCellValueIndexed(i, j, ref cellIndex);
                    if (NullPointer.GetIndices(HasLayoutInfo, cv, i, Col)) return;
                    j++;
                }
            }

            NullPointer.RouteExecuting();
        }
    }
}
