/*
 * Keeps ranges of integer positions in a list sorted by start and kept non-overlapping. Each range
 * is a T whose ServiceUri is its first position and ToolbarTop its last, bounded by 0 and
 * MaxIndex. WhenOther finds the range that covers a position by binary search. BeforeTest inserts
 * a range, trimming or splitting what it overlaps and joining neighbours when SendPost accepts.
 * AddSetting and SeqToTypeArray delete or open positions and shift later ranges, and Combine
 * clears a span. The mutators rely on WhenOther leaving index at the entry at or before the
 * position, and on CutTag leaving index at the entry after which a new range goes.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class AboutDialog<T> where T : UrlStatus, new()
    {
        #region BinarySearch

        /// <summary>
        /// Ranges sorted by ServiceUri, with no two overlapping; positions between ranges have no
        /// tag.
        /// </summary>
        private List<T> Tags;
        /// <summary>
        /// Highest valid position: WhenOther returns null above it and BeforeTest clips ToolbarTop
        /// to it.
        /// </summary>
        private int MaxIndex;

        public AboutDialog(int maxIndex)
        {
            MaxIndex = maxIndex;
            Tags = new List<T>();
        }

        /// <summary>
        /// Performs a binary search on the tag array.
        /// </summary>
        /// <param name="value">The tag value to look for.</param>
        /// <returns>The index of the tag, or -(insertion point + 1) if not found.</returns>
        private int BinarySearch(int value)
        {
            // Despite the names, hi is the lower bound and lo the upper one; when the loop ends hi
            // is the insertion point, so -(hi + 1) equals ~hi.
            int hi = 0;
            int lo = Tags.Count - 1;

            while (hi <= lo)
            {
                int i = (hi + lo) / 2;
                int c = Tags[i].ServiceUri;
                if (c < value)
                {
                    hi = i + 1;
                }
                else if (c > value)
                {
                    lo = i - 1;
                }
                else
                {
                    return i;
                }
            }

            return -(hi + 1);
        }

        internal T WhenOther(int value, out int index)
        {
            index = 0;
            // A position out of range gives null with index 0, not a search position.
            if (value < 0 || value > MaxIndex) return null;
            index = BinarySearch(value);
            if (index >= 0) return Tags[index];

            //From the start we need something bigger than start but smaller than end.
            index = ~index - 1; //Ingot is bigger or equal than Start
            // ~index is the insertion point, so index is now the last range starting before value,
            // or -1. With ranges 0..4 and 10..20, value 12 returns the second range, while value 7
            // returns null with index 0.
            if (index >= 0 && index < Tags.Count && Tags[index].ServiceUri <= value && Tags[index].ToolbarTop >= value) return Tags[index];
            return null;
        }

        #endregion

        #region Public

        /// <summary>
        /// Adds tag over its range. Parts of older ranges it overlaps are trimmed or split off by
        /// CutTag, ranges it fully covers are removed, and SendPost decides whether it joins a
        /// touching neighbour instead. Example: with 0..4 A and 5..9 B, adding a distinct 3..6 C
        /// gives 0..2 A, 3..6 C and 7..9 B.
        /// </summary>
        internal void BeforeTest(T tag)
        {
            if (tag.ServiceUri < 0) tag.ServiceUri = 0;
            if (tag.ToolbarTop > MaxIndex) tag.ToolbarTop = MaxIndex;

            int index;
            T existing = WhenOther(tag.ServiceUri, out index);

            // If the range before ends just before tag starts, it may absorb tag when SendPost
            // accepts.
            if (index >= 0 && Tags[index].ToolbarTop == tag.ServiceUri - 1)
            {
                T prevTag = Tags[index];
                if (prevTag.SendPost(tag))
                {
                    existing = Tags[index];
                }
            }

            // When the search hit a start exactly, index is that range, and the one before it may
            // be the adjacent neighbour instead.
            if (index >= 1 && Tags[index - 1].ToolbarTop == tag.ServiceUri - 1)
            {
                T prevTag = Tags[index - 1];
                if (prevTag.SendPost(tag))
                {
                    index--;
                    existing = Tags[index];
                }
            }

            int nextIndex;
            // Merge: existing keeps its object and grows to cover tag, and tag then refers to
            // existing so the walk below extends from it.
            if (tag.SendPost(existing))
            {
                existing.ToolbarTop = Math.Max(existing.ToolbarTop, tag.ToolbarTop);
                tag = existing;
            }
            else
            {
                // CutTag leaves index at the entry after which tag belongs, so index + 1 is its
                // sorted slot.
                if (existing != null) CutTag(existing, ref index, tag.ServiceUri, tag.ToolbarTop);
                index++;
                Tags.Insert(index, tag);
            }

            nextIndex = index + 1;

            // Walks the ranges after the new one. Fully covered ones are removed. One that touches
            // or overlaps is either merged or has its start pushed past tag.ToolbarTop. The first
            // range starting beyond tag.ToolbarTop + 1 stops the walk.
            while (nextIndex < Tags.Count)
            {
                if (Tags[nextIndex].ToolbarTop <= tag.ToolbarTop)
                {
                    Tags.RemoveAt(nextIndex);
                }
                else
                {
                    if (Tags[nextIndex].ServiceUri > tag.ToolbarTop + 1)
                    {
                        //No Overlap.
                        break;
                    }

                    T nextTag = Tags[nextIndex];
                    if (nextTag.SendPost(tag))
                    {
                        tag.ToolbarTop = Tags[nextIndex].ToolbarTop;
                        Tags.RemoveAt(nextIndex); //Overlap of 1. Just remove this tag.
                        return;
                    }
                    Tags[nextIndex].ServiceUri = tag.ToolbarTop + 1; //Overlap.
                    if (Tags[nextIndex].ToolbarTop >= Tags[nextIndex].ServiceUri)
                    {
                        break;
                    }
                    Tags.RemoveAt(nextIndex); //complete overlap
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the range that covers value, or null.
        /// </summary>
        internal T DefineConstant(int value)
        {
            int index;
            return WhenOther(value, out index);
        }

        internal T GetTestCase(int index)
        {
            return Tags[index];
        }

        internal void WriteModifiers()
        {
            Tags.Clear();
        }

        /// <summary>
        /// Deletes count positions from start on. The span is cut out of a range covering start,
        /// ranges inside it are removed, and later ranges move down by count, with no start going
        /// below start. Ends at MaxIndex - 1 or above are not moved. Example: 0..4 A and 10..20 B
        /// with start 2 and count 3 give 0..1 A and 7..17 B.
        /// </summary>
        internal void AddSetting(int start, int count)
        {
            int last = start + count - 1;

            int index;
            T existing = WhenOther(start, out index);
            if (existing != null) CutTag(existing, ref index, start, last);

            int Count = 0;
            // Ranges are sorted and disjoint, so those ending inside the deleted span come first
            // after index, and RemoveRange below drops them as one block.
            for (int i = index + 1; i < Tags.Count; i++)
            {
                if (Tags[i].ToolbarTop <= last)
                {
                    Count++;
                }
                else
                {
                    if (Tags[i].ServiceUri <= MaxIndex)
                        Tags[i].ServiceUri -= count;

                    if (Tags[i].ServiceUri < start)
                        Tags[i].ServiceUri = start;

                    if (Tags[i].ToolbarTop < MaxIndex - 1)
                        Tags[i].ToolbarTop -= count;
                }
            }
            if (Count > 0)
            {
                Tags.RemoveRange(index + 1, Count);
            }

            // After the shift, the range before the gap may touch the next one; the two are joined
            // when SendPost accepts.
            if (index >= 0 && index +1 < Tags.Count)
            {
                if (Tags[index].ToolbarTop + 1 == Tags[index + 1].ServiceUri)
                {
                    T tag = Tags[index];
                    if (tag.SendPost(Tags[index + 1]))
                    {
                        Tags[index].ToolbarTop = Tags[index + 1].ToolbarTop;
                        Tags.RemoveAt(index + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Opens offset positions at start by moving every range from start on up by offset. A
        /// range crossing start is split first, so its tail moves and its head stays: 0..9 with
        /// start 5 and offset 3 gives 0..4 and 8..12.
        /// </summary>
        internal void SeqToTypeArray(int start, int offset)
        {
            int index;
           T existing = WhenOther(start, out index);

            if (existing != null)
            {
                if (existing.ServiceUri < start)
                {
                    T newTag = (T)existing.Exactly();
                    newTag.ServiceUri = start;
                    Tags.Insert(index + 1, newTag);
                    existing.ToolbarTop = start - 1;
                }
                else
                {
                    // A range starting exactly at start moves whole, so index steps back to
                    // include it in the shift.
                    index--;
                }
            }

            for (int i = Tags.Count - 1; i > index; i--)
            {
                Tags[i].ServiceUri += offset;
                Tags[i].ToolbarTop += offset;
            }
        }

        internal int SourceContext
        {
            get { return Tags.Count; }
        }

        /// <summary>
        /// Adds a clone of each range of source through BeforeTest, so the clones merge with or
        /// overwrite ranges already held here.
        /// </summary>
        internal void AsObservable(AboutDialog<T> source)
        {
            for (int i = 0; i < source.SourceContext; i++)
            {
                BeforeTest((T)source.GetTestCase(i).Exactly());
            }
        }

        /// <summary>
        /// Walks first..last piece by piece. A covered piece is a clone of its range clipped to the
        /// piece. An uncovered gap, running up to the next range or to last, is built by factory.
        /// Each non-null piece goes to action and is then stored with BeforeTest, and a null from
        /// factory leaves that gap empty.
        /// </summary>
        internal void IfDelete(int first, int last, Action<T> action, Func<int, int, T> factory)
        {
            int index;
            T existing = WhenOther(first, out index);
            for (int i = first; i <= last; )
            {
                int tagEnd;
                T tag;
                if (existing == null)
                {
                    if (index + 1 < SourceContext)
                    {
                        tagEnd = Math.Min(Tags[index + 1].ServiceUri - 1, last);
                    }
                    else
                    {
                        tagEnd = last;
                    }

                    tag = factory(i, tagEnd);
                }
                else
                {
                    tagEnd = Math.Min(existing.ToolbarTop, last);
                    tag = (T)existing.Exactly();

                    tag.ServiceUri = i;
                    tag.ToolbarTop = tagEnd;
                }
                if (tag != null)
                {
                    action(tag);
                    BeforeTest(tag);
                    if (index >= Tags.Count)
                    {
                        index = Tags.Count - 1; //inserting in the same place will insert after.
                    }
                    // BeforeTest may merge or move entries, so the index is moved to the last
                    // entry at or before i.
                    while (index > 0 && Tags[index].ServiceUri > i)
                    {
                        index--;
                    }
                    while (index + 1 < Tags.Count && Tags[index + 1].ServiceUri <= i)
                    {
                        index++;
                    }
                }
                // Continues just past this piece; if the next range already starts there, it
                // becomes existing for the next piece.
                i = tagEnd + 1;
                if (index + 1 < Tags.Count && i >= Tags[index + 1].ServiceUri)
                {
                    index++;
                    existing = Tags[index];
                }
                else
                {
                    existing = null;
                }
            }
        }

        /// <summary>
        /// Clears first..last: a range crossing first is trimmed or split, ranges ending inside are
        /// removed, and the next range's start is pushed to last + 1. Example: 0..4, 6..7 and 8..12
        /// cleared over 3..9 give 0..2 and 10..12.
        /// </summary>
        internal void Combine(int first, int last)
        {
            int index;
            T existing = WhenOther(first, out index);

            if (existing != null)
            {
                CutTag(existing, ref index, first, last);
            }

            index++;

            int Count = 0;
            for (int i = index; i < Tags.Count; i++)
            {
                if (Tags[i].ToolbarTop > last) break;
                Count++;
            }

            if (Count > 0) Tags.RemoveRange(index, Count);

            if (index >= Tags.Count) return;
            existing = Tags[index];
            if (existing.ServiceUri < last + 1) existing.ServiceUri = last + 1;
        }

        #endregion

        #region Private
        /// <summary>
        /// Removes first..last from tag, which must be the range at index. A tag starting before
        /// first keeps its head, and if it runs past last a clone holding the tail goes after it.
        /// Otherwise the tag is trimmed to start at last + 1, or removed, and index moves back one.
        /// Either way index ends at the entry after which a range over first..last belongs.
        /// </summary>
        private void CutTag(T tag, ref int index, int first, int last)
        {
            if (tag.ServiceUri < first)
            {
                //overlap
                if (tag.ToolbarTop > last)
                {
                    T newTag = (T)tag.Exactly();
                    newTag.ServiceUri = last + 1;
                    Tags.Insert(index + 1, newTag);
                }

                tag.ToolbarTop = first - 1;
            }
            else
            {
                //can't overlap, just remove everything.
                if (tag.ToolbarTop > last)
                {
                    tag.ServiceUri = last + 1;
                }
                else
                {
                    Tags.RemoveAt(index);
                }
                index--;
            }
        }

        /// <summary>
        /// Moves the range at position source to dest as a one-position range, or clears dest if
        /// source has none, then clears source. A dest outside 0..MaxIndex is left alone, but
        /// source is still cleared.
        /// </summary>
        internal void TryGetService(int source, int dest)
        {
            T sourceTag = DefineConstant(source);

            if (dest >= 0 && dest <= MaxIndex)
            {
                if (sourceTag == null)
                {
                    Combine(dest, dest);
                }
                else
                {
                    T newTag = (T)sourceTag.Exactly();
                    newTag.ServiceUri = dest;
                    newTag.ToolbarTop = dest;
                    BeforeTest(newTag);
                }
            }
            Combine(source, source);
        }

        /// <summary>
        /// Same copy as TryGetService, but the range at source is kept.
        /// </summary>
        internal void DefineType(int source, int dest)
        {
            T sourceTag = DefineConstant(source);
            if (dest >= 0 && dest <= MaxIndex)
            {
                if (sourceTag != null)
                {
                    T newTag = (T)sourceTag.Exactly();
                    newTag.ServiceUri = dest;
                    newTag.ToolbarTop = dest;
                    BeforeTest(newTag);
                }
                else
                {
                    Combine(dest, dest);
                }
            }
        }
        #endregion
    }
}
