/*
 * Stores one TFlxFormat per cell for a rectangular window that starts at a given first row and
 * column. EvalNested writes a cell, OpenQueryScope reads it back, and TriggersFired tells whether
 * a cell inside the window has been set.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class ViewProcessor
    {
        private TFlxFormat[,] AccessType;
        private int OriginalAssets;
        private int Criteria;



        /// <summary>
        /// The window covers rows firstRow through firstRow + rowCount - 1; with firstRow 5 and
        /// rowCount 3, that is rows 5, 6 and 7.
        /// </summary>
        internal ViewProcessor(int firstRow, int firstCol, int rowCount, int colCount)
        {
            this.OriginalAssets = firstRow;
            this.Criteria = firstCol;
            this.AccessType = new TFlxFormat[rowCount, colCount];
        }

        internal bool TestNoId(int row, int col)
        {
            return row >= OriginalAssets && row < OriginalAssets + AccessType.GetLength(0)
                    && col >= Criteria && col < Criteria + AccessType.GetLength(1);
        }
        internal bool TriggersFired(int row, int col)
        {
            return TestNoId(row, col) && AccessType[row - OriginalAssets, col - Criteria] != null;
        }

        internal void EvalNested(int row, int col, TFlxFormat format)
        {
            // Writes to cells outside the window are ignored.
            if (!TestNoId(row, col)) return;

            this.AccessType[row - OriginalAssets, col - Criteria] = format;
        }


        internal TFlxFormat OpenQueryScope(int row, int col)
        {
            // There is no range check here; a cell outside the window makes the array access
            // throw.
            return this.AccessType[row - OriginalAssets, col - Criteria];
        }


    }
}
