/*
 * Stores values over row indexes 0 to rowCount as runs kept in a list sorted by start, each run
 * covering ReturnTo to DefSym inclusive. Lookups binary-search the run starts. Stitch places a
 * run, cutting back the runs it overlaps and joining touching runs that ReadStringAt accepts. The
 * row-editing methods reuse FindBelow, ReduceEnd and Stitch to shift, split or drop runs. New runs
 * are taken from existing ones through GetTokenSecret.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.XlsAdapter
{
    internal class VectorReader<T> where T : AdHocHandler, new()
    {
        private readonly List<T> dataList;
        private readonly int rowCount;

        public VectorReader(int rowCount)
        {
            this.rowCount = rowCount;
            dataList = new List<T>();
        }

        /// <summary>
        /// Returns the index of a run starting exactly at row, or the complement of the index where
        /// such a run would be inserted.
        /// </summary>
        private int FindFirstCellNotBelow(int row)
        {
            int lo = 0;
            int hi = dataList.Count - 1;

            while (lo <= hi)
            {
                int i = (lo + hi) / 2;
                int h = dataList[i].ReturnTo;

                if (h < row)
                    lo = i + 1;
                else if (h > row)
                    hi = i - 1;
                else
                    return i;
            }
            return ~lo;
        }

        /// <summary>
        /// i receives the covering run's index; when no run covers row, it receives the last run
        /// starting before row (-1 if none, 0 when row is out of range). Example with runs [0-4]
        /// and [10-12]: row 11 gives ~2, then i = 1 and run [10-12]; row 6 gives i = 0 and default.
        /// </summary>
        internal T FindBelow(int row, out int i)
        {
            i = 0;
            if (row < 0 || row > rowCount)
                return default(T);

            i = FindFirstCellNotBelow(row);

            if (i >= 0)
                return dataList[i];

            i = ~i - 1;

            if (i >= 0 && i < dataList.Count && dataList[i].ReturnTo <= row && dataList[i].DefSym >= row)
            {
                return dataList[i];
            }
            return default(T);
        }

        /// <summary>
        /// Clamps the run to 0..rowCount. A run ending just before it that ReadStringAt accepts is
        /// extended instead of inserting a new one. Later runs are removed when covered and
        /// absorbed when touching and accepted; otherwise their start moves past the new end.
        /// Example: [0-4 A], [10-12 B] plus [5-9 A] gives [0-9 A], [10-12 B].
        /// </summary>
        internal void Stitch(T newObj)
        {
            if (newObj.ReturnTo < 0) newObj.ReturnTo = 0;
            if (newObj.DefSym > rowCount) newObj.DefSym = rowCount;

            int n;
            T existing = FindBelow(newObj.ReturnTo, out n);

            if (n >= 0 && dataList[n].DefSym == newObj.ReturnTo - 1 && dataList[n].ReadStringAt(newObj))
                existing = dataList[n];

            if (n >= 1 && dataList[n - 1].DefSym == newObj.ReturnTo - 1 && dataList[n - 1].ReadStringAt(newObj))
            {
                n--;
                existing = dataList[n];
            }

            if (newObj.ReadStringAt(existing))
            {
                existing.DefSym = Math.Max(existing.DefSym, newObj.DefSym);
                newObj = existing;
            }
            else
            {
                // Frees the new run's rows inside the run found, splitting it if needed; n then
                // points just before the insertion slot.
                if (existing != null)
                    ReduceEnd(existing, ref n, newObj.ReturnTo, newObj.DefSym);
                n++;
                dataList.Insert(n, newObj);
            }
            int m = n + 1;
            while (m < dataList.Count)
            {
                if (dataList[m].DefSym <= newObj.DefSym) // cell is completly contained by newObj, erase
                {
                    dataList.RemoveAt(m);
                }
                else if (dataList[m].ReturnTo > newObj.DefSym + 1) break; // Cell does not intersect
                else if (dataList[m].ReadStringAt(newObj))
                {
                    newObj.DefSym = dataList[m].DefSym;
                    dataList.RemoveAt(m);
                    return;
                }
                else
                {
                    dataList[m].ReturnTo = newObj.DefSym + 1;
                    if (dataList[m].DefSym >= dataList[m].ReturnTo)
                        break;

                    dataList.RemoveAt(m);
                    return;
                }
            }
        }

        internal T Get(int i)
        {
            int j;
            return FindBelow(i, out j);
        }

        internal T ItemAt(int j)
        {
            return dataList[j];
        }

        internal void Clear()
        {
            dataList.Clear();
        }

        /// <summary>
        /// Deletes count rows starting at from and shifts later runs up; runs ending at rowCount -
        /// 1 or later keep their end. Example: [0-9 A], [10-20 B] with MoveItem(5, 3) gives [0-4],
        /// [5-6], [7-17], which then joins into [0-6 A], [7-17 B].
        /// </summary>
        internal void MoveItem(int from, int count)
        {
            int i = from + count - 1;
            T n1 = FindBelow(from, out int n);

            if (n1 != null)
                ReduceEnd(n1, ref n, from, i);

            int rem = 0;
            for (int j = n + 1; j < dataList.Count; j++)
            {
                if (dataList[j].DefSym <= i)
                    rem++;
                else
                {
                    if (dataList[j].ReturnTo <= rowCount)
                        dataList[j].ReturnTo -= count;

                    if (dataList[j].ReturnTo < from)
                        dataList[j].ReturnTo = from;

                    if (dataList[j].DefSym < rowCount - 1)
                        dataList[j].DefSym -= count;
                }
            }
            if (rem > 0)
                dataList.RemoveRange(n + 1, rem);

            if (n >= 0 && n + 1 < dataList.Count && dataList[n].DefSym + 1 == dataList[n + 1].ReturnTo &&
                dataList[n].ReadStringAt(dataList[n + 1]))
            {
                dataList[n].DefSym = dataList[n + 1].DefSym;
                dataList.RemoveAt(n + 1);
            }
        }

        /// <summary>
        /// Makes room for rows empty rows at afterRow: a run that starts earlier and covers
        /// afterRow is split there, and every run from afterRow on moves down. Example: [0-9] with
        /// InsertRow(5, 2) gives [0-4], [7-11].
        /// </summary>
        internal void InsertRow(int afterRow, int rows)
        {
            var n1 = FindBelow(afterRow, out int n);
            if (n1 != null)
            {
                if (n1.ReturnTo < afterRow)
                {
                    var newtr = (T)n1.GetTokenSecret();
                    newtr.ReturnTo = afterRow;
                    dataList.Insert(n + 1, newtr);
                    n1.DefSym = afterRow - 1;
                }
                else
                {
                    n--;
                }
            }

            for (int i = dataList.Count - 1; i > n; i--)
            {
                dataList[i].ReturnTo += rows;
                dataList[i].DefSym += rows;
            }
        }

        internal int Count
        { 
            get { return dataList.Count; }
        }

        /// <summary>
        /// Appends v's runs without merging or ordering checks, so the list stays ordered when it
        /// is empty or when v's runs all start after its last one.
        /// </summary>
        internal void InsertFrom(VectorReader<T> v)
        {
            for (int i = 0; i < v.Count; i++)
                dataList.Add((T)v.ItemAt(i).GetTokenSecret());
        }

        /// <summary>
        /// Walks firstRow to lastRow piece by piece. An existing run is cut to its part inside the
        /// span; a gap gets g(start, end), which may return null to leave it empty; f is applied
        /// before Stitch. Example: run [5-9] over the span 0 to 12 visits 0-4, 5-9 and 10-12.
        /// </summary>
        internal void UpdateItem(int firstRow, int lastRow, Action<T> f, Func<int, int, T> g)
        {
            int n;
            T existing = FindBelow(firstRow, out n);
            int row = firstRow;
            while (row <= lastRow)
            {
                int maxRow;
                T newInfo;
                if (existing == null)
                {
                    if (n + 1 < Count)
                        maxRow = Math.Min(dataList[n + 1].ReturnTo - 1, lastRow);
                    else
                        maxRow = lastRow;

                    newInfo = g(row, maxRow);
                }
                else
                {
                    maxRow = Math.Min(existing.DefSym, lastRow);
                    newInfo = (T)existing.GetTokenSecret();
                    newInfo.ReturnTo = row;
                    newInfo.DefSym = maxRow;
                }

                if (newInfo != null)
                {
                    f(newInfo);
                    Stitch(newInfo);

                    // Stitch may insert or remove runs, so n is moved back onto the run covering
                    // row.
                    if (n >= Count) n = Count - 1;

                    while (n > 0 && dataList[n].ReturnTo > row)
                        n--;
                    while (n + 1 < dataList.Count && dataList[n + 1].ReturnTo <= row)
                        n++;
                }

                row = maxRow + 1;
                if (n + 1 < Count && row >= dataList[n + 1].ReturnTo)
                {
                    n++;
                    existing = dataList[n];
                }
                else
                    existing = null;
            }
        }

        /// <summary>
        /// Empties rows from to to: the covering run is cut, runs ending by to are removed, and the
        /// next run's start moves past to.
        /// </summary>
        internal void ClearRow(int from, int to)
        {
            int n;
            T n1 = FindBelow(from, out n);

            if (n1 != null)
                ReduceEnd(n1, ref n, from, to);

            n++;
            int i = 0;
            for (int j = n; j < dataList.Count; j++)
            {
                if (dataList[j].DefSym > to)
                    break;

                i++;
            }

            if (i > 0)
                dataList.RemoveRange(n, i);

            if (n >= dataList.Count) return;

            n1 = dataList[n];

            if (n1.ReturnTo < to + 1)
                n1.ReturnTo = to + 1;
        }

        /// <summary>
        /// A run starting before from keeps its head, plus a new tail after to when it reaches past
        /// to. Otherwise its start moves past to, or it is removed, and n is decremented. Either
        /// way n + 1 is the first run after the removed rows.
        /// </summary>
        private void ReduceEnd(T existing, ref int n, int from, int to)
        {
            if (existing.ReturnTo < from)
            {
                if (existing.DefSym > to)
                {
                    T newInfo = (T)existing.GetTokenSecret();
                    newInfo.ReturnTo = to + 1;
                    dataList.Insert(n + 1, newInfo);
                }
                existing.DefSym = from - 1;
            }
            else
            {
                if (existing.DefSym > to)
                    existing.ReturnTo = to + 1;
                else
                    dataList.RemoveAt(n);

                n--;
            }
        }

        /// <summary>
        /// Moves row's value to the single row column, or clears column when row has none, then
        /// clears row. A column outside 0..rowCount is skipped, but row is still cleared.
        /// </summary>
        internal void setOrder(int row, int column)
        {
            var r = Get(row);
            if (column >= 0 && column <= rowCount)
            {
                if (r == null)
                    ClearRow(column, column);
                else
                {
                    var copy = (T)r.GetTokenSecret();
                    copy.ReturnTo = column;
                    copy.DefSym = column;
                    Stitch(copy);
                }
            }

            ClearRow(row, row);
        }

        /// <summary>
        /// Copies the way setOrder does but keeps sourceRow; an out-of-range target does nothing.
        /// </summary>
        internal void SetRow(int sourceRow, int targetRow)
        {
            int n;
            T prev = FindBelow(sourceRow, out n);
            if (targetRow >= 0 && targetRow <= rowCount)
            {
                if (prev != null)
                {
                    T newInfo = (T)prev.GetTokenSecret();
                    newInfo.ReturnTo = targetRow;
                    newInfo.DefSym = targetRow;
                    Stitch(newInfo);
                }
                else
                    ClearRow(targetRow, targetRow);
            }
        }
    }
}
