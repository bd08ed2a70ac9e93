/*
 * Tracks rectangular cell ranges per column so a renderer can ask which merged block covers a
 * cell. DisableTimer adds a range, and AddRange folds it into the list of every column it spans,
 * merging it with ranges whose rows overlap. A merge can widen the range into more columns, so the
 * pass repeats until the range stops growing. IndentLine looks in the cell's column list and
 * returns the covering range, or just the cell.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class EventProcessor
    {
        /// <summary>
        /// Column number to the ranges crossing that column; a multi-column range is stored in the
        /// list of each column it spans.
        /// </summary>
        internal Dictionary<int, ResourceTypeIs> AttributeRole;

        internal EventProcessor()
        {
            AttributeRole = new Dictionary<int, ResourceTypeIs>();
        }

        internal void DisableTimer(int row1, int col1, int row2, int col2)
        {
            // Inverted ranges and single cells are dropped, since a lookup already answers an
            // uncovered cell with the cell itself.
            if (row2 < row1 || col2 < col1) return;
            if (row1 == row2 && col1 == col2) return;

            DataDirectory newRange = new DataDirectory(row1, col1, row2, col2);
            AddRange(newRange);
        }

        private bool TryGetColumn(int col, out ResourceTypeIs columnRanges)
        {
            return AttributeRole.TryGetValue(col, out columnRanges);
        }

        private void AddRange(DataDirectory range)
        {
            DataDirectory origRange;
            // A column's merge can widen range through the ref argument; if it changed, every
            // column of the wider span is visited again so all of them hold the final union.
            do
            {
                origRange = range;
                for (int col = range.ImportedTypes; col <= range.StatePaused; col++)
                {
                    ResourceTypeIs bi;
                    if (!TryGetColumn(col, out bi))
                    {
                        bi = new ResourceTypeIs();
                        AttributeRole.Add(col, bi);
                    }
                    bi.SortAscending(ref range);
                }
            } while (origRange != range);
        }

        internal FlexCel.Core.TXlsCellRange IndentLine(int row, int col)
        {
            ResourceTypeIs columnRanges;
            if (!TryGetColumn(col, out columnRanges)) return new FlexCel.Core.TXlsCellRange(row, col, row, col);
            return columnRanges.DrawLine(row, col);
        }
    }


    /// <summary>
    /// One column's ranges, kept ordered by first row and merged whenever their rows overlap.
    /// </summary>
    internal class ResourceTypeIs
    {
        private readonly List<DataDirectory> Ranges;
        internal ResourceTypeIs()
        {
            Ranges = new List<DataDirectory>();
        }

        internal void SortAscending(ref DataDirectory range)
        {
            if (Ranges.Count == 0)
            {
                Ranges.Add(range);
                return;
            }
            int first = -1;
            // The search compares first rows only. On a miss, first is the insertion point and the
            // scan starts one item earlier, because the preceding range may reach down into the
            // new one. On an exact hit that item always overlaps, so first is not used.
            int firstOrNeg = Ranges.BinarySearch(range);
            if (firstOrNeg < 0)
            {
                first = ~firstOrNeg;
                firstOrNeg = first - 1;
                if (firstOrNeg < 0) firstOrNeg = 0;
            }

            int newFirst = -1;
            int i = firstOrNeg;
            while (i < Ranges.Count)
            {
                DataDirectory item = Ranges[i];
                // Rows overlap when each range starts no later than the other ends. Example: with
                // [1-3] and [5-8] stored, adding 3-5 starts at index 0, becomes 1-5 in slot 0,
                // then 1-8 after absorbing 5-8, whose slot is removed.
                if (item.DoNothing <= range.TaggerKey && item.TaggerKey >= range.DoNothing)
                {
                    range.DoNothing = Math.Min(item.DoNothing, range.DoNothing);
                    range.TaggerKey = Math.Max(item.TaggerKey, range.TaggerKey);
                    range.ImportedTypes = Math.Min(item.ImportedTypes, range.ImportedTypes);
                    range.StatePaused = Math.Max(item.StatePaused, range.StatePaused);

                    if (newFirst < 0) newFirst = i;
                    // The first overlapping slot holds the growing union; later overlaps are
                    // removed, and i stays put because RemoveAt shifts the next item into it.
                    Ranges[newFirst] = range;
                    if (newFirst == i)
                        i++;
                    else
                        Ranges.RemoveAt(i);
                }
                else
                {
                    // A miss on the preceding item is expected; a miss after it ends the scan.
                    if (i == firstOrNeg) i++;
                    else
                    {
                        if (newFirst < 0) Ranges.Insert(first, range);
                        return;
                    }
                }
            }
            if (newFirst < 0) Ranges.Insert(first, range);
        }

        internal FlexCel.Core.TXlsCellRange DrawLine(int row, int col)
        {
            DataDirectory RowSearch = new DataDirectory(row, 1, row, 1);
            int i = Ranges.BinarySearch(RowSearch);
            if (i < 0)
            {
                // No range starts on this row, so the last one starting above it is taken, clamped
                // to 0.
                i = ~i - 1;
                if (i < 0) i = 0;
            }

            // A range is returned whole, columns included, once its rows contain row.
            for (int j = i; j <= i + 1; j++)
            {
                FlexCel.Core.TXlsCellRange rowRange = RangeAt(row, j);
                if (rowRange != null) return rowRange;
            }

            return new FlexCel.Core.TXlsCellRange(row, col, row, col);
        }

        private FlexCel.Core.TXlsCellRange RangeAt(int row, int index)
        {
            if (index >= Ranges.Count) return null;
            DataDirectory item = Ranges[index];
            if (item.DoNothing <= row && item.TaggerKey >= row)
            {
                return new FlexCel.Core.TXlsCellRange(item.DoNothing, item.ImportedTypes, item.TaggerKey, item.StatePaused);
            }
            return null;
        }
    }

    /// <summary>
    /// DoNothing and TaggerKey are the first and last row, ImportedTypes and StatePaused the first
    /// and last column.
    /// </summary>
    internal struct DataDirectory:IComparable
    {
        internal int DoNothing;
        internal int TaggerKey;
        internal int ImportedTypes;
        internal int StatePaused;

        public DataDirectory(int row1, int col1, int row2, int col2)
        {
            DoNothing = row1;
            ImportedTypes = col1;
            TaggerKey = row2;
            StatePaused = col2;
        }

        #region IComparable Members

        /// <summary>
        /// Orders by first row only, so two ranges can compare equal yet differ under ==.
        /// </summary>
        public int CompareTo(object obj)
        {
            DataDirectory other;
            if (!FlexCel.Core.FlxUtils.IsValType<DataDirectory>(obj, out other)) return -1;
            return DoNothing.CompareTo(other.DoNothing);
        }
        #endregion

        #region object overrides

        public override bool Equals(object obj)
        {
            DataDirectory other;
            if (!FlexCel.Core.FlxUtils.IsValType<DataDirectory>(obj, out other)) return false;
            return other == this;
        }

        public override int GetHashCode()
        {
            return FlexCel.Core.AudienceScope.StatusMessage3(DoNothing, ImportedTypes, TaggerKey, StatePaused);
        }

        #endregion

        #region operators
        public static bool operator ==(DataDirectory left, DataDirectory right)
        {
            return left.DoNothing == right.DoNothing 
                && left.TaggerKey == right.TaggerKey
                && left.ImportedTypes == right.ImportedTypes
                && left.StatePaused == right.StatePaused;
        }

        public static bool operator !=(DataDirectory left, DataDirectory right)
        {
            return !(left == right);
        } 
        #endregion
    }
}
