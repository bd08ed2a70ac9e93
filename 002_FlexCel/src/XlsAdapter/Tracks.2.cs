/*
 * Maps integer positions from 0 to a maximum onto values by keeping a list of non-overlapping
 * ranges sorted by From, where each range is a T carrying its own From and To. Lookups
 * binary-search the list by From. Edits such as AddRange, Clear, RemoveAt and InsertAndClear
 * split, trim, merge or shift neighbouring ranges so the list stays sorted and non-overlapping.
 * ExtendRange is the shared step that cuts a span out of the range holding its start and leaves
 * pos on the last range before that span. Positions with no range have no value, and GetRange
 * reports them as default(T).
 */
using System;
using System.Collections.Generic;
using System.Security;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class Tracks<T> where T: LargeIntegerValue, new()
    {
        public Tracks(int maxValue)
        {
            fMaxValue = maxValue;
            fRanges = new List<T>();
        }

        List<T> fRanges;
        /// <summary>
        /// Highest allowed position. GetRange treats anything above it as empty, and AddRange
        /// clamps To to it.
        /// </summary>
        int fMaxValue;

        #region Search
        /// <summary>
		/// Gets the index where value is, or its negative complement if not found.
		/// </summary>
		private int FindPosInternal(int value)
        {
            // The miss result -(imin + 1) equals ~imin, where imin is the index at which a range
            // starting at value would be inserted.
            int imin = 0;
            int imax = fRanges.Count - 1;

            // continue searching while [imin,imax] is not empty
            while (imin <= imax)
            {
                // calculate the midpoint for roughly equal partition
                int imid = (imin + imax) / 2;
                int midVal = fRanges[imid].From;

                if (midVal < value)
                    imin = imid + 1;
                else if (midVal > value)
                    imax = imid - 1;
                else
                {
                    return imid;
                }
            }
            return -(imin + 1);  // key not found
        }

        /// <summary>
        /// Gets the range that contains the specified value.
        /// </summary>
        /// <param name="pos">Pos of the range in fRanges.</param>
        /// <returns>The range that contains value.</returns>
        internal T GetRange(int value, out int pos)
        {
            pos = 0;

            // Out-of-bounds values return default(T) with pos left at 0.
            if (value < 0 || value > fMaxValue) return default(T);

            pos = FindPosInternal(value);

            if (pos >= 0) //Found it!
                return fRanges[pos];

            // ~pos turns the miss back into the insertion index, and subtracting one gives the
            // last range starting before value. For example, with From values 0, 10 and 20 and
            // value 15, the search returns -3 and ~(-3) is 2, so pos is 1. The range from 10 is
            // returned only if its To is at least 15.
            pos = ~pos - 1; //The nearest one to the left of value.
            if (pos >= 0 && pos < fRanges.Count && fRanges[pos].From <= value && fRanges[pos].To >= value)
                return fRanges[pos];

            // On a miss, pos still names that left neighbour, or -1 when value comes before every
            // range. Callers use it as the point after which to insert.
            return default(T);
        }

        #endregion Search
        
        #region Modifications
        /// <summary>
        /// Writes newRange over its span, clamped to 0..fMaxValue, either merging it into an
        /// adjacent or containing range when CanMerge allows, or cutting existing ranges around it.
        /// For example, without merging, [0-9 A] plus [5-12 B] trims A to [0-4] and inserts B after
        /// it. [0-20 A] plus [5-9 B] splits A so that B sits between [0-4] and a piece starting at
        /// 10.
        /// </summary>
        internal void AddRange(T newRange)
        {
            if (newRange.From < 0) newRange.From=0;
            if (newRange.To > fMaxValue) newRange.To = fMaxValue;
            int pos;
            T PrevRange = GetRange(newRange.From, out pos);
            // A range that ends right before newRange.From is also a merge candidate, so touching
            // ranges such as [0-4] and [5-9] can join.
            if (pos >= 0 && fRanges[pos].To == newRange.From -1 && fRanges[pos].CanMerge(newRange))
                PrevRange = fRanges[pos];

            if (pos >= 1 && fRanges[pos - 1].To == newRange.From - 1 && fRanges[pos - 1].CanMerge(newRange))
            {
                pos--; PrevRange = fRanges[pos];
            }

            // When merging, newRange is replaced by the existing range, so the cleanup loop below
            // works on the object that is actually in the list.
            if (newRange.CanMerge(PrevRange))
            {
                PrevRange.To = Math.Max(PrevRange.To, newRange.To);
                newRange = PrevRange;
            }
            else
            {
                if (PrevRange != null)
                    ExtendRange(PrevRange, ref pos, newRange.From, newRange.To);

                pos++;
                fRanges.Insert(pos, newRange);
            }

            
            // Later ranges that the new one fully covers are dropped, and the first mergeable
            // touching range is absorbed. A partly covered range is trimmed to start at
            // newRange.To + 1, and the loop stops at the first range beginning beyond newRange.To
            // + 1.
            int nPos = pos + 1;
           
            while (nPos < fRanges.Count)
            {
                if (fRanges[nPos].To <= newRange.To)
                    fRanges.RemoveAt(nPos);
                else
                {
                    if (fRanges[nPos].From > newRange.To + 1)
                        break;
                    
                    if (fRanges[nPos].CanMerge(newRange))
                    {
                        newRange.To=fRanges[nPos].To;
                        fRanges.RemoveAt(nPos);
                        return;
                    }

                    fRanges[nPos].From = newRange.To + 1;
                    if (fRanges[nPos].To >= fRanges[nPos].From)
                        break;

                    fRanges.RemoveAt(nPos);
                    return;
                }

            }

        }

        internal T GetForRead(int row)
        {
            int pos;
            return GetRange(row, out pos);
        }

        internal T GetRangeAt(int index)
        {
            return fRanges[index];
        }

        internal void Clear()
        {
            fRanges.Clear();
        }

        /// <summary>
        /// Deletes positions index through index + count - 1 and moves later ranges left by count.
        /// Ranges whose To is fMaxValue - 1 or above keep their To. For example,
        /// [0-4],[5-9],[10-20] with RemoveAt(5, 5) drops [5-9] and shifts the last range to [5-15].
        /// </summary>
        internal void RemoveAt(int index, int count)
        {
            int end = index + count - 1;
            int pos;
            T prevrange = GetRange(index, out pos);
            if (prevrange != null)
                ExtendRange(prevrange, ref pos, index, end);

            int rCount = 0;
            // Because the list is sorted, the ranges lying wholly inside the deleted span come
            // first after pos, so counting them and removing them as one block is enough.
            for (int i = pos + 1; i < fRanges.Count; i++)
            {
                if (fRanges[i].To <= end)
                    rCount++;
                else
                {
                    if (fRanges[i].From <= fMaxValue)
                        fRanges[i].From -= count;
                    // A range that started inside the deleted span would land before index after
                    // the shift, so its start is pinned to index.
                    if (fRanges[i].From < index)
                        fRanges[i].From = index;
                    if (fRanges[i].To < fMaxValue - 1)
                        fRanges[i].To -= count;
                }
            }

            if (rCount > 0)
                fRanges.RemoveRange(pos + 1, rCount);

            // Deleting the span can make the ranges on either side touch, and they are joined when
            // CanMerge allows.
            if (pos >= 0 && pos+1 < fRanges.Count &&  fRanges[pos].To + 1 == fRanges[pos + 1].From && fRanges[pos].CanMerge(fRanges[pos + 1]))
            {
                fRanges[pos].To = fRanges[pos + 1].To;
                fRanges.RemoveAt(pos + 1);
            }


        }

        /// <summary>
        /// Removes index..end from prevrange, which must be the range at fRanges[pos] that holds
        /// index. There are four cases. If it spans past both ends, it is split and a new piece
        /// starting at end + 1 is inserted after it. If it starts at index, it is cut to begin at
        /// end + 1. If it starts before index and ends inside the span, it is cut to end at index -
        /// 1. If it lies inside the span, it is removed. In each case pos ends on the last range
        /// lying wholly before index, or on -1.
        /// </summary>
        private void ExtendRange(T prevrange, ref int pos, int index, int end)
        {
            if (prevrange.To > end)
            {
                //The prev range have to be split.
                if (prevrange.From < index)
                {
                    T newRange = (T)prevrange.AddChild();
                    newRange.From = end + 1;
                    fRanges.Insert(pos + 1, newRange);
                    prevrange.To = index - 1;
                    return; //Nothing else to do. Prev one will be right after.
                }
                else
                {
                    prevrange.From = end + 1;
                    pos--;
                }
            }
            else
            {
                if (prevrange.From < index)
                    prevrange.To = index - 1;
                else
                {
                    fRanges.RemoveAt(pos);
                    pos--;
                }
            }
        }

        /// <summary>
        /// Opens a gap of count positions at index. The range holding index is split so that the
        /// piece from index onward moves, then every range after pos has From and To raised by
        /// count. For example, with [0-9] and InsertAndClear(5, 3), [0-4] stays in place and the
        /// piece that started at 5 now starts at 8. A range starting exactly at index moves whole
        /// because pos steps back.
        /// </summary>
        internal void InsertAndClear(int index, int count)
        {
            int pos;
            T prevRange = GetRange(index, out pos);
            if (prevRange != null)
            {
                if (prevRange.From < index)
                {
                    T newRange = (T)prevRange.AddChild();
                    newRange.From = index;
                    fRanges.Insert(pos + 1, newRange);
                    prevRange.To = index - 1;
                }
                else
                    pos--;
            }

            for (int i = fRanges.Count - 1; i > pos; i--)
            {
                fRanges[i].From += count;
                fRanges[i].To += count;
            }
        }

        /// <summary>
        /// Removes every value in index..end without moving other positions, unlike RemoveAt.
        /// </summary>
        internal void Clear(int index, int end)
        {
            int pos;
            T prevrange = GetRange(index, out pos);
            if (prevrange != null)
                ExtendRange(prevrange, ref pos, index, end);

            int endRange = pos + 1;
            int rCount = 0;
            for (int i = endRange; i < fRanges.Count; i++)
            {
                if (fRanges[i].To > end)
                    break;
                rCount++;
            }

            if (rCount > 0)
                fRanges.RemoveRange(endRange, rCount);

            // Ranges after the cleared span are not shifted. Only the first of them is trimmed, if
            // it still starts at or before end.
            if (endRange >= fRanges.Count) return;
            T postRange = fRanges[endRange];
            if (postRange.From < end + 1)
                postRange.From = end + 1;

        }

        #endregion Modifications

        #region Shift
        /// <summary>
        /// Moves the value at source to the single position dest. Dest gets a one-position copy, or
        /// is cleared when source has no value, and source is then cleared. The source range is
        /// read before any edit. A dest outside 0..fMaxValue skips the write but still clears
        /// source.
        /// </summary>
        internal void ShiftOne(int source, int dest)
        {
            T t = GetForRead(source);
            if (dest >= 0 && dest <= fMaxValue)
            {
                if (t == null)
                {
                    Clear(dest, dest);
                }
                else
                {
                    T newRange = (T)t.AddChild();
                    newRange.From = dest;
                    newRange.To = dest;
                    AddRange(newRange);
                }
            }
            Clear(source, source);
        }

        /// <summary>
        /// Works like ShiftOne but copies instead of moving. The entry covering row is written to
        /// the single position value, or that position is cleared when row has no entry, and row
        /// keeps its entry. A value outside 0..fMaxValue changes nothing.
        /// </summary>
        internal void AddInt(int row, int value)
        {
            T t = GetForRead(row);
            if (value >= 0 && value <= fMaxValue)
            {
                if (t != null)
                {
                    T newRange = (T)t.AddChild();
                    newRange.From = value;
                    newRange.To = value;
                    AddRange(newRange);
                    return;
                }

                Clear(value, value);
            }
        }

        #endregion Shift
        #region INonSparse Members

        /// <summary>
        /// Counts ranges, not the positions they cover.
        /// </summary>
        internal int Count
        {
            get 
            {
                return fRanges.Count; 
            }
        }

        /// <summary>
        /// Appends a new T from AddChild for each range of fValues in order, without clearing this
        /// list first. The list stays sorted when it starts empty.
        /// </summary>
        internal void Assign(Tracks<T> fValues)
        {

            for (int i = 0; i < fValues.Count; i++)
                fRanges.Add((T)fValues.GetRangeAt(i).AddChild());
        }

        /// <summary>
        /// Visits fromRange..toRange in segments that follow range boundaries. A segment covered by
        /// an existing range gets a new T for just the overlap. A gap gets whatever noValueFunc
        /// returns for it, and a null result skips the gap. Each non-null result goes to apply and
        /// is then written back with AddRange. For example, with only [5-9] stored, ForEachRange(0,
        /// 12, ...) asks noValueFunc for 0-4, applies a copy for 5-9, then asks noValueFunc for
        /// 10-12.
        /// </summary>
        internal void ForEachRange(int fromRange, int toRange, Action<T> apply, Func<int, int, T> noValueFunc)
        {

            int pos;
            T prevrange = GetRange(fromRange, out pos);

            int r = fromRange;
            while (r <= toRange)
            {
                int rangeEnd;
                T newRange;
                if (prevrange == null)
                {
                    // A gap ends just before the next stored range, or at toRange if there is
                    // none.
                    if (pos + 1 < Count) rangeEnd = Math.Min(fRanges[pos + 1].From - 1, toRange);
                    else rangeEnd = toRange;

                    newRange = noValueFunc(r, rangeEnd);
                }
                else
                {
                    rangeEnd = Math.Min(prevrange.To, toRange);
                    newRange = (T)prevrange.AddChild();
                    newRange.From = r;
                    newRange.To = rangeEnd;
                }

               

                if (newRange != null)
                {
                    apply(newRange);
                    AddRange(newRange);
                    // AddRange may have inserted, merged or removed ranges, so pos is moved back
                    // onto the last range starting at or before r before the walk continues.
                    if (pos >= fRanges.Count)
                        pos = fRanges.Count - 1;

                    while (pos > 0 && fRanges[pos].From > r) { pos--; }
                    while (pos + 1 < fRanges.Count && fRanges[pos + 1].From <= r) { pos++; }
                }

                r = rangeEnd + 1;
                // The next stored range becomes current only once r has reached its From.
                // Otherwise the next segment is treated as a gap.
                if (pos + 1 < fRanges.Count && r >= fRanges[pos + 1].From) 
                {
                    prevrange = fRanges[++pos];
                }
                else
                    prevrange = null;
            }
        }

        #endregion
    }
}
