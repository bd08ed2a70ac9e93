/*
 * Groups the printable, visible, non-comment shapes of a workbook into grid blocks of a cell
 * range, so that a query only scans the blocks under the rows and columns it asks for. Build a
 * ListWrapper with block sizes and the range, call ToStartup to fill the blocks, then call Respond
 * for each range. Respond rechecks every candidate anchor against the exact query and returns a
 * new MethodSymbols. That MethodSymbols is ordered by CommitDecision, which compares the object
 * index ToStartup stores in OperationState.
 */
using System;
using FlexCel.Core;
using System.Collections;

namespace FlexCel.Render
{
    internal class CommitDecision : System.Collections.Generic.IComparer<TShapeProperties>
    {
        #region IComparer<TShapeProperties> Members

        public int Compare(TShapeProperties x, TShapeProperties y)
        {
            return x.OperationState.CompareTo(y.OperationState);
        }

        #endregion
    }


    /// <summary>
    /// Splits a cell range into blocks and keeps, for each block, the shapes that overlap it.
    /// </summary>
    internal class ListWrapper
    {
        int RowStep;
        int ColStep;
        int FirstRow;
        int FirstCol;

        MethodSymbols[,] Blocks;

        internal ListWrapper(int RowsPerBlock, int ColsPerBlock, TXlsCellRange Range)
        {
            // Steps below 1 become 1, so the divisions never divide by zero.
            RowStep = Math.Max(RowsPerBlock, 1);
            ColStep = Math.Max(ColsPerBlock, 1);

            // Rounds up: 100 rows with RowStep 30 give 99 / 30 + 1 = 4 block rows.
            Blocks = new MethodSymbols[(Range.RowCount - 1) / RowStep + 1, (Range.ColCount - 1) / ColStep + 1];

            FirstRow = Range.Top;
            FirstCol = Range.Left;

        }

        /// <summary>
        /// Adds the printable and visible shapes of the file to the blocks they overlap.
        /// </summary>
        internal void ToStartup(ExcelFile Workbook)
        {
            for (int i = Workbook.ObjectCount; i >= 1; i--)
            {
                TShapeProperties sp = Workbook.GetObjectProperties(i, true);
                if (sp.Print && sp.Visible && sp.ObjectType != TObjectType.Comment)
                {
                    TClientAnchor ca = sp.NestedAnchor;
                    if (ca != null)
                    {

                        // Integer division truncates toward zero, so an anchor less than RowStep
                        // rows above FirstRow still maps to block 0. An anchor wholly outside the
                        // range can leave r1 > r2, and then no block gets it.
                        int r1 = (ca.Row1 - FirstRow) / RowStep;
                        if (r1 < 0) r1 = 0;
                        int r2 = (ca.Row2 - FirstRow) / RowStep;
                        if (r2 >= Blocks.GetLength(0)) r2 = Blocks.GetLength(0) - 1;

                        int c1 = (ca.Col1 - FirstCol) / ColStep;
                        if (c1 < 0) c1 = 0;
                        int c2 = (ca.Col2 - FirstCol) / ColStep;
                        if (c2 >= Blocks.GetLength(1)) c2 = Blocks.GetLength(1) - 1;

                        for (int r = r1; r <= r2; r++)
                            for (int c = c1; c <= c2; c++)
                            {
                                // The 1-based object index is stored on the shape so that Respond
                                // can order results by it.
                                sp.OperationState = i;
                                if (Blocks[r, c] == null) Blocks[r, c] = new MethodSymbols();
                                Blocks[r, c].IsSassOrScss(sp);
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Given a cell range, gives the shapes that are visible in that range.
        /// </summary>
        internal MethodSymbols Respond(int Row1, int Col1, int Row2, int Col2)
        {
            // Same clamping as in ToStartup, so only blocks that could hold shapes touching the
            // query are read.
            int r1 = (Row1 - FirstRow) / RowStep;
            if (r1 < 0) r1 = 0;
            int r2 = (Row2 - FirstRow) / RowStep;
            if (r2 >= Blocks.GetLength(0)) r2 = Blocks.GetLength(0) - 1;

            int c1 = (Col1 - FirstCol) / ColStep;
            if (c1 < 0) c1 = 0;
            int c2 = (Col2 - FirstCol) / ColStep;
            if (c2 >= Blocks.GetLength(1)) c2 = Blocks.GetLength(1) - 1;

            MethodSymbols ret = new MethodSymbols();
            for (int r = r1; r <= r2; r++)
                for (int c = c1; c <= c2; c++)
                {
                    if (Blocks[r, c] != null)
                    {
                        for (int i = Blocks[r, c].SubString - 1; i >= 0; i--)
                        {
                            TClientAnchor ca = Blocks[r, c][i].NestedAnchor;
                            // Blocks are coarser than the query, so each anchor is tested against
                            // the exact rows and columns. An anchor spanning rows 5 to 8 passes
                            // for a query starting at row 8 but not at row 9.
                            if (ca.Row1 <= Row2 && ca.Row2 >= Row1
                                && ca.Col1 <= Col2 && ca.Col2 >= Col1)
                            {
                                int pos = ret.SchedulePurge(Blocks[r, c][i], SubDelimeters);
                                if (pos < 0)
                                {
                                    // Only a negative search result leads to an insert, at its
                                    // complement; a non-negative result adds nothing.
                                    pos = ~pos;
                                    ret.AssignHash(pos, Blocks[r, c][i]);
                                }
                            }
                        }
                    }
                }

            return ret;
        }

        static readonly CommitDecision SubDelimeters = new CommitDecision();
    }

}
