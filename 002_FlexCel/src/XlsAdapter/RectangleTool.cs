/*
 * Keeps a list of row ranges [ExpanderLabel, StructLayout], each carried by a T, sorted by start,
 * without overlap and bounded by 0 and _maxValue. ZipFill finds the range that covers a row by
 * binary search. UpdateHash stores a range by cutting it out of its neighbours and joining it with
 * adjacent entries that RequestStart accepts, and FixOverlap removes a band of rows from one
 * entry. The remaining methods build on these three to clear, copy, move, insert and delete rows
 * while keeping the list sorted, and they make copies of entries with ExceptionTest1.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class RectangleTool<T> where T : MongoCursor, new()
    {
        private readonly List<T> _list;
        private readonly int _maxValue;

        public RectangleTool(int maxValue)
        {
            _maxValue = maxValue;
            _list = new List<T>();
        }

        /// <summary>
        /// Binary search on start rows: returns the index of the entry that starts exactly at row,
        /// or -(l+1), where l is the index at which such an entry would be inserted. With starts
        /// [2,10,20] and row 12 it returns -3.
        /// </summary>
        private int IsCommandFor(int row)
        {
            int l = 0;
            int h = _list.Count - 1;
            while (l <= h)
            {
                int p = (l + h) / 2;
                int rp = _list[p].ExpanderLabel;
                if (rp < row)
                {
                    l = p + 1;
                }
                else
                {
                    if (rp > row)
                    {
                        h = p - 1;
                    }
                    else
                    {
                        return p;
                    }
                }
            }
            return -(l+1);
        }


        /// <summary>
        /// Returns the entry covering row, or default. pos is that entry's index or, when no entry
        /// covers row, the index of the last entry starting before row (-1 if none), so callers can
        /// insert at pos + 1; for rows outside 0.._maxValue pos is 0.
        /// </summary>
        internal T ZipFill(int row, out int pos)
        {
            pos = 0;
            if (row < 0 || row > _maxValue)
            {
                return default(T);
            }

            pos = IsCommandFor(row);

            if (pos >= 0)
            {
                return _list[pos];
            }
            // Continuing the example, ~(-3) is 2, so pos becomes 1, the entry starting at 10,
            // which covers 12 only if it ends at 12 or later.
            pos = ~pos - 1;
            if (pos >= 0 && pos < _list.Count)
            {
                if (_list[pos].ExpanderLabel <= row
                    && _list[pos].StructLayout >= row)
                {
                    return _list[pos];
                }
            }
            return default(T);
        }


        /// <summary>
        /// Stores ri so that it alone covers its rows, after clamping it into 0.._maxValue.
        /// </summary>
        internal void UpdateHash(T ri)
        {
            if (ri.ExpanderLabel < 0)
            {
                ri.ExpanderLabel = 0;
            }
            if (ri.StructLayout > _maxValue)
            {
                ri.StructLayout = _maxValue;
            }

            int pos;
            T p = ZipFill(ri.ExpanderLabel, out pos);
            // An entry ending just before ri starts becomes the merge candidate when RequestStart
            // accepts ri; the second test does the same for the entry before pos.
            if (pos >= 0 && _list[pos].StructLayout == ri.ExpanderLabel - 1
                && _list[pos].RequestStart(ri))
            {
                p = _list[pos];
            }
            if (pos >= 1 && _list[pos - 1].StructLayout == ri.ExpanderLabel - 1
                && _list[pos - 1].RequestStart(ri))
            {
                pos--;
                p = _list[pos];
            }
            // If ri accepts p, p is extended and ri is dropped; otherwise ri's rows are cut out of
            // p and ri is inserted right after what is left of p.
            if (ri.RequestStart(p))
            {
                p.StructLayout = Math.Max(p.StructLayout, ri.StructLayout);
                ri = p;
            }
            else
            {
                if (p != null)
                {
                    FixOverlap(p, ref pos, ri.ExpanderLabel, ri.StructLayout);
                }
                pos++;
                _list.Insert(pos, ri);
            }

            // Entries that ri now fully covers are removed. The first entry that reaches past ri
            // is merged into ri when it touches ri and RequestStart accepts, and otherwise is
            // trimmed to start at ri's end + 1.
            int i = pos + 1;
            while (i < _list.Count)
            {
                if (_list[i].StructLayout <= ri.StructLayout)
                {
                    _list.RemoveAt(i);
                }
                else
                {
                    if (_list[i].ExpanderLabel > ri.StructLayout+1)
                    {
                        break;
                    }
                    if (_list[i].RequestStart(ri))
                    {
                        ri.StructLayout = _list[i].StructLayout;
                        _list.RemoveAt(i);
                        return;
                    }
                    _list[i].ExpanderLabel = ri.StructLayout + 1;
                    if (_list[i].StructLayout < _list[i].ExpanderLabel)
                    {
                        _list.RemoveAt(i);
                        return;
                    }

                    break;
                }
            }
        }

        internal T StructBasic(int row)
        {
            int pos;
            return ZipFill(row, out pos);
        }


        /// <summary>
        /// Gives index access for walking the entries, with PipelineHooks as the count.
        /// </summary>
        internal T GenProtoFull(int pos)
        {
            return _list[pos];
        }


        internal void DeleteProject()
        {
            _list.Clear();
        }


        /// <summary>
        /// Deletes offset rows starting at firstRow: entries inside the band are removed and later
        /// ones move up by offset. Example: a single entry [5,20] with rows 10 to 12 deleted is
        /// split into [5,9] and [13,20], the tail is shifted to [10,17], and the final step joins
        /// them into [5,17] when RequestStart accepts.
        /// </summary>
        internal void DefWindowProc(int firstRow, int offset)
        {
            int lastRow = firstRow + offset - 1;

            int pos;
            T p = ZipFill(firstRow, out pos);
            if (p != null)
            {
                FixOverlap(p, ref pos, firstRow, lastRow);
            }

            int toDel = 0;
            // Entries lying wholly inside the band come directly after pos because the list is
            // sorted and without overlap, so counting them is enough for the RemoveRange below.
            for (int i = pos + 1; i < _list.Count; i++)
            {
                if (_list[i].StructLayout <= lastRow)
                {
                    toDel++;
                    continue;
                }
                // Starts beyond _maxValue and ends at _maxValue - 1 or later are not shifted, so
                // an entry that runs to the last row keeps running to it; a start that lands
                // inside the deleted band is clamped to firstRow.
                if (_list[i].ExpanderLabel <= _maxValue)
                {
                    _list[i].ExpanderLabel -= offset;
                }
                if (_list[i].ExpanderLabel < firstRow)
                {
                    _list[i].ExpanderLabel = firstRow;
                }
                if (_list[i].StructLayout < _maxValue - 1)
                {
                    _list[i].StructLayout -= offset;
                }
            }

            if (toDel > 0)
            {
                _list.RemoveRange(pos + 1, toDel);
            }


            // Rejoins the pieces on either side of the deleted band once they have become
            // adjacent.
            if (pos >= 0 && pos + 1 < _list.Count
                && _list[pos].StructLayout + 1 == _list[pos + 1].ExpanderLabel
                && _list[pos].RequestStart(_list[pos + 1]))
            {
                _list[pos].StructLayout = _list[pos + 1].StructLayout;
                _list.RemoveAt(pos + 1);
            }
        }


        /// <summary>
        /// Opens rows empty rows at row: an entry starting before row is split at row, and every
        /// entry from row onward moves down by rows, which leaves the opened rows uncovered.
        /// </summary>
        internal void AnyCpuModule(int row, int rows)
        {
            int pos;
            T p = ZipFill(row, out pos);

            if (p != null)
            {
                if (p.ExpanderLabel < row)
                {
                    T p2 = (T)p.ExceptionTest1();
                    p2.ExpanderLabel = row;
                    _list.Insert(pos + 1, p2);
                    p.StructLayout = row - 1;
                }
                else
                {
                    // This entry starts exactly at row and must shift too; stepping pos back
                    // brings it into the loop below.
                    pos--;
                }
            }

            for (int i = _list.Count - 1; i > pos; i--)
            {
                _list[i].ExpanderLabel += rows;
                _list[i].StructLayout += rows;
            }
        }

        internal int PipelineHooks
        {
            get
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// Adds copies made through ExceptionTest1. It does not clear the list first, so
        /// existing entries remain where the copies don't cover them.
        /// </summary>
        internal void MakeShared(RectangleTool<T> source)
        {
            for (int i = 0; i < source.PipelineHooks; i++)
            {
                UpdateHash((T)source.GenProtoFull(i).ExceptionTest1());
            }
        }

        /// <summary>
        /// Runs apply over every row in firstRow..lastRow, piece by piece. Rows covered by an entry
        /// get a copy trimmed to the piece, gaps get createNew(row, last), and each result is
        /// stored with UpdateHash. A null from createNew leaves that gap unchanged.
        /// </summary>
        internal void StoreTrigger(int firstRow, int lastRow, Action<T> apply, Func<int, int, T> createNew)
        {
            int pos;
            T p = ZipFill(firstRow, out pos);
            int row = firstRow;
            while (row <= lastRow)
            {
                int last;
                T item;
                if (p == null)
                {
                    if (pos + 1 < PipelineHooks)
                    {
                        // A gap ends just before the next entry or at lastRow, whichever comes
                        // first.
                        last = Math.Min(_list[pos + 1].ExpanderLabel - 1, lastRow);
                    }
                    else
                    {
                        last = lastRow;
                    }
                    item = createNew(row, last);
                }
                else
                {
                    last = Math.Min(p.StructLayout, lastRow);
                    item = (T)p.ExceptionTest1();
                    item.ExpanderLabel = row;
                    item.StructLayout = last;
                }

                if (item != null)
                {
                    apply(item);
                    UpdateHash(item);
                    // UpdateHash can merge or remove entries, so pos is pulled back inside the
                    // list and moved to the last entry starting at or before row.
                    if (pos >= _list.Count)
                    {
                        pos = _list.Count - 1;
                    }
                    while (pos > 0 && _list[pos].ExpanderLabel > row)
                    {
                        pos--;
                    }
                    while (pos + 1 < _list.Count && _list[pos + 1].ExpanderLabel <= row)
                    {
                        pos++;
                    }
                }

                row = last + 1;
                // If the next entry starts after the new row, that row begins a gap, and the next
                // pass handles it with createNew.
                if (pos + 1 >= _list.Count || row < _list[pos + 1].ExpanderLabel)
                {
                    p = default(T);
                }
                else
                {
                    pos++;
                    p = _list[pos];
                }
            }
        }

        /// <summary>
        /// Clears firstRow..lastRow: the entry covering firstRow is cut back, entries lying wholly
        /// inside the band are removed, and an entry starting inside it is moved to start at
        /// lastRow + 1.
        /// </summary>
        internal void GetStatistics(int firstRow, int lastRow)
        {
            int pos;
            T p = ZipFill(firstRow, out pos);
            if (p != null)
            {
                FixOverlap(p, ref pos, firstRow, lastRow);
            }
            pos++;

            int toDel = 0;
            for (int i = pos; i < _list.Count; i++)
            {
                if (_list[i].StructLayout > lastRow)
                {
                    break;
                }
                toDel++;
            }

            if (toDel > 0)
            {
                _list.RemoveRange(pos, toDel);
            }

            if (pos >= _list.Count)
            {
                return;
            }
            p = _list[pos];
            if (p.ExpanderLabel < lastRow + 1)
            {
                p.ExpanderLabel = lastRow + 1;
            }
        }

        /// <summary>
        /// Removes firstRow..lastRow from p, the entry at pos. If p starts before the band it keeps
        /// its head, and a copy holds its tail when p reaches past lastRow; otherwise p is trimmed
        /// to start after the band or removed. Afterwards pos + 1 is the first entry that follows
        /// the band.
        /// </summary>
        private void FixOverlap(T p, ref int pos, int firstRow, int lastRow)
        {
            if (p.ExpanderLabel < firstRow)
            {
                if (p.StructLayout > lastRow)
                {
                    T p2 = (T)p.ExceptionTest1();
                    p2.ExpanderLabel = lastRow + 1;
                    _list.Insert(pos + 1, p2);
                }
                p.StructLayout = firstRow - 1;
                return;
            }

            if (p.StructLayout > lastRow)
            {
                p.ExpanderLabel = lastRow + 1;
            }
            else
            {
                _list.RemoveAt(pos);
            }
            pos--;
        }

        /// <summary>
        /// Moves one row: toRow receives a one-row copy of the entry covering fromRow, or is
        /// cleared if there is none, and then fromRow is cleared. A toRow outside 0.._maxValue only
        /// clears fromRow.
        /// </summary>
        internal void ToSingleLine(int fromRow, int toRow)
        {
            T p = StructBasic(fromRow);
            if (toRow >= 0 && toRow <= _maxValue)
            {
                if (p == null)
                {
                    GetStatistics(toRow, toRow);
                }
                else
                {
                    T p2 = (T)p.ExceptionTest1();
                    p2.ExpanderLabel = toRow;
                    p2.StructLayout = toRow;
                    UpdateHash(p2);
                }
            }
            GetStatistics(fromRow, fromRow);
        }

        /// <summary>
        /// Copies the entry covering fromRow onto toRow alone, or clears toRow when fromRow has
        /// none; fromRow is left unchanged, and an out-of-range toRow does nothing.
        /// </summary>
        internal void ChangeUserId(int fromRow, int toRow)
        {
            T p = StructBasic(fromRow);
            if (toRow < 0 || toRow > _maxValue)
            {
                return;
            }

            if (p != null)
            {
                T p2 = (T)p.ExceptionTest1();
                p2.ExpanderLabel = toRow;
                p2.StructLayout = toRow;
                UpdateHash(p2);
                return;
            }
            GetStatistics(toRow, toRow);
        }
    }
}
