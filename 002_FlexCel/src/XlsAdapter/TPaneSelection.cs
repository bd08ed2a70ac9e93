/*
 * Holds one window pane's selection: an active cell, a list of selected ranges and a stored count.
 * It fills these from selection records or direct calls and writes them out in one of two formats.
 * DoRotate splits the range list into chunks of at most 1367 ranges and gives each chunk's byte
 * size. GetGcStats and GetRawPosition both walk the list through DoRotate, so the length computed
 * matches what is written. PopIndent appends each record's ranges, so several chunked records for
 * a pane rebuild a single list.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
		internal class TPaneSelection
		{
			private int topRow;
			private int leftColumn;
         /// <summary>
         /// Stored and written back as read; SwapAnchors returns it only when it is a valid index
         /// into ranges.
         /// </summary>
         private int previousRowCount;

			private TXlsCellRange[] ranges;

         /// <summary>
         /// Copies the active cell and clones every range into a new array, so the copy's ranges
         /// can change without touching the source; null in gives null out, and a null range array
         /// stays null.
         /// </summary>
         internal static TPaneSelection DeleteNonce(TPaneSelection source)
         {
         	if (source == null)
         	{
         		return null;
         	}
         	TPaneSelection result = new TPaneSelection();
         	result.topRow = source.topRow;
         	result.leftColumn = source.leftColumn;
         	if (source.ranges == null)
         	{
         		result.ranges = null;
         	}
         	else
         	{
         		result.ranges = new TXlsCellRange[source.ranges.Length];
         		for (int i = 0; i < result.ranges.Length; i = checked(i + 1))
         		{
         			result.ranges[i] = (TXlsCellRange) source.ranges[i].Clone();
         		}
         	}
         	return result;
         }

			/// <summary>
			/// Advances i past the next chunk of up to 1367 ranges and returns that chunk's size as
			/// 13 bytes plus 6 per range. With 3000 ranges, successive calls move i to 1367, 2734
			/// and 3000 and return 8215, 8215 and 1609. Calling it with i past the end raises an
			/// internal error.
			/// </summary>
			private ushort DoRotate(ref int i)
			{
            if (i > ranges.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
            int blockSize = 1367;
            i = checked(i + blockSize);
            int count = blockSize;
            if (i > ranges.Length)
            {
               count = checked(ranges.Length - (i - blockSize));
               i = ranges.Length;
            }

            return checked((ushort)(13 + count * 6));
			}

			internal void GetGcStats(IXlsStreamWriter writer, TSaveData options, byte pane)
			{
				#region Preconditions
				// Nothing is written for an empty selection or when the options exclude cell
				// selection; without the length check the loop below would still emit one record
				// with no ranges.
				if (ranges == null || ranges.Length == 0) return;
				if ((options.TooBusy & TExcludedRecords.CellSelection) != 0) return;
				#endregion

				byte[] buffe = { pane };

				int i = 0;
				do
				{
					// Each pass writes one record for the ranges from startLawyer up to the i that
					// DoRotate returns, repeating the pane byte, active cell and stored count in
					// every record.
					int startLawyer = i;
               ushort size = DoRotate(ref i);
					// Receives 29 and the chunk size less 4.
					writer.MakeVariable(29, checked((ushort)(size - 4)));
					writer.CreatePush(buffe, buffe.Length);
               writer.TryGetFilePath(TIndexChecks.SessionCulture(topRow));
               writer.ToHtml(TIndexChecks.ProcessSend(leftColumn));
					writer.ExpandNodes(checked((ushort)previousRowCount));
               int Found = checked(i - startLawyer);
					writer.ExpandNodes(checked((ushort)Found));
					// Each record writes the Found ranges of its own chunk.
					for (int j = startLawyer; j < i; j++)
					{
                  writer.TryGetFilePath(TIndexChecks.SessionCulture(ranges[j].Top));
                  writer.TryGetFilePath(TIndexChecks.SessionCulture(ranges[j].Bottom));
                  writer.SetDependency(TIndexChecks.ProcessSend(ranges[j].Left));
                  writer.SetDependency(TIndexChecks.ProcessSend(ranges[j].Right));
					}
				} while (i < ranges.Length);
			}

			internal void BeginOpenWrite(TPxlStream writer, TPxlSaveData utils)
			{
				// This format takes only rows up to 16383 and columns up to 255; an active cell
				// beyond those limits is not written at all.
				if (topRow > 16383) return;
				if (leftColumn > 255) return;
				TXlsCellRange range = new TXlsCellRange(topRow, leftColumn, topRow, leftColumn);
				// Only the first range is kept, and only when it is ordered and inside the same
				// limits; otherwise the active cell alone is written as the range.
				if (ranges != null && ranges.Length != 0)
				{
					TXlsCellRange t = ranges[0];
					if (t.Left >= 0 && t.Right <= 255 && t.Left <= t.Right && t.Top >= 0 && t.Bottom <= 16383 && t.Top <= t.Bottom) range = t;
				}
				writer.WriteByte(29);
            writer.WriteUInt16(checked((ushort)range.Top));
            writer.WriteByte(checked((byte)range.Left));
            writer.WriteUInt16(checked((ushort)range.Bottom));
            writer.WriteByte(checked((byte)range.Right));
				writer.WriteUInt16(checked((ushort)topRow));
				writer.WriteByte(checked((byte)leftColumn));
			}

			internal long GetRawPosition()
			{
				// Sums the same per-chunk sizes that GetGcStats writes, giving the total bytes for
				// this pane, or 0 when there are no ranges.
				if (ranges == null || ranges.Length == 0) return 0;
				long l = 0;
				int i = 0;
				do
				{
					l = checked(l + DoRotate(ref i));
				} while (i < ranges.Length);

				return l;
			}

			/// <summary>
			/// The active cell and stored count come from the latest record, while its ranges are
			/// appended to those already read.
			/// </summary>
			internal void PopIndent(TSelectionRecord node)
			{
				topRow = node.TopRow;
				leftColumn = node.LeftColumn;
				TXlsCellRange[] ar = node.Ranges;
				if (ranges == null) ranges = ar;
				else
				{
					TXlsCellRange[] arr = new TXlsCellRange[checked(ranges.Length + ar.Length)];
					Array.Copy(ranges, 0, arr, 0, ranges.Length);
					Array.Copy(ar, 0, arr, ranges.Length, ar.Length);
					ranges = arr;
				}

            previousRowCount = node.OiginCount;
			}

			/// <summary>
			/// Returns the live array, not a copy, so a caller that changes it changes this
			/// selection.
			/// </summary>
			internal TXlsCellRange[] MarkAsInvalid()
			{
            return ranges;
			}

			/// <summary>
			/// Adds one to the stored row and column, so an active cell at 0,0 gives 1,1.
			/// </summary>
			internal TCellAddress GetBufferSize()
			{
				return new TCellAddress(checked(topRow + 1), checked(leftColumn + 1));
			}

			internal int SwapAnchors()
			{
				// Returns 0 unless the stored count indexes an existing range; with 3 ranges, a
				// stored 5 or -1 both give 0.
				if (ranges == null || previousRowCount >= ranges.Length || previousRowCount < 0) return 0;
				return previousRowCount;
			}

			internal void UnexpectedEnd(TXlsCellRange[] range, int currentRow, int currentCol, int rowCount)
			{
				// A null or empty list leaves the selection unchanged. A negative row or column
				// falls back to the first range's top or left, and the array is kept by reference.
				if (range == null || range.Length == 0) return;

				topRow = (currentRow < 0)? range[0].Top: currentRow;
				leftColumn = (currentCol < 0)? range[0].Left: currentCol;
				previousRowCount = rowCount;
				ranges = range;
			}
		}
}
