/*
 * Keeps a rectangular cache of per-cell formats and conditional formats, indexed by sheet row and
 * column after subtracting the rectangle's origin, plus one byte flag per row and per column.
 * Setters quietly ignore cells outside the rectangle, but getters index directly, so callers must
 * check InArray or FormatExists first.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class JaggedArray
	{
		TFlxFormat[,] formats;
		TDrawingConditionalFormat[,] cfs;
		int fromRow;
		int fromCol;
		int rCount;
		int cCount;
		byte[] rh;
		byte[] cw;

		internal JaggedArray(int top, int left, int bottom, int right)
		{
			fromRow = top;
			fromCol = left;
			// Row and column counts are bottom + 1 and right + 1, so top 5 with bottom 3 covers
			// rows 5 through 8.
			rCount = bottom + 1;
			cCount = right + 1;
			formats = new TFlxFormat[rCount, cCount];
			cfs = null;

			rh = new byte[rCount];
			cw = new byte[cCount];
		}

		internal bool InArray(int row, int col)
		{
			return row >= fromRow && row < fromRow + rCount && col >= fromCol && col < fromCol + cCount;
		}

		internal bool FormatExists(int row, int col)
		{
			return InArray(row, col) && formats[row - fromRow, col - fromCol] != null;
		}

		internal void SetFormat(int row, int col, TFlxFormat format)
		{
			if (!InArray(row, col))
				return;

			formats[row - fromRow, col - fromCol] = format;
		}

		internal void SetCF(int row, int col, TDrawingConditionalFormat format1)
		{
			if (!InArray(row, col))
				return;

			// The conditional-format matrix is created on first use; until then GetCF returns null
			// for every cell.
			if (cfs == null) cfs = new TDrawingConditionalFormat[rCount, cCount];
				
			cfs[row - fromRow, col - fromCol] = format1;
		}


		internal TFlxFormat GetFormat(int row, int col)
		{
			return formats[row - fromRow, col - fromCol];
		}

		internal TDrawingConditionalFormat GetCF(int row, int col)
		{
			if (cfs == null) 
				return null;

			return cfs[row - fromRow, col - fromCol];
		}

		internal byte GetRh(int row)
		{
			return rh[row - fromRow];
		}

		internal byte GetCw(int col)
		{
			return cw[col - fromCol];
		}

		internal void SetRh(int row, byte value)
		{
			rh[row - fromRow] = value;
		}

		internal void SetCw(int col, byte value)
		{
			cw[col - fromCol] = value;
		}

	}
}
