/*
 * Holds a selection made of an active row and column, an active range index and an array of cell
 * ranges, and writes it as record 29. UseEncoding and EnumeratorTest fill this state, and
 * GetLocation copies it. UploadStreams splits the ranges into records of at most 1367 ranges each,
 * and IsText sums the same record lengths, so the computed size matches what is written.
 * GetAllServers writes a shorter form that holds only the active cell and the first range.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal  class PersonTwo
    {
        #region Variables
        int Rows;
        int Columns;
        int ActiveRefIndex;
        TXlsCellRange[] Ranges;
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns null for null input. Otherwise it copies Rows and Columns and clones each range,
        /// so the copy's array holds its own range objects.
        /// </summary>
        internal static PersonTwo GetLocation(PersonTwo Constraints)
        {	
            if (Constraints == null) return null;
            PersonTwo result = new PersonTwo();

            result.Rows = Constraints.Rows;
            result.Columns = Constraints.Columns;
            if (Constraints.Ranges == null)
                result.Ranges = null;
            else
            {
                result.Ranges = new TXlsCellRange[Constraints.Ranges.Length];
                for (int i = 0; i < result.Ranges.Length; i++)
                {
                    result.Ranges[i] = (TXlsCellRange)Constraints.Ranges[i].Clone();
                }
            }

            return result;
        }

		#endregion

        #region Internal Methods

        /// <summary>
        /// Moves start forward by one record's worth of ranges and returns that record's length, 13
        /// plus 6 per range. With 3000 ranges the calls go from 0 to 1367 and from 1367 to 2734,
        /// each with length 8215, and then from 2734 to 3000 with 266 ranges and length 1609.
        /// </summary>
        private ushort NextRecordLength(ref int start)
        {		
            const int MaxRangesPerRecord = 1367; 
            if (start > Ranges.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);


            int count = MaxRangesPerRecord;
            start = start + count;

            int realCount = count;
            if (start>Ranges.Length)
            {
                realCount = Ranges.Length - (start - count);
                start = Ranges.Length;
            }

            return (ushort)(13 + realCount * 6);
        }

        internal void UploadStreams(XrdElement stream, UnCheckedExpr saveData, byte pane)
        {
            if (Ranges == null || Ranges.Length == 0) return;
            if ((saveData.FHasLongJmp & TExcludedRecords.CellSelection) != 0) return;

            byte[] dummy = new byte[1];
            dummy[0] = pane;
            int start = 0;
            // Each pass writes one record: the pane byte, the active row and column, the active
            // range index, the range count and then this chunk's ranges, with bottom and right
            // passed through EnumType before writing.
            do
            {
                int index = start;
                ushort length = NextRecordLength(ref start);

                // The record is opened with four less than the length NextRecordLength returns;
                // IsText adds up the full lengths.
                stream.CreateBrowser(29, (ushort)(length - 4));
                stream.FromHex(dummy, dummy.Length);
                stream.CheckBuffer(Rows);
                stream.TryGetViewData(Columns);
                stream.WriteSByte((ushort)ActiveRefIndex);
                int count = start - index;
                stream.WriteSByte((ushort)count);

                for (int j = 0; j < count; j++)
                {
                    TXlsCellRange range = Ranges[index + j];
                    stream.CheckBuffer(range.Top);
                    stream.CheckBuffer(EnumType.IListContains(range.Bottom));
                    stream.GetInstance(range.Left);
                    stream.GetInstance(EnumType.TestEndArray(range.Right));
                }
            }
            while (start < Ranges.Length);
        }

		internal TXlsCellRange[] TestCredential()
		{
            return Ranges;
		}

		internal void GetAllServers(StreamAccess writer, ResponseTypes options)
		{
            // An active cell past row 16383 or column 255 writes nothing at all.
            if (Rows > 16383) return;
            if (Columns > 255) return;
			TXlsCellRange junk = new TXlsCellRange(Rows, Columns, Rows, Columns);

            // The first range is used only when it lies within those limits and its ends are in
            // order; otherwise the single-cell range at the active cell is written. For example,
            // Rows 5, Columns 3 and a first range with Right 300 write the range 5,3 to 5,3.
            if (Ranges != null && Ranges.Length > 0)
			{
                TXlsCellRange currRange = Ranges[0];
                if (currRange.Left >= 0 && currRange.Right <= 255 && currRange.Left <= currRange.Right &&
                    currRange.Top >= 0 && currRange.Bottom <= 16383 && currRange.Top <= currRange.Bottom)
                {
                    junk = currRange;
                }
			}

			writer.AddTypeMember(29);
			writer.StartSearch((ushort)junk.Top);
			writer.AddTypeMember((byte)junk.Left);
			writer.StartSearch((ushort)junk.Bottom);
			writer.AddTypeMember((byte)junk.Right);
			writer.StartSearch((ushort)Rows);
			writer.AddTypeMember((byte)Columns);
		}

        internal long IsText()
        {
            if (Ranges == null || Ranges.Length == 0) return 0;
            long totalSize = 0;
            int start = 0;

            do
            {
                totalSize += this.NextRecordLength(ref start);
            }
            while (start < Ranges.Length);
            return totalSize;
        }

		internal void EnumeratorTest(OddballService source)
		{
            this.Rows = source.RouteName;
            Columns = source.ZoomToWindow;
            TXlsCellRange[] newRanges = source.SourceVersion;
            // New ranges are appended to any already stored instead of replacing them; when none
            // are stored, the source's array is kept as it is.
            if (Ranges == null)
                Ranges = newRanges;
            else
            {
                TXlsCellRange[] merged = new TXlsCellRange[Ranges.Length + newRanges.Length];
                Array.Copy(Ranges, 0, merged, 0, Ranges.Length);
                Array.Copy(newRanges, 0, merged, Ranges.Length, newRanges.Length);
                Ranges = merged;
            }
            ActiveRefIndex = source.FullJobName;
		}

		internal TCellAddress ValidatePath()
		{
			// Adds one to each stored value, so Rows 0 and Columns 0 give the address 1,1.
			return new TCellAddress(Rows + 1, Columns + 1);
		}

		internal int ProcessChar()
		{
			return ActiveRefIndex;
		}

        internal void UseEncoding(TXlsCellRange[] anchors, int row, int col, int direction)
        {
            if (anchors == null || anchors.Length == 0) return;

            // A negative row or column means the first anchor's Top or Left is used instead. The
            // anchors array is kept by reference, not copied.
            if (row < 0) Rows = anchors[0].Top;
            else this.Rows = row;

            if (col < 0) Columns = anchors[0].Left;
            else this.Columns = col;

            ActiveRefIndex = direction;
            Ranges = anchors;
        }
		#endregion
    }
}
