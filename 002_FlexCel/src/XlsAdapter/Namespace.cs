/*
 * Holds a sheet selection: the active cell as zero-based row and column, the index of the active
 * range, and the array of selected ranges. OpenText fills it from loaded records by appending
 * ranges, TestDeleteBy replaces it whole, and UpdateFont makes a deep copy. RewriteOutput writes
 * the selection as one or more records of type 29, splitting the ranges into chunks with
 * NextChunkSize, and FilterEndpoint walks the same chunking to return the total byte size.
 * GetBottomPt writes a single compact record limited to 256 columns and 16384 rows.
 */
using System;

using System.Runtime.CompilerServices;


namespace FlexCel.XlsAdapter
{
    internal class Namespace
    {
        private int ActiveRow;
        private int ActiveCol;
        private int ActiveIndex;
        private FlexCel.Core.TXlsCellRange[] SelectedRanges;

        /// <summary>
        /// Deep copy: each range is cloned, so edits to the copy's ranges do not reach the source;
        /// a null source gives null.
        /// </summary>
        internal static Namespace UpdateFont(Namespace source)
        {
            if (source == null)
            {
                return null;
            }
            Namespace result = new Namespace();
            result.ActiveRow = source.ActiveRow;
            result.ActiveCol = source.ActiveCol;
            result.ActiveIndex = source.ActiveIndex;
            if (source.SelectedRanges == null)
            {
                result.SelectedRanges = null;
            }
            else
            {
                result.SelectedRanges = new FlexCel.Core.TXlsCellRange[source.SelectedRanges.Length];
                for (int i = 0; i < result.SelectedRanges.Length; i++)
                {
                    result.SelectedRanges[i] = (FlexCel.Core.TXlsCellRange)source.SelectedRanges[i].Clone();
                }
            }
            return result;
        }

        /// <summary>
        /// Advances position by one chunk of at most 1367 ranges and returns that chunk's record
        /// size, 13 + 6 per range. With 3000 ranges, successive calls return 8215, 8215 and then
        /// 1609 (266 ranges), leaving position at 3000. A position already past the array end is
        /// reported as an internal error.
        /// </summary>
        private ushort NextChunkSize(ref int position)
        {
            if (position > SelectedRanges.Length)
            {
                FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
            }
            int maxRanges = 1367;
            position += maxRanges;
            int rangeCount = maxRanges;
            if (position > SelectedRanges.Length)
            {
                rangeCount = SelectedRanges.Length - (position - maxRanges);
                position = SelectedRanges.Length;
            }
            return (ushort)(13 + rangeCount * 6);
        }

        internal void RewriteOutput(WithType writer, ComplexItem saveData, byte pane)
        {
            if (SelectedRanges == null || SelectedRanges.Length == 0)
            {
                return;
            }
            // Nothing is written when saveData excludes cell selections.
            if ((saveData.SetColor & FlexCel.Core.TExcludedRecords.CellSelection) != 0)
            {
                return;
            }
            byte[] paneData = new byte[] { pane };
            int position = 0;
            do
            {
                int start = position;
                ushort size = NextChunkSize(ref position);
                // The length passed to the header is the chunk size less 4, whereas FilterEndpoint
                // sums the full chunk sizes.
                writer.IsUnresolved(29, (ushort)(size - 4));
                writer.ClearWith(paneData, paneData.Length);
                // Each chunk repeats the pane, active cell and active index, then lists only its
                // own ranges.
                writer.FindToken(ActiveRow);
                writer.SetCookies(ActiveCol);
                writer.OnCompleted((ushort)ActiveIndex);
                // count equals the chunk's range count, because NextChunkSize moved position by
                // exactly that many.
                int count = position - start;
                writer.OnCompleted((ushort)count);
                for (int i = 0; i < count; i++)
                {
                    FlexCel.Core.TXlsCellRange range = SelectedRanges[start + i];
                    writer.FindToken(range.Top);
                    // Bottom and right edges pass through FakeTimer helpers before writing, while
                    // top and left are written as stored.
                    writer.FindToken(FakeTimer.LogMessage(range.Bottom));
                    writer.PathIsRoot(range.Left);
                    writer.PathIsRoot(FakeTimer.ReplaceSelect(range.Right));
                }
            } while (position < SelectedRanges.Length);
        }

        /// <summary>
        /// Compact form with byte-wide columns and ushort rows, skipped entirely when the active
        /// cell lies beyond row 16383 or column 255. The written range defaults to the active cell
        /// alone and becomes the first selected range only if that range is ordered and within
        /// those limits, so its values fit the casts below.
        /// </summary>
        internal void GetBottomPt(SomethingB writer, TWriteProtRecord saveData)
        {
            if (ActiveRow > 16383)
            {
                return;
            }
            if (ActiveCol > 255)
            {
                return;
            }
            FlexCel.Core.TXlsCellRange range = new FlexCel.Core.TXlsCellRange(ActiveRow, ActiveCol, ActiveRow, ActiveCol);
            if (SelectedRanges != null && SelectedRanges.Length > 0)
            {
                FlexCel.Core.TXlsCellRange first = SelectedRanges[0];
                if (first.Left >= 0 && first.Right <= 255 && first.Left <= first.Right && first.Top >= 0 && first.Bottom <= 16383 && first.Top <= first.Bottom)
                {
                    range = first;
                }
            }
            writer.WriteBySize(29);
            writer.AsPostAsync((ushort)range.Top);
            writer.WriteBySize((byte)range.Left);
            writer.AsPostAsync((ushort)range.Bottom);
            writer.WriteBySize((byte)range.Right);
            writer.AsPostAsync((ushort)ActiveRow);
            writer.WriteBySize((byte)ActiveCol);
        }

        /// <summary>
        /// Total bytes RewriteOutput emits, summed chunk by chunk: 3000 ranges give 8215 + 8215 +
        /// 1609 = 18039.
        /// </summary>
        internal long FilterEndpoint()
        {
            if (SelectedRanges == null || SelectedRanges.Length == 0)
            {
                return 0;
            }
            long result = 0;
            int position = 0;
            do
            {
                result += NextChunkSize(ref position);
            } while (position < SelectedRanges.Length);
            return result;
        }

        /// <summary>
        /// Loads one record. The active cell and active index are overwritten, while the record's
        /// ranges are appended after any already held, so several records build one list in load
        /// order.
        /// </summary>
        internal void OpenText(TChartRefCache record)
        {
            ActiveRow = record.UnderlyingName;
            ActiveCol = record.OtherIds;
            FlexCel.Core.TXlsCellRange[] newRanges = record.CurrentUser;
            if (SelectedRanges == null)
            {
                SelectedRanges = newRanges;
            }
            else
            {
                FlexCel.Core.TXlsCellRange[] merged = new FlexCel.Core.TXlsCellRange[SelectedRanges.Length + newRanges.Length];
                Array.Copy(SelectedRanges, 0, merged, 0, SelectedRanges.Length);
                Array.Copy(newRanges, 0, merged, SelectedRanges.Length, newRanges.Length);
                SelectedRanges = merged;
            }
            ActiveIndex = record.FillText;
        }

        /// <summary>
        /// Returns the live array, not a copy, so changes made through it alter this selection.
        /// </summary>
        internal FlexCel.Core.TXlsCellRange[] WriteRowCount()
        {
            return SelectedRanges;
        }

        /// <summary>
        /// Converts to one-based coordinates: row 0, column 2 becomes (1, 3).
        /// </summary>
        internal FlexCel.Core.TCellAddress DecodeHex()
        {
            return new FlexCel.Core.TCellAddress(ActiveRow + 1, ActiveCol + 1);
        }

        internal int OldIndex()
        {
            return ActiveIndex;
        }

        /// <summary>
        /// Replaces the selection with ranges and keeps the given array rather than a copy; a null
        /// or empty array leaves everything unchanged. A negative row or column falls back to the
        /// first range's top or left.
        /// </summary>
        internal void TestDeleteBy(FlexCel.Core.TXlsCellRange[] ranges, int row, int col, int activeIndex)
        {
            if (ranges == null || ranges.Length == 0)
            {
                return;
            }
            if (row < 0)
            {
                ActiveRow = ranges[0].Top;
            }
            else
            {
                ActiveRow = row;
            }
            if (col < 0)
            {
                ActiveCol = ranges[0].Left;
            }
            else
            {
                ActiveCol = col;
            }
            ActiveIndex = activeIndex;
            SelectedRanges = ranges;
        }
    }
}
