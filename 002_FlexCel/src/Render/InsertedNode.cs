/*
 * Stores a format and an optional conditional-format rule for each cell of a fixed rectangle, plus
 * one visibility byte for each of its rows and columns, all addressed with absolute row and column
 * numbers. The two cell setters silently ignore positions outside the rectangle. None of the
 * getters or the visibility setters checks bounds, so outside the rectangle they throw
 * IndexOutOfRangeException, and TheLastRoute is the check to make first.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class InsertedNode
    {
        #region Variables
        private readonly TFlxFormat[,] Xfs;
        private TDrawingConditionalFormat[,] cfFmla;
        private readonly int firstRow;
        private readonly int firstCol;
        private readonly int rowLength;
        private readonly int colLength;
        private readonly byte[] rowVisible;
        private readonly byte[] colVisible;
        #endregion

        #region Constructors
        /// <summary>
        /// The offsets are inclusive: firstrow 10 with lastRowOffset 4 covers rows 10 to 14.
        /// </summary>
        internal InsertedNode(int firstrow, int firstcol, int lastRowOffset, int lastColOffset)
        {
            firstRow = firstrow;
            firstCol = firstcol;
            rowLength = lastRowOffset + 1;
            colLength = lastColOffset + 1;
            Xfs = new TFlxFormat[rowLength,colLength];
            // The conditional-format array is allocated only when the first rule is stored, which
            // saves memory for rectangles that have none.
            cfFmla = null;

            rowVisible = new byte[rowLength];
            colVisible = new byte[colLength];
        }
        #endregion

        #region Public Methods
        internal bool TheLastRoute(int i, int j)
        {
            return (i >= firstRow && i < firstRow + rowLength && j >= firstCol && j < firstCol + colLength);
        }

        internal bool TryJoin(int i, int j)
        {
            // True only for a cell inside the rectangle that has a stored format.
            return (TheLastRoute(i, j)) && Xfs [i - firstRow, j - firstCol] != null;
        }
        internal void IndexerAccess(int i, int j, TFlxFormat format)
        {
            if (!TheLastRoute(i, j)) return;
            Xfs [i - firstRow, j - firstCol] = format;
        }
        internal void ReadFlood(int i, int j, TDrawingConditionalFormat cfRule)
        {
            if (!TheLastRoute(i, j)) return;
            if (cfFmla == null) cfFmla = new TDrawingConditionalFormat[rowLength, colLength];
            cfFmla [i - firstRow, j - firstCol] = cfRule;
        }

        /// <summary>
        /// Returns null for a cell inside the rectangle whose format was never set.
        /// </summary>
        internal TFlxFormat CreateWith(int i, int j)
        {
            return Xfs [i - firstRow, j - firstCol];
        }
        internal TDrawingConditionalFormat AsMapKeys(int i, int j)
        {
            if (cfFmla == null) return null; //no conditional format was set in any cell of the rectangle
            return cfFmla [i - firstRow, j - firstCol];
        }

        /// <summary>
        /// Visibility bytes stay 0 until a value is set.
        /// </summary>
        internal byte SetTypeface(int i)
        {
            return rowVisible [i - firstRow];
        }
        internal byte HomogenizeEol(int j)
        {
            return colVisible[j - firstCol];
        }

        internal void OnFirstStart(int i, byte visible)
        {
            rowVisible[i - firstRow] = visible;
        }

        internal void CurriedLambda(int j, byte visible)
        {
            colVisible[j - firstCol] = visible;
        }
        #endregion
    }
}
