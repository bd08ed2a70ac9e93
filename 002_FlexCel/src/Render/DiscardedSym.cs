/*
 * Keeps rectangular cell ranges merged into combined blocks, indexed by row: each row holds a list
 * of column spans ordered by first column. ReleaseAll feeds a range to AddSection, which merges it
 * into the span list of every row it covers and repeats while the merge keeps growing it, so those
 * rows end up storing the same final rectangle. OnRenamed then looks up a cell's row and returns
 * the block covering its column, or the cell itself when none does.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Render
{
    internal class DiscardedSym
    {
        /// <summary>
        /// Maps a row number to that row's span list; rows are created on first use and never
        /// removed here.
        /// </summary>
        internal Dictionary<Int32, PayBillDialog?> RelockedData;

        internal DiscardedSym()
        {
            RelockedData = new Dictionary<int, PayBillDialog?>();
        }

        internal void ReleaseAll(int firstC, int firstR, int lastC, int lastR)
        {
            // Reversed ranges and single cells are ignored, so a single cell is never stored and
            // lookups fall back to returning it as-is.
            if (lastC < firstC || lastR < firstR) return;
            if (firstC == lastC && firstR == lastR) return;
            Section toReprocess = new Section(firstC, firstR, lastC, lastR);
            AddSection(toReprocess);
        }

        private bool TryGetRow(int r, out PayBillDialog? t)
        {
            return RelockedData.TryGetValue(r, out t);
        }

        private void AddSection(Section regToProc)
        {
            Section toProc;
            // BuildMetadata can widen regToProc through its ref parameter. Rows already visited in
            // this pass then hold a smaller rectangle, so the pass is repeated until a full pass
            // leaves the section unchanged. Because merging only ever grows the section, an
            // unchanged pass means every covered row holds the final rectangle.
            do
            {
                toProc = regToProc;

                for (int r = regToProc.firstRow; r <= regToProc.lastRow; r++)
                {
                    PayBillDialog? rows;
                    if (!TryGetRow(r, out rows))
                    {
                        rows = new PayBillDialog();
                        RelockedData.Add(r, rows);
                    }
                    rows.BuildMetadata(ref regToProc);
                }
            } while (toProc != regToProc);



        }

        internal TXlsCellRange OnRenamed(int c, int r)
        {
            PayBillDialog? row;

            if (!TryGetRow(r, out row)) 
                return new TXlsCellRange(c, r, c, r);
            return row.Process32First(c, r);
        }

    }

    internal class PayBillDialog
    {
        private readonly List<Section> Sections;

        internal PayBillDialog()
        {
            Sections = new List<Section>();
        }

        /// <summary>
        /// Merge function. Still O(n) in the worst case, but can have a much
        /// better performance if things are sorted.
        /// </summary>
        internal void BuildMetadata(ref Section regToProc)
        {
            if (Sections.Count == 0)
            {
                Sections.Add(regToProc);
                return;
            }

            int first = -1;
            int k = Sections.BinarySearch(regToProc);
            if (k < 0)
            {
                // On a miss, first is the insertion point that keeps the list ordered by firstCol.
                // The scan starts one slot earlier because the preceding span can still reach into
                // the new columns.
                first = ~k;

                k = first - 1;
                if (k < 0) k = 0;
            }
            int firstIdx = -1;

            for (int i = k; i < Sections.Count;)
            {
                Section s = Sections[i];
                if (s.firstCol <= regToProc.lastCol && s.lastCol >= regToProc.firstCol)
                {
                    regToProc.firstCol = Math.Min(s.firstCol, regToProc.firstCol);
                    regToProc.lastCol = Math.Max(s.lastCol, regToProc.lastCol);
                    regToProc.firstRow = Math.Min(s.firstRow, regToProc.firstRow);
                    regToProc.lastRow = Math.Max(s.lastRow, regToProc.lastRow);
                    if (firstIdx < 0) firstIdx = i;
                    Sections[firstIdx] = regToProc;
                    if (firstIdx == i) i++;
                    else Sections.RemoveAt(i);
                }
                else if (i == k) i++;
                else
                {
                    // Reached at the first non-overlapping span after k. Since the list is ordered
                    // by firstCol, the scan stops here and inserts the section only if nothing was
                    // merged.
                    if (firstIdx < 0) Sections.Insert(first, regToProc);
                    return;
                }
            }

            if (firstIdx < 0) Sections.Insert(first, regToProc);


        }

        /// <summary>
        /// Returns the stored block whose columns contain c in row r's list, or the single cell.
        /// Only slot k and the slot after it are checked. Example: spans (1-3), (5-7) with c=6: the
        /// search misses with ~k=2, so k=1, and slot 1 covers column 6.
        /// </summary>
        internal TXlsCellRange Process32First(int c, int r)
        {
            Section s = new Section(c, r, c, r);
            int k = Sections.BinarySearch(s);
            if (k < 0)
            {
                k = ~k - 1;
                if (k < 0) k = 0;
            }

            for (int i = k; i <= k + 1; i++)
            {
                TXlsCellRange result = FindInSection(c, i);
                if (result != null) return result;

            }
            return new TXlsCellRange(c, r, c, r);
        }

        private TXlsCellRange FindInSection(int c, int rID)
        {
            if (rID >= Sections.Count) return null;
            Section s = Sections[rID];
            if (s.firstCol <= c && s.lastCol >= c) return new TXlsCellRange(s.firstCol, s.firstRow, s.lastCol, s.lastRow);
            return null;
        }
    }

    internal struct Section : IComparable
    {
        internal Int32 firstCol;
        internal Int32 lastCol;
        internal Int32 firstRow;
        internal Int32 lastRow;

        public Section(int firstCol, int firstRow, int lastCol, int lastRow)
        {
            this.firstCol = firstCol;
            this.firstRow = firstRow;
            this.lastCol = lastCol;
            this.lastRow = lastRow;
        }

        #region IComparable Members

        /// <summary>
        /// Ordering uses firstCol alone, which is what the binary searches above rely on. Any
        /// non-Section object compares as smaller.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!FlxUtils.IsValType(obj, out Section o)) return -1;
            return firstCol.CompareTo(o.firstCol);
            
        }

        #endregion

        #region Ignore the rest

        /// <summary>
        /// Equality, unlike ordering, compares all four bounds.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!FlxUtils.IsValType(obj, out Section o)) return false;
            return o == this;
        }

        public override int GetHashCode()
        {
            return Genders.ReadAndResolve(firstCol, firstRow, lastCol, lastRow);
        }

        /// <summary>
        /// Returns true if both sections have the same columns and rows.
        /// </summary>
        public static bool operator ==(Section left, Section right)
        {
            return left.firstCol == right.firstCol && left.lastCol == right.lastCol && left.firstRow == right.firstRow && left.lastRow == right.lastRow;
        }

        /// <summary>
        /// Returns true if the sections differ in any column or row.
        /// </summary>
        public static bool operator !=(Section left, Section right)
        {
            return !(left == right);
        }

        #endregion
    }
}
