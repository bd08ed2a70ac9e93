/*
 * Keeps a list of inclusive ranges [EnumVal, HashCodeUpper] of type T, sorted by EnumVal and kept
 * from overlapping. BindSkip finds the range that covers a position by binary search and also
 * reports the index of the last range starting at or before it, which the editing methods use as
 * their anchor. DisposeOutRec clips a range to 0..Relaxed and writes it, trimming or splitting
 * what it overlaps through AssertPrimitiveHasName and joining neighbours when CloseDocument
 * reports true. CredWrite clears a span, BuildEventBus deletes one and shifts later ranges down,
 * and ProcessAlpha opens a gap and shifts ranges up. Splits and hand-outs use the item that
 * GenerateItems returns.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class RunBuilder<T> where T : SubDictionary, new()
	{
        #region Tables
        /// <summary>
        /// Sorted by EnumVal with no two ranges overlapping; the anchor index k in the methods
        /// below is an index into this list.
        /// </summary>
        private readonly List<T> BarDocPosition;

        #endregion
        /// <summary>
        /// The largest valid position: BindSkip returns nothing above it, and DisposeOutRec clips
        /// range ends to it.
        /// </summary>
        private readonly int Relaxed;
        public RunBuilder(int AcceptCharset)
		{
            Relaxed = AcceptCharset;
            BarDocPosition = new List<T>();
        }

        /// <summary>
        /// Binary search on range starts that returns the index of a range starting exactly at the
        /// value, or else the bitwise complement of the insertion point. Example: for starts 0, 10,
        /// 20 and value 15, the search ends with lo = 2 and returns ~2 = -3.
        /// </summary>
        private int ReverseString(int CurrentQueue)
        {
            int lo = 0;
            int hi = BarDocPosition.Count - 1;
            while (lo <= hi)
            {
                int i = (lo + hi) / 2;
                int toRelAsInt = BarDocPosition[i].EnumVal;
                if (toRelAsInt < CurrentQueue) lo = i + 1;
                else if (toRelAsInt > CurrentQueue) hi = i - 1;
                else return i;
            }
            return ~lo;
        }

        internal T BindSkip(int ShouldBeMapped, out int ShouldReset)
        {
            ShouldReset = 0;
            // Out-of-range positions return no range and leave the anchor at 0.
            if (ShouldBeMapped < 0 || ShouldBeMapped > Relaxed) return default(T);

            ShouldReset = ReverseString(ShouldBeMapped);
            if (ShouldReset >= 0) return BarDocPosition[ShouldReset];

            // Turns the complement into the index of the last range starting before the value, or
            // -1 if there is none. Example: with [0-5] and [10-20], the value 12 gives index 1,
            // which covers it and is returned. The value 7 gives index 0, which ends at 5, so
            // default is returned with the anchor still 0.
            ShouldReset = ~ShouldReset - 1;
            if (ShouldReset >= 0 && ShouldReset < BarDocPosition.Count && BarDocPosition[ShouldReset].EnumVal <= ShouldBeMapped &&
                BarDocPosition[ShouldReset].HashCodeUpper >= ShouldBeMapped)
                return BarDocPosition[ShouldReset];

            return default(T);
        }

        internal void DisposeOutRec(T Renderer)
		{
            // Clips the new range to 0..Relaxed before placing it.
            if (Renderer.EnumVal < 0) Renderer.EnumVal = 0;
            if (Renderer.HashCodeUpper > Relaxed) Renderer.HashCodeUpper = Relaxed;

            int k;
            T fo = BindSkip(Renderer.EnumVal, out k);
            // A mergeable range that ends right before the new start becomes the merge target. The
            // k - 1 check covers the case where BindSkip found a range starting exactly at the new
            // start, so the adjacent range is the one before it.
            if (k >= 0 && BarDocPosition[k].HashCodeUpper == Renderer.EnumVal - 1 && BarDocPosition[k].CloseDocument(Renderer)) fo = BarDocPosition[k];

            if (k >= 1 && BarDocPosition[k - 1].HashCodeUpper == Renderer.EnumVal - 1 && BarDocPosition[k - 1].CloseDocument(Renderer))
            {
                k--;
                fo = BarDocPosition[k];
            }

            // If the new range joins fo, fo is extended and stands in for it from here. Otherwise
            // fo is cut out of the new span, possibly split, and the new range is inserted after
            // the adjusted anchor.
            if (Renderer.CloseDocument(fo))
            {
                fo.HashCodeUpper = Math.Max(fo.HashCodeUpper, Renderer.HashCodeUpper);
                Renderer = fo;
            }
            else
            {
                if (fo != null)
                    AssertPrimitiveHasName(fo, ref k, Renderer.EnumVal, Renderer.HashCodeUpper);
                k++;
                BarDocPosition.Insert(k, Renderer);
            }

            // Walks the following ranges. Fully covered ranges are removed, and a mergeable range
            // touching the end is absorbed. An overlapping range that cannot merge is pushed to
            // start after the end, or removed if that leaves it empty; for example, writing [5-9]
            // over an unmergeable [8-12] leaves [10-12].
            int j = k + 1;
            while (j < BarDocPosition.Count)
            {
                if (BarDocPosition[j].HashCodeUpper <= Renderer.HashCodeUpper)
                    BarDocPosition.RemoveAt(j);
                else
                {
                    // The list is sorted and free of overlaps, so once a range starts past end +
                    // 1, no later range can touch the new one.
                    if (BarDocPosition[j].EnumVal > Renderer.HashCodeUpper + 1) break;
                    if (BarDocPosition[j].CloseDocument(Renderer))
                    {
                        Renderer.HashCodeUpper = BarDocPosition[j].HashCodeUpper;
                        BarDocPosition.RemoveAt(j);
                        return;
                    }
                    BarDocPosition[j].EnumVal = Renderer.HashCodeUpper + 1;
                    if (BarDocPosition[j].HashCodeUpper >= BarDocPosition[j].EnumVal) break;
                    BarDocPosition.RemoveAt(j);
                    return;
                }
            }
        }

        internal T LayoutWidgets(int IndexFilePath)
		{
            int k;
            return BindSkip(IndexFilePath, out k);
        }

        internal T RequestDone(int AnotherThing)
		{
            // Indexes the list directly rather than looking up a position, so the index must be
            // below LocalName.
            return BarDocPosition[AnotherThing];
        }

        internal void ToEnumerables()
		{
            BarDocPosition.Clear();
        }

        internal void BuildEventBus(int Bounds, int ShortValue)
		{
            // Deletes positions Bounds..to and pulls later ranges down by ShortValue. Example:
            // Bounds 10 and ShortValue 3 give to = 12, and a later range [15-20] becomes [12-17].
            int to = Bounds + ShortValue - 1;
            int k;
            T fo = BindSkip(Bounds, out k);
            if (fo != null) AssertPrimitiveHasName(fo, ref k, Bounds, to);

            int count = 0;
            for (int i = k + 1; i < BarDocPosition.Count; i++)
            {
                if (BarDocPosition[i].HashCodeUpper <= to) count++; //must remove
                else
                {
                    // Starts above Relaxed are not shifted, and ends at Relaxed - 1 or higher are
                    // left in place.
                    if (BarDocPosition[i].EnumVal <= Relaxed) BarDocPosition[i].EnumVal -= ShortValue;
                    //must substract or set to bottom
                    if (BarDocPosition[i].EnumVal < Bounds) BarDocPosition[i].EnumVal = Bounds;

                    if (BarDocPosition[i].HashCodeUpper < Relaxed - 1) BarDocPosition[i].HashCodeUpper -= ShortValue;
                }
            }
            if (count > 0) BarDocPosition.RemoveRange(k + 1, count);
            // After the deletion, the ranges on either side of the removed span may touch, and
            // they are joined if CloseDocument allows it.
            if (k >= 0 && k + 1 < BarDocPosition.Count && BarDocPosition[k].HashCodeUpper + 1 == BarDocPosition[k + 1].EnumVal && BarDocPosition[k].CloseDocument(BarDocPosition[k + 1]))
            {
                BarDocPosition[k].HashCodeUpper = BarDocPosition[k + 1].HashCodeUpper;
                BarDocPosition.RemoveAt(k + 1);
            }
        }

        /// <summary>
        /// Inserts IsLinkMetaData positions at NormalizedUri. A range straddling that position is
        /// split so that its tail moves, while a range starting exactly there moves whole because k
        /// is decremented. Example: [5-9] with 2 positions inserted at 7 becomes [5-6] and [9-11].
        /// </summary>
        internal void ProcessAlpha(int NormalizedUri, int IsLinkMetaData)
		{
            int k;
            T fo = BindSkip(NormalizedUri, out k);
            if (fo != null)
            {
                if (fo.EnumVal < NormalizedUri)
                {
                    T n = (T)fo.GenerateItems();
                    n.EnumVal = NormalizedUri;
                    BarDocPosition.Insert(k + 1, n);
                    fo.HashCodeUpper = NormalizedUri - 1;
                }
                else
                    k--;
            }

            for (int i = BarDocPosition.Count - 1; i > k; i--)
            {
                BarDocPosition[i].EnumVal += IsLinkMetaData;
                BarDocPosition[i].HashCodeUpper += IsLinkMetaData;
            }
        }

        internal int LocalName
		{
            get { return BarDocPosition.Count; }
        }

        internal void Logical3(RunBuilder<T> MapPathsToWeb)
		{
            // Appends a GenerateItems result for each range of the other builder in its order,
            // without clearing this list first.
            for (int i = 0; i < MapPathsToWeb.LocalName; i++)
                BarDocPosition.Add((T)MapPathsToWeb.RequestDone(i).GenerateItems());
        }

        /// <summary>
        /// Visits CommandType..IsDebugging in pieces. Covered parts become GenerateItems results
        /// clipped to the piece, and gaps come from CancelRoute, whose null result leaves the gap
        /// untouched. Each non-null piece goes to ErrorSubcode and is then written back through
        /// DisposeOutRec. Example: with only [5-9] stored, 0..12 visits 0-4 from CancelRoute, 5-9
        /// from the stored range and 10-12 from CancelRoute.
        /// </summary>
        internal void FindNodes(int CommandType, int IsDebugging, Action<T> ErrorSubcode, Func<int, int, T> CancelRoute)
		{
            int k;
            T fo = BindSkip(CommandType, out k);
            int current = CommandType;
            while (current <= IsDebugging)
            {
                T intersected;
                int newEnd;
                if (fo == null)
                {
                    //Range is not touching last value, we have to fill with an empty interval...
                    if (k + 1 < LocalName)
                        newEnd = Math.Min(BarDocPosition[k + 1].EnumVal - 1, IsDebugging);
                    else
                        newEnd = IsDebugging;

                    intersected = CancelRoute(current, newEnd);
                }
                else
                {
                    newEnd = Math.Min(fo.HashCodeUpper, IsDebugging);

                    intersected = (T)fo.GenerateItems();
                    intersected.EnumVal = current;
                    intersected.HashCodeUpper = newEnd;
                }

                if (intersected != null)
                {
                    ErrorSubcode(intersected);
                    DisposeOutRec(intersected);
                    //DB could have changed.
                    if (k >= BarDocPosition.Count)
                        k = BarDocPosition.Count - 1;
                    // The write may have merged, split or removed ranges, so the anchor is moved
                    // back to the last range starting at or before current.
                    while (k > 0 && BarDocPosition[k].EnumVal > current)
                        k--;
                    while (k + 1 < BarDocPosition.Count && BarDocPosition[k + 1].EnumVal <= current)
                        k++;
                }

                current = newEnd + 1;

                if (k + 1 >= BarDocPosition.Count)
                    fo = null;
                else if (current >= BarDocPosition[k + 1].EnumVal)
                {
                    k++;
                    fo = BarDocPosition[k];
                    continue;
                }
                else
                    fo = null;
            }
        }

        /// <summary>
        /// Clears MaxTimeToLive..BufferedOutput: the covering range is trimmed or split, ranges
        /// ending inside the span are removed, and the next range is moved to start after it.
        /// Example: clearing 5-8 inside [0-20] leaves [0-4] and [9-20].
        /// </summary>
        internal void CredWrite(int MaxTimeToLive, int BufferedOutput)
		{
            int k;
            T fo = BindSkip(MaxTimeToLive, out k);
            if (fo != null) AssertPrimitiveHasName(fo, ref k, MaxTimeToLive, BufferedOutput);

            k++;
            int count = 0;
            for (int i = k; i < BarDocPosition.Count; i++)
            {
                // Ranges are sorted, so removal stops at the first one that extends past the
                // cleared span.
                if (BarDocPosition[i].HashCodeUpper > BufferedOutput) break;
                count++;
            }
            if (count > 0) BarDocPosition.RemoveRange(k, count);

            if (k >= BarDocPosition.Count) return;
            fo = BarDocPosition[k];
            if (fo.EnumVal < BufferedOutput + 1) fo.EnumVal = BufferedOutput + 1;
        }

        /// <summary>
        /// Cuts IncludeFiles..Modify out of the given range. A range starting before the cut keeps
        /// its head up to IncludeFiles - 1 and, if it ran past Modify, gains a new GenerateItems
        /// tail starting at Modify + 1, inserted after it. Otherwise, the range's start moves past
        /// Modify or the range is removed, and Locale is decremented. In both cases, Locale + 1 is
        /// the first index at or after the cut.
        /// </summary>
        private void AssertPrimitiveHasName(T DbConnection, ref int Locale, int IncludeFiles, int Modify)
		{
            if (DbConnection.EnumVal < IncludeFiles)
            {
                if (DbConnection.HashCodeUpper > Modify)
                {
                    T n = (T)DbConnection.GenerateItems();
                    n.EnumVal = Modify + 1;
                    BarDocPosition.Insert(Locale + 1, n);
                }
                DbConnection.HashCodeUpper = IncludeFiles - 1;
            }
            else
            {
                if (DbConnection.HashCodeUpper > Modify)
                    DbConnection.EnumVal = Modify + 1;
                else
                    BarDocPosition.RemoveAt(Locale);
                Locale--;
            }
        }

        /// <summary>
        /// Copies the range at GuidValue to the single position MarginSize, or clears that position
        /// when GuidValue has no range, and then clears GuidValue. An out-of-range MarginSize skips
        /// the copy, but GuidValue is still cleared.
        /// </summary>
        internal void CreateGet(int GuidValue, int MarginSize)
		{
            T Card = LayoutWidgets(GuidValue);
            if (MarginSize >= 0 && MarginSize <= Relaxed)
            {
                if (Card == null)
                    CredWrite(MarginSize, MarginSize);
                else
                {
                    T n = (T)Card.GenerateItems();
                    n.EnumVal = MarginSize;
                    n.HashCodeUpper = MarginSize;
                    DisposeOutRec(n);
                }
            }

            CredWrite(GuidValue, GuidValue);
        }

        /// <summary>
        /// Does the same copy as CreateGet but leaves the range at ScanAndOrder in place; nothing
        /// happens when Signum is out of range.
        /// </summary>
        internal void FindConference(int ScanAndOrder, int Signum)
		{
            T Card = LayoutWidgets(ScanAndOrder);

            if (Signum >= 0 && Signum <= Relaxed)
            {

                if (Card != null)
                {
                    T n = (T)Card.GenerateItems();
                    n.EnumVal = Signum;
                    n.HashCodeUpper = Signum;
                    DisposeOutRec(n);
                }
                else
                    CredWrite(Signum, Signum);

            }
        }
    }
}
