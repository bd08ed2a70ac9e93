/*
 * Records the smallest and largest sheet, row and column indexes added, and tests whether a cell
 * range falls outside them. Callers construct or clear, feed indexes through the Add methods, then
 * call IsOutside. A MinSheet of -2 makes IsOutside return false before any other test.
 */
using System.Security.Cryptography;

namespace FlexCel.XlsAdapter
{
    internal class TReferenceBounds
	{
        internal int MinSheet;
        internal int MaxSheet;
        internal int MinRow;
        internal int MaxRow;
        internal int MinCol;
        internal int MaxCol;

        internal TReferenceBounds()
        {
            Clear();
        }

        /// <summary>
        /// A value of -1 in each field marks "nothing added yet", which the Add methods and
        /// IsOutside both test for.
        /// </summary>
        internal void Clear()
        {
            MinSheet = -1;
            MaxSheet = -1;
            MinRow = -1;
            MaxRow = -1;
            MinCol = -1;
            MaxCol = -1;
        }

        internal void AddSheet(int sheet)
        {
            // The first value becomes both min and max; for example, AddSheet(5) then AddSheet(2)
            // gives MinSheet 2 and MaxSheet 5.
            if (MinSheet == -1)
            {
                MinSheet = sheet;
                MaxSheet = sheet;
                return;
            }

            if (sheet < MinSheet)
            {
                MinSheet = sheet;
            }

            if (sheet > MaxSheet)
            {
                MaxSheet = sheet;
            }
        }

        internal void AddSheets(Model10 sheets)
        {
            // Adds each index from IMUsed through BaseUriList inclusive, adding nothing when
            // IMUsed is larger; checked throws OverflowException rather than wrapping.
            for (int i = sheets.IMUsed; i <= sheets.BaseUriList; i = checked(i + 1))
            {
                AddSheet(i);
            }
        }

        internal void AddRow(int row)
        {
            if (MinRow == -1)
            {
                MinRow = row;
                MaxRow = row;
                return;
            }

            if (row < MinRow)
            {
                MinRow = row;
            }

            if (row > MaxRow)
            {
                MaxRow = row;
            }
        }

        internal void AddCol(int col)
        {
            if (MinCol == -1)
            {
                MinCol = col;
                MaxCol = col;
                return;
            }

            if (col < MinCol)
            {
                MinCol = col;
            }

            if (col > MaxCol)
            {
                MaxCol = col;
            }
        }

        internal bool IsOutside(FlexCel.Core.TXlsCellRange range, TCopyContext sheetInfo, int colCount, int rowCount)
        {
            if (MinSheet == -2) return false;

            // Sheets are tested only when these two values differ; then no recorded sheet, or
            // GotoRemoval outside MinSheet..MaxSheet, means outside.
            if (sheetInfo.GotoRemoval != sheetInfo.LoginButton)
            {
                if (MinSheet == -1) return true;

                if (MinSheet > sheetInfo.GotoRemoval || MaxSheet < sheetInfo.GotoRemoval)
                    return true;
            }

            // For example, with MaxRow 10 a range whose Top is 12 is outside; with no rows added,
            // MaxRow is -1, so any Top of 0 or more is outside.
            if (rowCount == 0)
            {
                if (range.Top > MaxRow) return true;
                if (range.Left > MaxCol) return true;
                if (range.Right < MinCol) return true;
            }

            // Mirrors the row case with columns, checking Bottom against MinRow instead of Right
            // against MinCol.
            if (colCount == 0)
            {
                if (range.Left > MaxCol) return true;
                if (range.Top > MaxRow) return true;
                if (range.Bottom < MinRow) return true;
            }

            // When both counts are nonzero, only the sheet test can report outside.
            return false;
        }
    }
}
