/*
 * Caches, for one rectangular window of cells, the resolved cell format, an optional conditional
 * drawing format and a per-row and per-column visibility byte. Every entry is addressed by
 * absolute row and column minus the window's top-left offset. The getters index the arrays
 * directly, so callers test membership with GetFreeMemory or NDCTest before reading.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class AttrManyRegSym
	{
        private readonly TFlxFormat[,] Formats;

        private TDrawingConditionalFormat[,] ConditionalFormats;

		private readonly int RowOffset;
		private readonly int ColOffset;
		private readonly int RowCount;
		private readonly int ColCount;
		
		private readonly byte[] RowVisibility;
		private readonly byte[] ColVisibility;

		internal AttrManyRegSym(int Top, int Left, int Rows, int Cols)
		{
			RowOffset = Top;
			ColOffset = Left;
			// Each dimension holds one more slot than the requested count, so with Top 5 and Rows
			// 10 the rows 5 through 15 are accepted.
			RowCount = Rows + 1;
			ColCount = Cols + 1;
			Formats = new TFlxFormat[RowCount, ColCount];
			// The conditional-format grid is created only on the first IocConstruct call inside
			// the window, so windows without conditional formats never allocate it.
			ConditionalFormats = null;
			RowVisibility = new byte[RowCount];
			ColVisibility = new byte[ColCount];
		}

		internal bool GetFreeMemory(int Row, int Col)
		{
			return Row >= RowOffset && Row < RowOffset + RowCount  && Col >= ColOffset && Col < ColOffset + ColCount;
		}


		internal bool NDCTest(int Row, int Col)
		{
			// A null slot means no format has been stored yet for that cell.
			return GetFreeMemory(Row, Col) && Formats[Row - RowOffset, Col - ColOffset] != null;
		}

		internal void Start2(int Row, int Col, TFlxFormat Format)
		{
			if (!GetFreeMemory(Row, Col))
				return;

			Formats[Row - RowOffset, Col - ColOffset] = Format;
		}

		internal void IocConstruct(int Row, int Col, TDrawingConditionalFormat DrawingFormat)
		{
			if (!GetFreeMemory(Row, Col))
				return;
			if (this.ConditionalFormats == null)
				this.ConditionalFormats = new TDrawingConditionalFormat[RowCount, ColCount];

			this.ConditionalFormats[Row - RowOffset, Col - ColOffset] = DrawingFormat;
		}

		internal TFlxFormat ToDateTime(int Row, int Col)
		{
			return Formats[Row - RowOffset, Col - ColOffset]; 
		}

		internal TDrawingConditionalFormat CompileBlock(int Row, int Col)
		{
			// Returns null when no conditional format was ever stored in this window.
			if (ConditionalFormats == null) return null;

			return ConditionalFormats[Row - RowOffset, Col - ColOffset];  
		}

		internal byte UpdateOpacity(int Row)
		{
			return RowVisibility[Row - RowOffset];
		}

		internal byte GetAtIndex(int Col)
		{
			return ColVisibility[Col - ColOffset];
		}

		internal void TestSave(int Row, byte Visibility)
		{
			RowVisibility[Row - RowOffset] = Visibility;
		}

		internal void SetIsAssigned(int Col, byte Visibility)
		{
			ColVisibility[Col - ColOffset] = Visibility;
		}
 }
}
