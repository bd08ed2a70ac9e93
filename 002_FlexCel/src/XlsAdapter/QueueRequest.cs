/*
 * Keeps a list of cell entries in ascending Col order, placing each new entry by a column search
 * and either replacing a match or inserting at the search position. Every add, replace or remove
 * made through the list's own methods calls the virtual hooks CreateBrowser (after an entry is
 * placed) and NaturalPaging (before one leaves), which subclasses can override to track positions.
 * The remaining members sum record sizes, write the entries to XLS or PXL streams, optionally
 * limited to a column or row range, and rewrite entries during copy and move operations.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// An Index-Value collection, where indexes are always serial.
    /// </summary>
    internal class QueueRequest : List<TCellEntry>
    {
        public QueueRequest(int capacity): base(capacity)
        {

        }

        /// <summary>
        /// Hides the List indexer with new, so only code that sees the static type QueueRequest
        /// routes writes through SetUiManager and its hooks; code that holds the object as
        /// List&lt;TCellEntry&gt; writes directly.
        /// </summary>
        public new TCellEntry this[int index]
        {
            get
            {
                return base[index];
            }
            set
            {
                SetUiManager(index, value);
            }
        }

        public virtual void CreateBrowser(TCellEntry item, int index)
        {
        }

        public virtual void NaturalPaging(TCellEntry item, int index)
        {
        }

        /// <summary>
        /// Removes the entry at index: fires NaturalPaging while it is still in place, calls
        /// GetCountBasic on it, then removes it, so later entries shift down by one. ParseDouble
        /// does the same but skips GetCountBasic.
        /// </summary>
        public void IsKeyDown1(int index)
        {
            TCellEntry item = this[index];
            NaturalPaging(item, index);
            item.GetCountBasic();
            RemoveAt(index);
        }

        //If we don't need to fill the array up to index, we can save a lot of time.
        public void LogExpected(TCellEntry item)
        {
            int low;
            // On a miss the search still yields the insertion point, so one search handles both
            // the replace case and the insert case and keeps the Col order.
            if (CreateMessage(item.Col, out low))
            {
                SetUiManager(low, item);
            }
            else
            {
                CredEnumerate(low, item);
            }
        }

        /// <summary>
        /// Notice that all indexes after the Insert point have now changed.
        /// </summary>
        public void CredEnumerate(int index, TCellEntry item)
        {
            Insert(index, item);
            CreateBrowser(item, index);
        }

        public void SetUiManager(int index, TCellEntry item)
        {
            // The old entry gets its removal hook and GetCountBasic before it is overwritten, and
            // the new one gets CreateBrowser at the same index.
            TCellEntry last = this[index];
            NaturalPaging(last, index);
            last.GetCountBasic();
            base[index] = item;
            CreateBrowser(item, index);
        }

        public void TestFirebird()
        {
            // Removal hooks run from the last entry to the first, then ReadOptions handles every
            // entry before the list is emptied.
            for (int i = Count - 1; i >= 0; i--)
            {
                NaturalPaging(this[i], i);
            }
            ReadOptions();
            Clear();
        }

        internal void ParseDouble(int index)
        {
            TCellEntry last = this[index];
            NaturalPaging(last, index);
            RemoveAt(index);
        }

        internal virtual int MinSizeOfCluster
        {
            get { return 1; }
        }

        /// <summary>
        /// Adds GetAllMethods over every entry. Recovered does the same with BasicDocument.
        /// </summary>
        internal virtual long roundpos
        {
            get
            {
                int total = 0;

                for (int i = Count - 1; i >= 0; i--)
                {
                    total += this[i].GetAllMethods();
                }
                return total;
            }
        }

        public int Recovered
        {
            get
            {
                int total = 0;

                for (int i = Count - 1; i >= 0; i--)
                {
                    total += base[i].BasicDocument();
                }
                return total;
            }
        }

        internal virtual long ParseSnippet(TXlsCellRange r)
        {
            long TotalCount = 0;

            for (int i = 0, c = Count; i < c; i++)
            {
                TCellEntry item = this[i];
                int low = item.Col;

                // Both column bounds are inclusive. With Left=2 and Right=4, entries at columns 2,
                // 3 and 4 count and column 5 does not.
                if (low >= r.Left && low <= r.Right)
                {
                    TotalCount += item.GetAllMethods();
                }
            }
            return TotalCount;
        }

        public virtual void StopService(IXlsStreamWriter pr, TSaveData h, int colorMode)
        {
            for (int i = 0, c = Count; i < c; i++)
            {
                // MinSizeOfCluster is virtual, so subclasses can change the last argument passed
                // to each entry. It is 1 here.
                this[i].GetProxy(pr, h, colorMode, MinSizeOfCluster);
            }
        }

        public virtual void AddAll(TPxlStream tw, int xfCount, TPxlSaveData fonts)
        {
            for (int i = 0, c = Count; i < c; i++)
            {
                this[i].ToProperty(tw, xfCount, fonts, true, MinSizeOfCluster);
            }
        }


        internal virtual void ChainResolver(IXlsStreamWriter pr, TSaveData h, int r, TXlsCellRange range)
        {
            // Rows outside Top..Bottom write nothing. For rows inside, the row number r goes into
            // the same GetProxy slot that StopService fills with colorMode.
            if (r < range.Top || r > range.Bottom) return;

            for (int i = 0, c = Count; i < c; i++)
            {
                TCellEntry rtc = this[i];
                int col = rtc.Col;

                if (col >= range.Left && col <= range.Right)
                {
                    rtc.GetProxy(pr, h, r, MinSizeOfCluster);
                }
            }
        }


        /// <summary>
        /// Search that starts by guessing that column value sits at index value, then jumps by the
        /// gap between the wanted and the found column. Each pass moves min above or max below an
        /// index already clamped into [min,max], so the loop ends. On a miss, index is the
        /// insertion point. For Cols [0,2,5] and value 3: guess 2 (col 5), then 0 (col 0), then 1
        /// (col 2), then min=2&gt;max=1, so it returns false with index 2. An empty list returns
        /// false with index 0.
        /// </summary>
        internal bool GetHmacLength(int value, out int index)
        {
            int min = 0;
            int max = Count - 1;
            index = value;

            while (true)
            {
                if (index > max) index = max;
                if (index < min) index = min;
                if (min > max) return false;

                int prevCol = this[index].Col;
                if (prevCol == value) return true;

                if (prevCol > value)
                {
                    max = index - 1;
                    index = index + (value - prevCol);
                }
                else
                {
                    min = index + 1;
                    index = index + (value - prevCol);
                }
            }
        }



        internal bool CreateMessage(int value, out int indexOut)
        {
            return GetHmacLength(value, out indexOut);
        }

        internal void MapWithRemap4(TXlsCellRange sortRange, int selection, int offset, int gradientColor, TCopyContext options)
        {
            for (int i = 0, c = Count; i < c; i++)
            {
                // The entry is replaced first, so TestLength7 runs on the entry returned by
                // HasValidClaims, not on the old one.
                LengthShouldBe(i, gradientColor);
                this[i].TestLength7(sortRange, selection, offset, gradientColor, options);
            }
        }

        internal void AfterSelf(int row, TXlsCellRange finishRange, int countDelta, TCopyContext options)
        {
            // Shifting only happens when GotoRemoval is non-negative and equals LoginButton, the
            // row is inside finishRange, and the delta is non-zero.
            if (options.GotoRemoval < 0 || options.LoginButton != options.GotoRemoval) return;


            if (row < finishRange.Top || row > finishRange.Bottom) return;
            if (countDelta == 0) return;

            // Walks from the right and stops at the first column left of finishRange, which relies
            // on the Col order. Every entry from Left onward is handled.
            for (int i = Count - 1; i >= 0; i--)
            {
                TCellEntry item = this[i];
                int low = item.Col;
                if (low < finishRange.Left) break;

                // The column is passed by reference with a shift of countDelta times the range's
                // column count, the column limit, and the error code for too many columns. The
                // entry is then rebuilt with the resulting column.
                NormalRequest.CreateClient(ref low, countDelta * finishRange.ColCount, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
                QuoteWraps2(i, low);
            }
        }

        internal virtual void ReallyFindType(QueueRequest other, TCopyContext hh, bool sort)
        {
        }       
        
        internal virtual void TestNotSize(QueueRequest source)
        {
        }

        internal virtual bool OnViewDestroy()
        {
            // A non-empty list returns true and an empty one returns false.
            return Count > 0;
        }

        internal virtual void AreNotEqual(QueueRequest source, TCopyContext hh)
        {
            // Adding a list to itself would grow the source while it is being read, so it is
            // refused with an internal error. A null source adds nothing.
            if (source == this) XlsMessages.ThrowException(XlsErr.ErrInternal);  //If anyone tries to add the same.

            if (source != null)
            {
                Capacity += source.Count;
                for (int i = 0; i < source.Count; i++)
                {
                    // Each item is copied through TestFindOne rather than shared, and the creation
                    // notice uses its new position in this list.
                    TCellEntry value = source[i].TestFindOne(hh);
                    Add(value);
                    CreateBrowser(value, Count - 1);

                }
            }
        }

        internal void ReadOptions()
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                this[i].GetCountBasic();
            }
        }


        internal void WriteHelp(int i, int value)
        {
            // This helper and the ones below replace an entry with the value its own method
            // returns. They write through base, so neither NaturalPaging nor CreateBrowser fires.
            base[i] = base[i].DoDeactivated(value);
        }



        internal void QuoteWraps2(int i, int value)
        {
            base[i] = base[i].IsEndStmtAhead(value);
        }


        #region Members under the names their callers use
        /// <summary>
        /// The size of the records of the row's cells, headers included (<see cref="roundpos"/>), under the
        /// name the sheet's cell list adds it up by.
        /// </summary>
        internal long sda16370193eb421aaf0a9770a6fb4d07 { get { return roundpos; } }

        /// <summary>
        /// The size of the bodies of the row's cell records (<see cref="Recovered"/>), under the name the
        /// sheet's cell list adds it up by.
        /// </summary>
        internal long jc1570ca7379d464485a517c83d2cba7b { get { return Recovered; } }
        #endregion

        internal void GetTicks(int i)
        {
            // Passes -1 to HasValidClaims, where LengthShouldBe passes a row count.
            base[i] = base[i].HasValidClaims(-1);
        }

        private void LengthShouldBe(int i, int rowCount)
        {
            base[i] = base[i].HasValidClaims(rowCount);
        }
    }
}
