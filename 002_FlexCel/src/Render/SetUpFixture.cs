/*
 * Caches, for a window of cells that starts at FormatsCol and FormatsRow, each cell's format, an
 * optional conditional format, and one byte per column and per row. Setters for the formats ignore
 * cells outside the window. The getters and byte setters do no bounds check, so callers test
 * AtMinute or Contains first, or the array access throws.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class SetUpFixture
	{
		private readonly TFlxFormat[,] Formats;
		private TDrawingConditionalFormat[,] DxFormats;
		private readonly int FormatsCol;
		private readonly int FormatsRow;
		private readonly int FormatsColLen;
		private readonly int FormatsRowLen;
		private readonly byte[] ColumnWidthMRU;
		private readonly byte[] RowHeight;

		internal SetUpFixture(int aFormatsCol, int aFormatsRow, int aFormatsColLen, int aFormatsRowLen)
		{
			FormatsCol = aFormatsCol;
			FormatsRow = aFormatsRow;
			// One is added to each length, so a start column of 5 with a length of 3 covers
			// columns 5 to 8.
			FormatsColLen = aFormatsColLen + 1;
			FormatsRowLen = aFormatsRowLen + 1;
			Formats = new TFlxFormat[FormatsColLen, FormatsRowLen];
			DxFormats = null;
			ColumnWidthMRU = new byte[FormatsColLen];
			RowHeight = new byte[FormatsRowLen];
		}

		internal bool AtMinute(int Col, int Row)
		{
			return Col >= FormatsCol && Col < FormatsCol + FormatsColLen
				&& Row >= FormatsRow && Row < FormatsRow + FormatsRowLen;
		}


		#region FormatsMethods
		internal bool Contains(int aCol, int aRow)
		{
			// Also returns false for cells inside the window whose format has never been set.
			return AtMinute(aCol, aRow) && Formats[aCol - FormatsCol, aRow - FormatsRow] != null;
		}

		internal void GetFieldSig(int aCol, int aRow, TFlxFormat theFormat)
		{
			if (!AtMinute(aCol, aRow)) return;
			Formats[aCol - FormatsCol, aRow - FormatsRow] = theFormat;
		}

		internal void QueueSASTest(int aCol, int aRow, TDrawingConditionalFormat aDxFormat)
		{
			if (!AtMinute(aCol, aRow)) return;
			// The conditional-format grid is allocated only on the first store, so sheets without
			// any conditional formats never allocate it.
			if (DxFormats == null) DxFormats = new TDrawingConditionalFormat[FormatsColLen, FormatsRowLen];
			DxFormats[aCol - FormatsCol, aRow - FormatsRow] = aDxFormat;
		}

		internal TFlxFormat OnShutdown(int aCol, int aRow)
		{
			return Formats[aCol - FormatsCol, aRow - FormatsRow];
		}

		internal TDrawingConditionalFormat TestVersion12(int aCol, int aRow)
		{
			// Returns null for every cell while no conditional format has been stored.
			if (DxFormats == null) return null;
			return DxFormats[aCol - FormatsCol, aRow - FormatsRow];
		}
		#endregion

		/// <summary>
		/// Reads the byte stored for a column. It is 0 until ReadGenericArg sets it.
		/// </summary>
		internal byte PopulateStream(int aCol)
		{
			return ColumnWidthMRU[aCol - FormatsCol];
		}

		internal byte GetSourceFile(int aRow)
		{
			return RowHeight[aRow - FormatsRow];
		}

		internal void ReadGenericArg(int aCol, byte aColWidth)
		{
			ColumnWidthMRU[aCol - FormatsCol] = aColWidth;
		}

		internal void FormatInteger(int aRow, byte aRowHeight)
		{
			RowHeight[aRow - FormatsRow] = aRowHeight;
		}
	}

}
