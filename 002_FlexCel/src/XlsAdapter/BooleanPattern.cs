/*
 * Keeps a sheet's merged cell ranges as a list (Ranges) plus a spatial index over that list
 * (RangeIndex), and answers lookups, merges, removals, row and column shifts, and record output.
 * Ranges are stored 0-based with inclusive ends. Each entry's LockSlim holds its position in the
 * list, so hits from the index can be turned into removals from the list. Any change to the list
 * sets IndexDirty, and the methods that query the index first call GetRope, which rebuilds the
 * index and renumbers LockSlim. SaveFileAs adds a range and, when merging, keeps absorbing the
 * ranges it touches until it stops growing.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A stored range whose LockSlim field is its position in Ranges. IsLocalUrl keeps that
    /// position current, and the removal paths in BooleanPattern depend on it.
    /// </summary>
    internal class TFChunkManager : TIndexedRange
    {
        internal int LockSlim;
    }

    //This class implements a collection of ranges that can be merged to reduce the elements on the collection.
    //It is specially optimized for cells.
    internal class BooleanPattern
    {
        /// <summary>
        /// The largest number of ranges SaveRange puts in one 0xE5 record before it opens another.
        /// </summary>
        const int MaxRangesPerRecord = 513;

        /// <summary>
        /// Appends without merging and without touching the index; setting IndexDirty makes the
        /// next query rebuild the index, so the new range is found.
        /// </summary>
        internal void AsMapped(TFChunkManager Range)
        {
            Ranges.EmitTryBody(Range);
            IndexDirty = true;
        }

        internal void RunGateCount(TXlsCellRange CellRange)
        {
            // Ranges that are reversed or fall outside the sheet limits are dropped silently. For
            // example, Top 5 with Bottom 3 adds nothing.
            if (CellRange.Top < 0 || CellRange.Bottom < CellRange.Top || CellRange.Bottom > FlxConsts.Max_Rows || CellRange.Left < 0 || CellRange.Right < CellRange.Left || CellRange.Right > FlxConsts.Max_Columns) return;
            // A single cell is not a merged range, so it is not stored.
            if (CellRange.Top == CellRange.Bottom && CellRange.Left == CellRange.Right) return;
            TFChunkManager newRow = new TFChunkManager();
            newRow.SegmentMatch = CellRange.Top;
            newRow.Track = CellRange.Bottom;
            newRow.Locked = CellRange.Left;
            newRow.LeasedValue = CellRange.Right;
            AsMapped(newRow);
        }

        /// <summary>
        /// Rebuilds the index only when something changed since the last rebuild. Lookups call this
        /// first, so several list edits cost one rebuild.
        /// </summary>
        internal void GetRope()
        {
            if (this.IndexDirty)
            {
                IsLocalUrl();
                IndexDirty = false;
            }
        }

        // We need to reindex all ranges, as the ranges will be added / removed to the list.
        internal void IsLocalUrl()
        {
            // Clears the index so it can be refilled from the current list order.
            RangeIndex.UnboundType();
            for (int i = 0; i < Ranges.MisfireTime; i++)
            {
                TFChunkManager it = (TFChunkManager)Ranges[i];
                // Renumbers each entry to its current list position, because earlier removals
                // shift later entries down.
                it.LockSlim = i;
                RangeIndex.AssertSet(it);
            }
        }


        /// <summary>
        /// Widens Bounds to cover every range. The right edge is stored one past the last column,
        /// and a Left of -1 counts as unset. For example, a range in columns 2-4 gives Left 2 and
        /// Right 5.
        /// </summary>
        internal void PushAll(TXlsCellRange Bounds)
        {
            int count = Ranges.MisfireTime;
            for (int i = 0; i < count; i++)
            {
                TIndexedRange curRange = Ranges[i];

                int left = curRange.Locked;
                int right = curRange.LeasedValue + 1;
                if (Bounds.Left == -1 || left < Bounds.Left) Bounds.Left = left;
                if (right > Bounds.Right) Bounds.Right = right;

                int top = curRange.SegmentMatch;
                int bottom = curRange.Track;
                if (top < Bounds.Top) Bounds.Top = top;
                if (bottom > Bounds.Bottom) Bounds.Bottom = bottom;
            }
        }


        /// <summary>
        /// Returns the merged range that covers the cell, or the cell alone when none does. If
        /// several ranges match, the last one the index visits wins. The result is 0-based.
        /// </summary>
        internal TXlsCellRange FirstActions(int Row, int Col)
        {
            GetRope();
            TXlsCellRange Result = new TXlsCellRange();
            Result.Left = Col; Result.Right = Col; Result.Top = Row; Result.Bottom = Row;

            // Only the fields of Result change inside the callback, so the last range visited
            // decides the answer.
            RangeIndex.UnmapMember(Row, Col, Row, Col, false, delegate(TFChunkManager it) { Result.Top = it.SegmentMatch; Result.Bottom = it.Track; Result.Left = it.Locked; Result.Right = it.LeasedValue; });

            return Result;
        }

        /// <summary>
        /// Converts to 1-based. For example, stored rows 0-1 and columns 2-3 give rows 1-2 and
        /// columns 3-4.
        /// </summary>
        internal TXlsCellRange TryReadBoolean(int Index)
        {
            TIndexedRange curRange = Ranges[Index];

            return new TXlsCellRange(curRange.SegmentMatch + 1, curRange.Locked + 1, curRange.Track + 1, curRange.LeasedValue + 1);
        }


        internal int AddAssets()
        {
            return Ranges.MisfireTime;
        }

        /// <summary>
        /// Cursor-style walk over the list: State.VerBuild is the next index, it advances before
        /// the read, and null marks the end. Callers start VerBuild at 0 and call until null.
        /// </summary>
        internal TXlsCellRange ReadFieldRVA(ref TCellMergedState State)
        {
            if (State.VerBuild >= Ranges.MisfireTime) return null;
            State.VerBuild++;
            return this.TryReadBoolean(State.VerBuild - 1);
        }

        internal void UnFrameData()
        {
            Ranges.GetTableNames();
            IndexDirty = true;
        }

        internal void OpenWebsite(BooleanPattern Other, MvxImageCache Cache)
        {
            // Copying a list into itself is refused with an internal error.
            if (Other.Ranges == Ranges) XlsMessages.ThrowException(XlsErr.ErrInternal);
            var count = Other.AddAssets();
            // Each entry from Other goes through RedirectTo and is appended as is, without
            // merging, so overlaps with existing ranges stay.
            for (int i = 0; i < count; i++)
                Ranges.EmitTryBody((TFChunkManager)Other.Ranges[i].RedirectTo());

            IndexDirty = true;
        }

        /// <summary>
        /// Adds the range spanning Row1..Row2 and Col1..Col2. With Merge, every range that touches
        /// the growing area is removed and absorbed into it.
        /// </summary>
        internal void SaveFileAs(int Row1, int Col1, int Row2, int Col2, bool Merge)
        {
            GetRope();

            int R1 = Row1; int R2 = Row2;
            int C1 = Col1; int C2 = Col2;

            bool Expanded = false;
            List<int> Remove = null;

            //we will merge borders until there are no more borders created.
            //the problem with just trying to do it in order, is that it won't always merge it.
            //Example: B1 E1:F1 and C2 E1:F1 will not merge with just one pass.
            if (Merge)
            {
                do
                {
                    Expanded = false;
                    // Each pass reports all ranges that touch the current area, including ones
                    // already absorbed, so Remove gains duplicates. RemoveIndexes skips those
                    // duplicates. For example, adding rows 1-1, columns 1-2 next to rows 0-1,
                    // columns 0-1 grows the area to rows 0-1, columns 0-2 on pass one. Pass two
                    // finds the same range again, adds its index a second time and stops growing.
                    RangeIndex.UnmapMember(R1, C1, R2, C2, false, delegate(TFChunkManager it)
                    {
                        if (it.SegmentMatch < R1) { R1 = it.SegmentMatch; Expanded = true; }
                        if (it.Track > R2) { R2 = it.Track; Expanded = true; }
                        if (it.Locked < C1) { C1 = it.Locked; Expanded = true; }
                        if (it.LeasedValue > C2) { C2 = it.LeasedValue; Expanded = true; }
                        AddIndex(ref Remove, it.LockSlim);
                    });
                } while (Expanded);
            }

            TFChunkManager newRow = new TFChunkManager();
            newRow.SegmentMatch = R1; newRow.Track = R2; newRow.Locked = C1; newRow.LeasedValue = C2;
            // The new entry goes at the end, so its position is the count before adding.
            newRow.LockSlim = Ranges.MisfireTime;

            this.Ranges.EmitTryBody(newRow);
            // Nothing was absorbed, so nothing shifted and the new entry can go straight into the
            // index.
            if (Remove == null) { RangeIndex.AssertSet(newRow); return; }


            // Removing absorbed entries shifts the new entry's position, so the index is cleared
            // and rebuilt on the next lookup.
            RangeIndex.UnboundType();
            IndexDirty = true;
            this.RemoveIndexes(Remove);
        }

        void RemoveIndexes(List<int> Indexes)
        {
            IndexDirty = true;
            // Sorting puts duplicates next to each other. Walking from the end removes higher
            // positions first, so the lower positions still waiting are not shifted.
            Indexes.Sort();
            int last = -1;
            for (int i = Indexes.Count - 1; i >= 0; i--) //backwards to preserve indexes.
            {
                if (Indexes[i] == last) continue;
                last = Indexes[i];
                Ranges.SetImportAlias(last);
            }
        }

        void AddIndex(ref List<int> Indexes, int Index) { if (Indexes == null) Indexes = new List<int>(); Indexes.Add(Index); }

        /// <summary>
        /// Removes every entry exactly equal to the given bounds. Walking backwards keeps the
        /// positions not yet checked valid after each removal.
        /// </summary>
        internal void FindTypeMapFor(int Row1, int Col1, int Row2, int Col2)
        {
            for (int j = Ranges.MisfireTime - 1; j >= 0; j--)
                if (Ranges[j].SegmentMatch == Row1 && Ranges[j].Track == Row2 && Ranges[j].Locked == Col1 && Ranges[j].LeasedValue == Col2)
                {
                    Ranges.SetImportAlias(j);
                    IndexDirty = true;
                }
        }

        /// <summary>
        /// Removes the merged ranges found in the given range.
        /// </summary>
        internal void GetSessions(int Row1, int Col1, int Row2, int Col2, bool ClearOriginal)
        {
            GetRope();

            List<int> Remove = null;

            // Collects positions first and removes them afterwards, so the list does not change
            // while the index is being walked.
            RangeIndex.UnmapMember(Row1, Col1, Row2, Col2, ClearOriginal, delegate(TFChunkManager it)
            {
                AddIndex(ref Remove, it.LockSlim);
            });
            if (Remove != null) this.RemoveIndexes(Remove);
        }

        internal void OnTimerFired(TXlsCellRange delta, int DeltaRanges, int DeltaInt1, MvxImageCache Cache)
        {
            // Negating inside checked throws OverflowException for int.MinValue instead of
            // silently wrapping to the same value.
            checked
            {
                Ranges.VisitOrderBy(delta, 0 - DeltaRanges, 0 - DeltaInt1, Cache);
            }
            IndexDirty = true;
        }

        /// <summary>
        /// Inserts / Deletes rows and columns.
        /// </summary>
        internal void LocatePosRange(TXlsCellRange delta, int DeltaRanges, int DeltaInt1, int DeltaInt2, int DeltaInt3, TRangeCopyMode mode, TFlxInsertMode InsertMode, MvxImageCache Cache)
        {
            // With NoneDown or NoneRight no ranges are shifted, though the copy step below can
            // still run.
            if (InsertMode != TFlxInsertMode.NoneDown && InsertMode != TFlxInsertMode.NoneRight)
                Ranges.VisitOrderBy(delta.ReadFileRecord(DeltaRanges, DeltaInt1, InsertMode), DeltaInt2, DeltaInt3, Cache);


            if (mode != TRangeCopyMode.None) { Ranges.ToUInt32LE(delta, DeltaRanges, DeltaInt1, DeltaInt2, DeltaInt3); }
            IndexDirty = true;
        }

        internal void SecondReadMore(TXlsCellRange OldRange, int DeltaRanges, int DeltaInt1, MvxImageCache Cache)
        {
            Ranges.TestOneE(OldRange, DeltaRanges, DeltaInt1, Cache);
            IndexDirty = true;
        }

        /// <summary>
        /// A null bounds writes every range; otherwise only the ranges that touch bounds are
        /// written.
        /// </summary>
        internal void CreateField(PlainStylizer idata, ProdTypeB  delta, TXlsCellRange bounds)
        {
            if (bounds == null) { SaveAll(idata, delta); return; }
            SaveRange(idata, delta, bounds);

        }

        private void SaveRange(PlainStylizer writer, ProdTypeB data, TXlsCellRange bounds) //Write the common data.
        {
            GetRope();
            // Counts first because each record header needs the total to compute its size. With no
            // ranges inside bounds nothing is written.
            int Rc = CountRanges(bounds); if (Rc == 0) return;

            int line = 0;
            int pos = 0;

            RangeIndex.UnmapMember(bounds.Top, bounds.Left, bounds.Bottom, bounds.Right, true,
                delegate(TFChunkManager bcRange)
                {
                    // A new 0xE5 header starts before the first range and again after each
                    // MaxRangesPerRecord ranges. The checked casts throw if a size or count does
                    // not fit in 16 bits.
                    if (pos == 0)
                    {
                        writer.InitAttributes(0xE5, checked((ushort)Ranges.ParseAsset(line, Rc, 0)));
                        ushort Rdiff = checked((ushort)Ranges.DrawImage(line, Rc));
                        writer.MakeUsingScope(Rdiff);
                        line++;
                    }
                    pos++;
                    // After MaxRangesPerRecord ranges the counter resets, so the next range
                    // opens a new record.
                    if (pos >= MaxRangesPerRecord) pos = 0;

                    writer.GetLastLine2(bcRange.FromJson(false), TIndexedRange.IsDisplayClass);
                });

        }

        private int CountRanges(TXlsCellRange Bounds)
        {
            int Result = 0;
            GetRope();
            RangeIndex.UnmapMember(Bounds.Top, Bounds.Left, Bounds.Bottom, Bounds.Right, true, delegate(TFChunkManager it) { Result++; });
            return Result;

        }
        private void SaveAll(PlainStylizer Writer, ProdTypeB Data)
        {
            if (Ranges.MisfireTime == 0) return;
            // GlobalSelector turns the range count into the number of records. Each record then
            // gets its header and its own part of the ranges, written by Rebalance.
            int recordCount = Ranges.GlobalSelector(Ranges.MisfireTime);
            for (int i = 0; i < recordCount; i++)
            {
                Writer.InitAttributes(0xE5, checked((ushort)Ranges.ParseAsset(i, Ranges.MisfireTime, 0)));
                Ranges.Rebalance(Writer, Data, i);
            }
        }




        /// <summary>
        /// Uses the same split as CreateField: null means every range, otherwise only the ranges
        /// CountRanges finds inside data.
        /// </summary>
        internal long LocalListener(TXlsCellRange data)
        {
            if (data == null) return this.TotalSize();
            return this.RangeSize(data);
        }

        long RangeSize(TXlsCellRange Bounds)
        {
            int Rc = 0;
            if (Ranges.MisfireTime == 0) return 0;
            Rc = CountRanges(Bounds);
            return Ranges.AssertHelper(Rc, 0);
        }

        long TotalSize()
        {
            if (Ranges.MisfireTime == 0) return 0;
            return Ranges.AssertHelper(Ranges.MisfireTime, 0);
        }

        internal bool InitRequest()
        {
            return Ranges.MisfireTime == 0;
        }

        /// <summary>
        /// Copies the merged ranges of From that touch Range into this list, each clipped to Range
        /// and moved so that Range's top-left lands at RowOffset and ColOffset. For example, with
        /// Range rows 2-5, a range in rows 1-3 and RowOffset 10, the range is clipped to rows 2-3
        /// and added as rows 10-11.
        /// </summary>
        internal void FindName(BooleanPattern From, TXlsCellRange Range, int RowOffset, int ColOffset)
        {
            From.GetRope();
            bool SameList = From == this;
            List<TIndexedRange> DelayedMerge = SameList ? new List<TIndexedRange>() : null;
            From.RangeIndex.UnmapMember(Range.Top, Range.Left, Range.Bottom, Range.Right, false,
                delegate(TFChunkManager itrow)
                {
                    int top1 = itrow.SegmentMatch;
                    int bottom1 = itrow.Track;
                    int left1 = itrow.Locked;
                    int right1 = itrow.LeasedValue;
                    if (top1 < Range.Top) top1 = Range.Top;
                    if (left1 < Range.Left) left1 = Range.Left;
                    if (right1 > Range.Right) right1 = Range.Right;
                    if (bottom1 > Range.Bottom) bottom1 = Range.Bottom;

                    // A range clipped down to a single cell is not copied.
                    if (bottom1 <= top1 && right1 <= left1) return;

                    // When copying inside one list, SaveFileAs would change the index being
                    // walked, so the new ranges are kept and added after the walk ends.
                    if (SameList) { DelayedMerge.Add(new TIndexedRange(top1 + RowOffset - Range.Top, left1 + ColOffset - Range.Left, bottom1 + RowOffset - Range.Top, right1 + ColOffset - Range.Left)); return; }

                    SaveFileAs(top1 + RowOffset - Range.Top, left1 + ColOffset - Range.Left, bottom1 + RowOffset - Range.Top, right1 + ColOffset - Range.Left, true);
                }
                );

            //Copy the ranges that are being moved.

            if (SameList) { foreach (var item in DelayedMerge) this.SaveFileAs(item.SegmentMatch, item.Locked, item.Track, item.LeasedValue, true); }
        }

        /// <summary>
        /// RangeIndex is the spatial index over Ranges, rebuilt lazily. Ranges holds the entries in
        /// list order. IndexDirty starts true, so the first lookup builds the index.
        /// </summary>
        readonly StartReader<TFChunkManager> RangeIndex = new StartReader<TFChunkManager>();
        readonly GoogleConsumer Ranges = new GoogleConsumer(513, false, false, false, false);
        bool IndexDirty = true;

        #region Under the names the xlsx reader and writer use
        /// <summary>
        /// True when the sheet has no merged cells.
        /// </summary>
        internal bool OnLogMessage()
        {
            return Ranges.MisfireTime == 0;
        }

        /// <summary>
        /// The number of merged ranges: the same as AddAssets.
        /// </summary>
        internal int AppendRecordTo()
        {
            return AddAssets();
        }

        /// <summary>
        /// The merged range at Index, 1-based as TryReadBoolean gives it.
        /// </summary>
        internal TXlsCellRange HiWord(int Index)
        {
            return TryReadBoolean(Index);
        }

        /// <summary>
        /// Adds a merged range read from a file (0-based): the same as RunGateCount.
        /// </summary>
        internal void BasicDefault(TXlsCellRange CellRange)
        {
            RunGateCount(CellRange);
        }

        /// <summary>
        /// Widens a used range of the sheet (0-based, its right column one past the last, and its left column -1 while
        /// unset) to take in every merged range.
        /// </summary>
        internal void BuildRoutes(TXlsCellRange Range)
        {
            for (int i = 0; i < Ranges.MisfireTime; i++)
            {
                TIndexedRange it = Ranges[i];
                if (Range.Left == -1 || it.Locked < Range.Left) Range.Left = it.Locked;
                if (it.LeasedValue + 1 > Range.Right) Range.Right = it.LeasedValue + 1;
                if (it.Track > Range.Bottom) Range.Bottom = it.Track;
                if (it.SegmentMatch < Range.Top) Range.Top = it.SegmentMatch;
            }
        }
        #endregion
    }
}
