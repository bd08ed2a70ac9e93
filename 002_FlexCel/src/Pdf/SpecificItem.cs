/*
 * Builds the table structure tags for a tagged PDF from cells registered row by row. AddCell
 * stores each cell's id range under its 1-based row, and AddStruct then emits one "TR" element per
 * row and the "Table" elements that hold those rows. When preview14 is set, rows are split into
 * "Table" chunks of 8000.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Contains rows / cells tagging information for tables in tagged pdf.
	/// </summary>
	internal class SpecificItem
	{
		public readonly int tableId;
		public readonly int rowId;
		public readonly int counterStart;

		/// <summary>
		/// One lazily created list per row, indexed by row position minus one; a row with no cells
		/// stays null.
		/// </summary>
		List<_Source>[] cellIds;

		/// <summary>
		/// With the limit of 8000, row 8500 (index 8499) gets table id tableId + 1.
		/// </summary>
		public readonly int maxRowsPerChunk;
		const int maxRowsPerChunkLarge = 8000;

		public SpecificItem(int tableId, int rowId, int counterStart, int rowCount, bool preview14)
		{
			this.tableId = tableId;
			this.rowId = rowId;
			this.counterStart = counterStart;
			cellIds = new List<_Source>[rowCount];
			this.maxRowsPerChunk = GetMaxRowsPerChunk(preview14);
		}

		internal void AddStruct(int tableStart, IPdfTagger tagger)
		{
			int rowIdCount = GetRowIdCount();
			for (int i = 0; i < rowIdCount; i++)
			{
				// Row element ids run from counterStart, so row i gets counterStart + i.
				tagger.AddStructTag(counterStart + i, tableId + i / maxRowsPerChunk, GetRowCellIds(i), "TR", null);
			}
			// rowId is used here as the number of "Table" elements, one per chunk.
			for (int i = 0; i < rowId; i++)
			{
				tagger.AddStructTag(tableId + i, tableStart, FillCollectionAll(rowIdCount, i), "Table", null);
			}
		}

		private int GetRowIdCount()
		{
			return cellIds.Length;
		}

		private IEnumerable<int> GetRowCellIds(int i)
		{
			List<_Source> table = cellIds[i];
			if (table == null)
				yield break;
			foreach (_Source rng in table)
			{
				// Each stored range expands to LogicalMask consecutive ids starting at
				// ActiveEdges.
				for (int k = 0; k < rng.LogicalMask; k++)
				{
					yield return rng.ActiveEdges + k;
				}
			}
		}

		private IEnumerable<int> FillCollectionAll(int count, int i)
		{
			// For count 8500 and i = 1 with chunks of 8000, this yields counterStart + 8000
			// through counterStart + 8499.
			int maxRow = (i + 1) * maxRowsPerChunk;
			if (maxRow > count) maxRow = count;
			for (int j = i * maxRowsPerChunk; j < maxRow; j++)
			{
				yield return this.counterStart + j;
			}
		}

		internal void AddCell(int cellId, int rowPos, int cellStyle)
		{
			// A rowPos of 0 or above the rowCount passed to the constructor throws
			// IndexOutOfRangeException.
			if (cellIds[rowPos - 1] == null)
				cellIds[rowPos - 1] = new List<_Source>();
			cellIds[rowPos - 1].Add(new _Source(cellId, cellStyle));
		}

		internal static int GetMaxRowsPerChunk(bool preview14)
		{
			return preview14 ? maxRowsPerChunkLarge : Int32.MaxValue;
		}

	}
}
