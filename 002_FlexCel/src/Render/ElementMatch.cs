/*
 * Holds rendering data for a window of cells that starts at startRow, startCol. It keeps a format
 * per cell, an optional conditional format per cell, and one byte level per row and per column.
 * Setters ignore cells outside the window, while getters index directly and need a cell inside it.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class ElementMatch
	{
		readonly TFlxFormat[,] plainCell;
        TDrawingConditionalFormat[,] newCell;
        readonly int startRow;
        readonly int startCol;
        readonly int rows;
        readonly int cols;
        readonly byte[] subscriptMetadata;
        readonly byte[] firstLine;

        internal ElementMatch(int startRow, int startCol, int rows, int cols)
        {
            this.startRow = startRow;
            this.startCol = startCol;
            // One extra row and column are kept: rows 3 at startRow 5 accepts rows 5 through 8.
            this.rows = rows + 1;
            this.cols = cols + 1;

            this.plainCell = new TFlxFormat[this.rows, this.cols];
            this.newCell = null;
            this.subscriptMetadata = new byte[this.rows];
            this.firstLine = new byte[this.cols];
        }

        internal bool CalcChunkNum(int row, int col)
        {
            // Half-open test against the enlarged size, so startRow + rows itself is outside the
            // window.
            return row >= startRow && row < startRow + rows && col >= startCol && col < startCol + cols;
        }

        internal bool GetRegions(int row, int col)
        {
            // True only inside the window with a non-null format stored.
            return CalcChunkNum(row, col) && plainCell[row - startRow, col - startCol] != null;
        }

        internal void CreateRelease(int row, int col, TFlxFormat flxFormat){
            if (!CalcChunkNum(row, col)) return;
            plainCell[row - startRow, col - startCol] = flxFormat;
        }

        internal void AtomOctal(int row, int col, TDrawingConditionalFormat dcf){
            if (!CalcChunkNum(row, col)) return;
            // Created on first use, so a window without conditional formats never allocates it.
            if (newCell == null) newCell = new TDrawingConditionalFormat[rows, cols];
            newCell[row - startRow, col - startCol] = dcf;
        }

        internal TFlxFormat GetNLogLevel(int row, int col){
            // No range check: a cell outside the window throws IndexOutOfRangeException, so test
            // it with CalcChunkNum first; the row and column level accessors below follow the same
            // rule.
            return plainCell[row - startRow, col - startCol];
        }

        internal TDrawingConditionalFormat DoBothEdges(int row, int col)
        {
            // Null when no conditional format was ever stored.
            if (newCell == null) return null;
            return newCell[row - startRow, col - startCol];
        }

        internal byte GoAfter(int row)
        {
            return subscriptMetadata[row - startRow];
        }

        internal byte GetPrevNode(int col)
        {
            return firstLine[col - startCol];
        }

        internal void Quoted2(int row, byte subscriptLevel)
        {
            subscriptMetadata[row - startRow] = subscriptLevel;
        }

        internal void TestAsDouble(int col, byte firstLevel)
        {

            firstLine[col - startCol] = firstLevel;
        }
    }
}
