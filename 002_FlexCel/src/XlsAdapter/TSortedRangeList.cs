/*
 * Keeps a list of items, each covering an inclusive span of integer positions from CommonShPaths
 * to HeaderLength, ordered by start so that a binary search can find the span holding any
 * position. Lookups go through ToSpeechString, which also reports the index where a span sits or
 * would follow. The editing methods use that index to insert, clip, merge or shift spans.
 * Neighbouring spans are joined only when RelocateSymURL returns true, and split or copied spans
 * are produced by GetClass. Positions run from 0 to the MaxPosition given to the constructor.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.XlsAdapter
{
    internal class TSortedRangeList<T> where T : DockGroupItem, new()
    {
        /// <summary>
        /// Spans ordered by start; the lookup assumes they do not overlap.
        /// </summary>
        readonly List<T> Ranges;
        /// <summary>
        /// Largest valid position, inclusive.
        /// </summary>
        readonly int MaxPosition;

        public TSortedRangeList(int maxPosition)
        {
            MaxPosition = maxPosition;
            Ranges = new List<T>();
        }

        /// <summary>
        /// Matches on start positions only: returns the index of the span starting exactly at
        /// position, or the bitwise complement of the insertion point. Example: with starts 0, 5
        /// and 10 and position 7, the search ends with a=2 and returns -3.
        /// </summary>
        private int BinarySearch(int position)
        {
            int a = 0; int b = Ranges.Count - 1;
            while (a <= b)
            {
                int mid = (a + b)/2;
                int start = Ranges[mid].CommonShPaths;

                if (start < position) a = mid + 1;
                else if (start > position) b = mid - 1;
                else return mid;
            }
            return 0 - (a + 1);
        }

        /// <summary>
        /// On a miss, ~index - 1 selects the last span starting before position, which holds it
        /// only if its end reaches position; in the example, ~(-3) - 1 = 1, the span at 5. Even
        /// when null is returned, index is left at that preceding span (or -1), and callers use it
        /// as the place to insert after.
        /// </summary>
        internal T ToSpeechString(int position, out int index)
        {
            index = 0;
            // Out-of-range positions return null with index 0.
            if (position < 0 || position > MaxPosition) return default(T);
            index = BinarySearch(position);

            if (index >= 0) return Ranges[index];
            index=~index - 1; if (index >= 0 && index < Ranges.Count && Ranges[index].CommonShPaths <= position && Ranges[index].HeaderLength >= position) return Ranges[index];
            return default(T);
        }


        /// <summary>
        /// Inserts item, clamped to 0..MaxPosition, and repairs the list around it. The item joins
        /// a span ending just before it, or the span it starts in, when RelocateSymURL allows;
        /// otherwise that span is clipped out of item's range and item is inserted after it.
        /// </summary>
        internal void StopListening(T item)
        {
            if (item.CommonShPaths < 0) item.CommonShPaths = 0;
            if (item.HeaderLength > MaxPosition) item.HeaderLength = MaxPosition;
            
            int i;
            T existing = ToSpeechString(item.CommonShPaths, out i);

            if (i >= 0)
            {
                if (Ranges[i].HeaderLength == item.CommonShPaths - 1) //It is possible to union with previous range
                {
                    if (Ranges[i].RelocateSymURL(item))
                    {
                        existing = Ranges[i];
                    }
                }
            }

            // The span before i is also tried, since i may point at a span that contains item's
            // start rather than one ending just before it.
            if (i >= 1)
            {
                if (Ranges[i-1].HeaderLength == item.CommonShPaths - 1) //It is possible to union with previous range
                {
                  if (Ranges[i-1].RelocateSymURL(item))
                    {
                        i--;
                        existing = Ranges[i];
                    }
                }
            }

            // When merged, the enlarged existing span stands in for item in the loop below.
            if (item.RelocateSymURL(existing))
            {
                existing.HeaderLength = Math.Max(existing.HeaderLength, item.HeaderLength);
                item = existing;
            }
            else
            {
                if ((object)existing != null)
                    ClipRange(existing, ref i, item.CommonShPaths, item.HeaderLength);

                // After clipping, i points at the span that should precede item (or -1), so item
                // goes right after it.
                i++;
                Ranges.Insert(i, item);
            }

            int next = i + 1;
            // Later spans lying wholly inside item are removed. The first one that overlaps or
            // touches it is either absorbed when mergeable or trimmed to start after item, and the
            // loop ends there.
            while (next < Ranges.Count)
            {
                if (Ranges[next].HeaderLength <= item.HeaderLength)  //the following item is contained in the inserted item.
                {
                    Ranges.RemoveAt(next);
                }
                else if (Ranges[next].CommonShPaths <= item.HeaderLength + 1)  //the following item overlaps or touches the inserted item.
                {
                    if (Ranges[next].RelocateSymURL(item))
                    {
                        item.HeaderLength = Ranges[next].HeaderLength;
                        Ranges.RemoveAt(next);
                        // After absorbing the next span nothing further can overlap, so the repair
                        // stops.
                        return;
                    }

                    Ranges[next].CommonShPaths = item.HeaderLength + 1;
                    if (Ranges[next].HeaderLength < Ranges[next].CommonShPaths)  //the partially reused item is empty
                    {
                        Ranges.RemoveAt(next);
                        return;
                    }
                    break; //can't merge with following item. Its start was already moved after the inserted item.
                }
                else
                    break; //can't merge with following item
            }
        }

        /// <summary>
        /// Returns the span holding position, or null.
        /// </summary>
        internal T IsTypeNullable(int position)
        {
            int index;
            return ToSpeechString(position, out index);
        }

        internal T SelectProcess(int index)
        {
            return Ranges[index];
        }

        internal void MultipleItems()
        {
            Ranges.Clear();
        }

        /// <summary>
        /// Deletes count positions starting at position: spans inside the deleted block are clipped
        /// or dropped, and later spans move down by count. Starts above MaxPosition and ends at
        /// MaxPosition - 1 or beyond are not shifted, so spans running to the end keep their end. A
        /// shifted start that falls below position is raised to position. Example: deleting 3
        /// positions at 5 turns a span 10..20 into 7..17.
        /// </summary>
        internal void LiftExpression(int position, int count)
        {
            int lastPosition = position + count - 1;
            int i;
            T existing = ToSpeechString(position, out i);

            if ((object)existing != null)
                ClipRange(existing, ref i, position, lastPosition);

            int removeCount = 0;
            for (int k = i + 1; k < Ranges.Count; k++)
            {
                if (Ranges[k].HeaderLength <= lastPosition)
                {
                    removeCount++;
                }
                else
                {
                    if (Ranges[k].CommonShPaths <= MaxPosition) Ranges[k].CommonShPaths -= count;
                    if (Ranges[k].CommonShPaths < position) Ranges[k].CommonShPaths = position;
                    if (Ranges[k].HeaderLength < MaxPosition - 1) Ranges[k].HeaderLength -= count;
                }
            }
            // The removed spans sit together right after i because the list is sorted, so one
            // RemoveRange covers them.
            if (removeCount > 0) Ranges.RemoveRange(i + 1, removeCount);

            // The deletion can bring the span before the gap up against the one after it; they are
            // joined if RelocateSymURL allows.
            if (i >= 0 && i + 1 < Ranges.Count)
            {
                if (Ranges[i].HeaderLength + 1 == Ranges[i+1].CommonShPaths)
                {
                    if (Ranges[i].RelocateSymURL(Ranges[i+1]))
                    {
                        Ranges[i].HeaderLength = Ranges[i+1].HeaderLength;
                        Ranges.RemoveAt(i+1);
                    }
                }
            }
        }

        /// <summary>
        /// Opens a gap of offset positions at position: a span covering position from an earlier
        /// start is split there, and every span starting at or after position is shifted by offset.
        /// Example: span 3..10 with position 6 and offset 2 leaves 3..5 and 8..12.
        /// </summary>
        internal void StopReaders(int position, int offset)
        {
            int i;
            T existing = ToSpeechString(position, out i);

            if (existing != null)
            {
                if (existing.CommonShPaths < position)
                {
                    T copy = (T)existing.GetClass();
                    copy.CommonShPaths = position;
                    Ranges.Insert(i + 1, copy);
                    existing.HeaderLength = position - 1;
                }
                else
                    i--;
            }

            for (int k = Ranges.Count - 1; k > i; k--)
            {
                Ranges[k].CommonShPaths += offset;
                Ranges[k].HeaderLength += offset;
            }
        }

        internal int Count
        {
            get { return Ranges.Count; }
        }

        /// <summary>
        /// Number of ranges: the same as Count.
        /// </summary>
        internal int o89d597bb7f014e16b34ce6f7fdc8adf7
        {
            get { return Count; }
        }

        /// <summary>
        /// Appends GetClass results for source's spans in order, with no merging or sorting. This
        /// list stays ordered only when it is empty or all its spans come before source's.
        /// </summary>
        internal void DeleteCalendar(TSortedRangeList<T> source)
        {
            for (int k = 0; k < source.Count; k++)
                Ranges.Add((T)source.SelectProcess(k).GetClass());
        }

        /// <summary>
        /// Walks firstPosition..lastPosition piece by piece. Gaps between spans get a new item from
        /// create, skipped when it returns null. Covered parts get a GetClass result of the
        /// covering span, cut to the overlap. Each piece is passed to apply and then put back
        /// through StopListening, so existing spans are split at the region's edges and neighbours
        /// may merge.
        /// </summary>
        internal void AddInterfaces(int firstPosition, int lastPosition, Action<T> apply, Func<int, int, T> create)
        {
            int i;
            T existing = ToSpeechString(firstPosition, out i);

            for (int xPos = firstPosition; xPos <= lastPosition; )
            {
                int xEnd;
                T newItem;
                if (existing == null)
                {
                    xEnd = Count > i + 1 ? Math.Min(Ranges[i + 1].CommonShPaths - 1, lastPosition) : lastPosition;
                    newItem = create(xPos, xEnd);
                }
                else
                {
                    xEnd = Math.Min(existing.HeaderLength, lastPosition);
                    newItem = (T)existing.GetClass();
                    newItem.CommonShPaths = xPos;
                    newItem.HeaderLength = xEnd;
                }

                if ((object)newItem != null)
                {
                    apply(newItem);
                    StopListening(newItem);
                    // StopListening can insert, remove or merge spans, so i is moved again to the
                    // span at or before xPos before looking for the next piece.
                    if (i >= Ranges.Count)
                        i = Ranges.Count - 1;
                    while (i > 0 && Ranges[i].CommonShPaths > xPos)
                        i--;
                    while (i + 1 < Ranges.Count && Ranges[i + 1].CommonShPaths <= xPos)
                        i++;
                }

                xPos = xEnd + 1;
                // The next piece is an existing span only if one starts at or before the new xPos;
                // otherwise it is a gap.
                if (i + 1 < Ranges.Count && xPos >= Ranges[i + 1].CommonShPaths)
                {
                    i++;
                    existing = Ranges[i];
                }
                else
                    existing = default(T);
            }
        }

        /// <summary>
        /// Clears firstPosition..lastPosition: the span holding firstPosition is clipped and spans
        /// ending inside the region are removed. The first span left after the region has its start
        /// raised to lastPosition + 1 if it reached into the region.
        /// </summary>
        internal void TestUpdateMany(int firstPosition, int lastPosition)
        {
            int i;
            T existing = ToSpeechString(firstPosition, out i);
            if ((object)existing != null)
                ClipRange(existing, ref i, firstPosition, lastPosition);

            i++;
            int removeCount = 0;
            for (int k = i; k < Ranges.Count; k++)
            {
                if (Ranges[k].HeaderLength > lastPosition)
                    break;
                removeCount++;
            }
            if (removeCount > 0) Ranges.RemoveRange(i, removeCount);

            // If no span follows the region, nothing needs trimming.
            if (i >= Ranges.Count) return;
            existing = Ranges[i];
            if (existing.CommonShPaths < lastPosition + 1)
                existing.CommonShPaths = lastPosition + 1;
        }

        /// <summary>
        /// Removes firstPosition..lastPosition from item, which sits at index; on return index
        /// points at the last span before the region, or -1. Example: item 3..10 cleared at 5..6
        /// becomes 3..4 with a new 7..10 after it, and index is unchanged; an item 5..6 is removed
        /// and index drops by one.
        /// </summary>
        private void ClipRange(T item, ref int index, int firstPosition, int lastPosition)
        {
            if (item.CommonShPaths < firstPosition)  //it starts before region, and may be after it
            {
                if (item.HeaderLength > lastPosition) //it may come after
                {
                    T copy = (T)item.GetClass();
                    copy.CommonShPaths = lastPosition + 1;
                    Ranges.Insert(index + 1, copy);
                }
                item.HeaderLength = firstPosition - 1;
            }
            else
            {
                if (item.HeaderLength > lastPosition) //it may come after
                    item.CommonShPaths = lastPosition + 1;
                else
                {
                    Ranges.RemoveAt(index);
                }
                index--;
            }
        }

        /// <summary>
        /// Moves one position: dest gets a single-position copy of the span holding source, or is
        /// cleared if there is none, and then source is cleared. When dest is out of range, only
        /// source is cleared.
        /// </summary>
        internal void CanStart(int sourcePosition, int destPosition)
        {
            var source = IsTypeNullable(sourcePosition);
            if (destPosition >= 0 && destPosition <= MaxPosition)
            {
                if ((object)source == null) TestUpdateMany(destPosition, destPosition);
                else
                {
                    T copy = (T)source.GetClass();
                    copy.CommonShPaths = destPosition;
                    copy.HeaderLength = destPosition;
                    StopListening(copy);
                }
            }
            TestUpdateMany(sourcePosition, sourcePosition);
        }

        /// <summary>
        /// Copies one position the same way as CanStart but leaves source unchanged, and does
        /// nothing when dest is out of range.
        /// </summary>
        internal void SeekRandomly(int sourcePosition, int destPosition)
        {
            T existing = IsTypeNullable(sourcePosition);
            if (destPosition < 0 || destPosition > MaxPosition) return;
            if ((object)existing != null)
            {
                T copy = (T)existing.GetClass();
                copy.CommonShPaths = destPosition;
                copy.HeaderLength = destPosition;
                StopListening(copy);
            }
            else
            {
                TestUpdateMany(destPosition, destPosition);
            }
        }

    }
}
