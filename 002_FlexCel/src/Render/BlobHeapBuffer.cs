/*
 * Spatial index of drawable shapes over a cell range. The range is cut into blocks of RowStep by
 * ColStep cells, and each block lists the shapes whose anchors touch it. GetElementName fills the
 * mesh from the workbook. SetupCookies then answers rectangle queries by visiting only the blocks
 * under the rectangle, and returns the matching shapes ordered by object index.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// This class helps to find quickly the shapes where a cell exists. It has a mesh through where shapes are stored,
    /// allowing an O(1) access to shape indices.
    /// </summary>
    internal class BlobHeapBuffer
    {
        private readonly int RowStep;
        private readonly int ColStep;
        private readonly int FirstRow;
        private readonly int FirstCol;

        private readonly ShellExecutor[,] ShapeMesh;

        internal BlobHeapBuffer(int RowsPerBlock, int ColsPerBlock, TXlsCellRange Range)
        {
            // Steps below one are raised to one, which keeps the block divisions below from
            // dividing by zero.
            RowStep = Math.Max(RowsPerBlock, 1);
            ColStep = Math.Max(ColsPerBlock, 1);
            // Ceiling division: 100 rows with a step of 16 gives 99 / 16 + 1 = 7 row blocks.
            ShapeMesh = new ShellExecutor[(Range.RowCount - 1) / RowStep + 1, (Range.ColCount - 1) / ColStep + 1];

            FirstRow = Range.Top;
            FirstCol = Range.Left;
        }

        internal void GetElementName(ExcelFile XlsFile)
        {
            // Objects are visited from the highest index down, and only printed, visible,
            // non-comment shapes with an anchor are indexed.
            for (int i = XlsFile.ObjectCount; i >= 1; i--)
            {
                TShapeProperties sp = XlsFile.GetObjectProperties(i, true);
                if(sp.Print && sp.Visible && sp.ObjectType != TObjectType.Comment)
                {
                    TClientAnchor cla = sp.NestedAnchor;
                    if (cla != null)
                    {
                        int Row1 = (cla.Row1 - FirstRow) / RowStep;
                        // Integer division truncates toward zero, and the clamps keep anchors that
                        // start before or end after the range inside the mesh.
                        if (Row1 < 0) Row1 = 0;

                        int Row2 = (cla.Row2 - FirstRow) / RowStep;
                        if (Row2 >= ShapeMesh.GetLength(0)) Row2 = ShapeMesh.GetLength(0) - 1;

                        int Col1 = (cla.Col1 - FirstCol) / ColStep;
                        if (Col1 < 0) Col1 = 0;

                        int Col2 = (cla.Col2 - FirstCol) / ColStep;
                        if (Col2 >= ShapeMesh.GetLength(1)) Col2 = ShapeMesh.GetLength(1) - 1;

                        for (int r = Row1; r <= Row2; r++)
                            for (int c = Col1; c <= Col2; c++)
                            {
                                sp.Allocation = i; //We need this as we are going from biggest to smaller. the one added first to a droparea (biggest) is actually the smaller of the droparea.
                                if (ShapeMesh[r, c] == null) ShapeMesh[r, c] = new ShellExecutor();
                                // The same shape object goes into every block it spans, so a
                                // single query can meet one shape several times.
                                ShapeMesh[r, c].SetCreated(sp);
                            }
                    }
                }
            }
        }

       static private readonly SelectQuery AllocationComparer = new SelectQuery();
        internal ShellExecutor SetupCookies(int MinRow, int MinCol, int MaxRow, int MaxCol)
        {
            int Row1 = (MinRow - FirstRow) / RowStep;
            if (Row1 < 0) Row1 = 0;

            int Row2 = (MaxRow - FirstRow) / RowStep;
            if (Row2 >= ShapeMesh.GetLength(0)) Row2 = ShapeMesh.GetLength(0) - 1;

            int Col1 = (MinCol - FirstCol) / ColStep;
            if (Col1 < 0) Col1 = 0;

            int Col2 = (MaxCol - FirstCol) / ColStep;
            if (Col2 >= ShapeMesh.GetLength(1)) Col2 = ShapeMesh.GetLength(1) - 1;

            ShellExecutor sp = new ShellExecutor();
            for (int r = Row1; r <= Row2; r++)
                for (int c = Col1; c <= Col2; c++)
                {
                    // Blocks that no shape touches stay null.
                    if(ShapeMesh[r,c] != null)
                    {
                        for(int i = ShapeMesh[r,c].PostProperty-1; i>=0; i--)
                        {
                            TClientAnchor cla = ShapeMesh[r, c][i].NestedAnchor;
                            //We need to check actual shape limits, col and row limit are not enough, as shapes could overlap.
                            if (cla.Row1 <= MaxRow && cla.Row2 >= MinRow && cla.Col1 <= MaxCol && cla.Col2 >= MinCol)
                            {
                                // The code treats a negative result as the complement of a sorted
                                // insertion point and inserts the shape there. A non-negative
                                // result leaves the list unchanged, so a shape seen in several
                                // blocks is returned once.
                                int index = sp.AddValues(ShapeMesh[r, c][i], AllocationComparer);

                                if (index < 0)
                                {
                                    index = ~index;
                                    sp.Blacken(index, ShapeMesh[r, c][i]);
                                }

                            }
                        }

                    }
                }
            // The list is empty when no shape overlaps the rectangle.
            return sp;
        }
    }
}
