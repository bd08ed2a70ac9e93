using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The merged cells of a sheet: a list of ranges (0 based), written to the xls file in pages of
	/// 1026 ranges. Ranges are not joined when they touch, and a range that an insert or delete
	/// leaves as a single cell is dropped. (BooleanPattern holds merged cells too, for the records
	/// of the other writer family, PlainStylizer and MvxImageCache; the sheet's callers use this list.)
	/// </summary>
	internal class TMergedCellList : TCellRangeRecordList
	{
		internal TMergedCellList() : base(1026, false, true, false, true)
		{
		}

		/// <summary>
		/// True when the sheet has no merged cells.
		/// </summary>
		internal bool OnLogMessage()
		{
			return Count == 0;
		}

		/// <summary>
		/// The number of merged ranges.
		/// </summary>
		internal int AppendRecordTo()
		{
			return Count;
		}

		/// <summary>
		/// Merged range <paramref name="index"/> (0 based), with 1-based rows and columns; null when
		/// it covers a single cell and so merges nothing.
		/// </summary>
		internal TXlsCellRange HiWord(int index)
		{
			TCellRangeRecord blob = this[index];
			if (blob.IsCollapsed) return null;
			return blob.EmitScanField(true);
		}

		/// <summary>
		/// Adds a merged range read from a file, with 0-based rows and columns (the xlsx reader makes the range of a
		/// mergeCell 0-based as it reads it).
		/// </summary>
		internal void BasicDefault(TXlsCellRange range)
		{
			ClearExpired(TCellRangeRecord.BindParameter(range, false));
		}

		/// <summary>
		/// Merges the cells from (row1, col1) to (row2, col2) (0 based). With merge set, the range first
		/// grows to take in every merged range it overlaps, pass after pass until it grows no more (a range
		/// that it reaches by growing may overlap others), and the ranges it took in are removed.
		/// </summary>
		internal void SaveFileAs(int row1, int col1, int row2, int col2, bool merge)
		{
			if (merge)
			{
				bool expanded;
				do
				{
					expanded = false;
					for (int i = Count - 1; i >= 0; i--)
					{
						TCellRangeRecord blob = this[i];
						if (!blob.NotOutputJson2(row1, col1, row2, col2)) continue;
						if (blob.FirstRow < row1) { row1 = blob.FirstRow; expanded = true; }
						if (blob.LastRow > row2) { row2 = blob.LastRow; expanded = true; }
						if (blob.FirstCol < col1) { col1 = blob.FirstCol; expanded = true; }
						if (blob.LastCol > col2) { col2 = blob.LastCol; expanded = true; }
						CreateTagSpans(i);
					}
				} while (expanded);
			}

			ClearExpired(new TCellRangeRecord(row1, col1, row2, col2));
		}

		/// <summary>
		/// The merged range (0 based) that holds the cell at (row, col) (0 based), or the cell alone when it
		/// is not merged.
		/// </summary>
		internal TXlsCellRange FirstActions(int row, int col)
		{
			for (int i = 0; i < Count; i++)
			{
				TCellRangeRecord blob = this[i];
				if (blob.GetElement(row, col)) return blob.EmitScanField(false);
			}
			return new TXlsCellRange(row, col, row, col);
		}

		/// <summary>
		/// Walks the merged ranges: gives the range at the position the state holds (1-based rows and
		/// columns) and moves the state to the next one, or null once past the last.
		/// </summary>
		internal TXlsCellRange ReadFieldRVA(ref TCellMergedState state)
		{
			if (state.VerBuild >= Count) return null;
			state.VerBuild++;
			return this[state.VerBuild - 1].EmitScanField(true);
		}

		/// <summary>
		/// Writes the merged ranges that lie wholly inside range (0 based), or all of them when range is
		/// null, as MERGEDCELLS records of at most 1026 ranges each. Nothing is written when there are
		/// none.
		/// </summary>
		internal void WriteMerged(IXlsStreamWriter writer, TSaveData data, TXlsCellRange range)
		{
			int total = range == null ? Count : TestDoc(range);
			if (total == 0) return;

			int pages = CreateFolding(total);
			for (int page = 0; page < pages; page++)
			{
				writer.MakeVariable(0x00E5, (ushort)GetElementType(page, total, 0));
				if (range == null) CreateUrl(writer, data, page);
				else StatusMessage5(writer, data, page, total, range);
			}
		}

		/// <summary>
		/// The size of what <see cref="WriteMerged"/> writes for the same range.
		/// </summary>
		internal long MergedSize(TXlsCellRange range)
		{
			int total = range == null ? Count : TestDoc(range);
			if (total == 0) return 0;
			return SeatRow(total, 0);
		}

		/// <summary>
		/// Widens the used range of the sheet (0 based, its right column one past the last, and its
		/// left column -1 while unset) to take in every merged range.
		/// </summary>
		internal void BuildRoutes(TXlsCellRange range)
		{
			for (int i = 0; i < Count; i++)
			{
				TCellRangeRecord blob = this[i];
				if (range.Left == -1 || blob.FirstCol < range.Left) range.Left = blob.FirstCol;
				if (blob.LastCol + 1 > range.Right) range.Right = blob.LastCol + 1;
				if (blob.LastRow > range.Bottom) range.Bottom = blob.LastRow;
				if (blob.FirstRow < range.Top) range.Top = blob.FirstRow;
			}
		}
	}
}
