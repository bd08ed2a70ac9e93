/*
 * Keeps a sheet's cells as one QueueRequest row list per row index and carries out the row and
 * column work on them. That work covers adding, inserting and removing rows, clearing, copying
 * every row from another instance, writing rows to an IXlsStreamWriter and summing sizes. It also
 * covers the structural edits: inserting copies of a range, deleting a range with a shift, copying
 * a range without shifting and moving a range. All of these work on the single SetKeywordRole
 * list, so a row's index in it is its row number, and rows past its end hold no cells. Derived
 * classes supply empty row lists through AddKeywords and can react through the virtual hooks
 * EndRead, FullDelegate and GetFoldingsAt. Inside a row, a cell is found by column with
 * CreateMessage, which reports whether a cell sits at that column and gives its position or the
 * place to insert one.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Abstract because AddKeywords, the only abstract member, must be supplied by a derived class;
	/// all the row handling is shared here.
	/// </summary>
	abstract class _Child
	{
        /// <summary>
        /// Row lists indexed by row number from 0; entries may be empty lists, and its Count, read
        /// through oc35139c6e941408bae3911419038ee0c, is the number of rows held, not a sheet
        /// limit.
        /// </summary>
        protected List<QueueRequest> SetKeywordRole;

        /// <summary>
        /// Creates an empty row list with the given starting capacity; every row this class
        /// creates, including the padding rows added before a target row, comes from here.
        /// </summary>
        protected abstract QueueRequest AddKeywords(int capacity);

		#region Internal Methods
        internal _Child()
        {
            this.SetKeywordRole = new List<QueueRequest>();
        }

        #region Files
        /// <summary>
        /// Appends a row at the end without the row-limit check that TestMapInt64 makes.
        /// </summary>
        internal void SomeSubValue(QueueRequest list)
        {
            SetKeywordRole.Add(list);
        }
        /// <summary>
        /// Inserts at index, pushing that row and every later row down by one.
        /// </summary>
        internal void TestMapInt64(int index, QueueRequest list)
        {
            this.SetKeywordRole.Insert(index, list);

            // A row count above Max_Rows + 1 raises ErrTooManyRows with the count and the limit.
            if (oc35139c6e941408bae3911419038ee0c > FlxConsts.Max_Rows + 1) XlsMessages.ThrowException(XlsErr.ErrTooManyRows, oc35139c6e941408bae3911419038ee0c, FlxConsts.Max_Rows + 1);
        }
        internal QueueRequest this[int key]
        {
            get { return SetKeywordRole[key]; }
        }
        /// <summary>
        /// Removes the row at key after passing each of its cells, with its index, to
        /// NaturalPaging; walking from the last cell keeps the indices of the cells not yet visited
        /// valid even if the call changes the list.
        /// </summary>
        internal void TestNewDateYMD(int key)
        {
            QueueRequest oldList = this[key];
            for (int i = oldList.Count - 1; i >= 0; i--)
            {
                oldList.NaturalPaging(oldList[i], i);
            }
            SetKeywordRole.RemoveAt(key);
        }
        /// <summary>
        /// Number of row lists held; it changes as rows are added or removed, so loops that read it
        /// on each pass see the new count.
        /// </summary>
        internal int oc35139c6e941408bae3911419038ee0c { get { return SetKeywordRole.Count; } }

        #endregion Files

        /// <summary>
        /// Takes a 1-based row: row 3 gives the cell count of list index 2, and row 0 or below
        /// gives 0. A row above the row count makes the List indexer throw.
        /// </summary>
        internal int DetectAXFormat(int row)
        {
            if (row > 0) return SetKeywordRole[row - 1].Count;
            return 0;
        }
        
        /// <summary>
        /// Calls ReadOptions on every row before dropping them all, leaving no rows.
        /// </summary>
        public virtual void EmitOperation()
        {
            int nRows = oc35139c6e941408bae3911419038ee0c;
            for (int i = 0; i < nRows; i++)
                this[i].ReadOptions();

            SetKeywordRole.Clear();
        }

        /// <summary>
        /// Places list at index row by first appending empty rows for the gap: with 3 rows and row
        /// 5, rows 3 and 4 are added empty and list becomes row 5. If row is below the current
        /// count nothing is padded and list goes at the end instead.
        /// </summary>
        internal void GenerateItems(QueueRequest list, int row)
        {
            for (int i = oc35139c6e941408bae3911419038ee0c; i < row; i++)
            {
                SetKeywordRole.Add(AddKeywords(0));
            }
            SetKeywordRole.Add(list);
        }

        /// <summary>
        /// Appends a copy of every row of sh after this instance's rows, each sized to the source
        /// row's capacity and filled by AreNotEqual with wb. Copying from the same row list is
        /// refused, since the loop reads sh's count on each pass and that count would keep growing
        /// with the rows it adds.
        /// </summary>
        internal void OpenService(_Child sh, TCopyContext wb)
        {
            if (sh.SetKeywordRole == SetKeywordRole) XlsMessages.ThrowException(XlsErr.ErrInternal);
            for (int i = 0; i < sh.oc35139c6e941408bae3911419038ee0c; i++)
            {
                QueueRequest newList = AddKeywords(sh[i].Capacity);
                newList.AreNotEqual(sh[i], wb);
                SetKeywordRole.Add(newList);
            }
        }

        /// <summary>
        /// A null range writes every row through StopService; otherwise each row writes only its
        /// part of range through ChainResolver. Either way each row receives its own index.
        /// </summary>
        internal virtual void ReverseRule(IXlsStreamWriter iterator, TSaveData d, TXlsCellRange range)
        {
            if (range == null) TryFocusImpl(iterator, d); 
            else EmptyValueTest(iterator, d, range);
        }

        private void TryFocusImpl(IXlsStreamWriter iterator, TSaveData d)
        {
            int nRows = oc35139c6e941408bae3911419038ee0c;
            for (int i = 0; i < nRows; i++)
                this[i].StopService(iterator, d, i);
        }

        private void EmptyValueTest(IXlsStreamWriter iterator, TSaveData d, TXlsCellRange range)
        {
            int nRows = oc35139c6e941408bae3911419038ee0c;
            for (int i = 0; i < nRows; i++)
                this[i].ChainResolver(iterator, d, i, range);
        }

        /// <summary>
        /// Null means the whole sheet, summed by CheckDateTime; otherwise only the rows and cells
        /// of cellRange are counted by ShouldBeNull.
        /// </summary>
        internal long ParseFontStyle(TXlsCellRange cellRange)
        {
            if (cellRange== null) return CheckDateTime();
            return ShouldBeNull(cellRange);
        }

        /// <summary>
        /// Adds each row's sda16370193eb421aaf0a9770a6fb4d07 into a long; no rows give 0.
        /// </summary>
        internal virtual long CheckDateTime()
        {
            long imageSize = 0;
            int nCol = oc35139c6e941408bae3911419038ee0c;
            for (int i = 0; i < nCol; i++)
            {
                imageSize += this[i].sda16370193eb421aaf0a9770a6fb4d07;
            }
            return imageSize;
        }

        /// <summary>
        /// Visits rows Top through Bottom but stops at the last row held, so a range that starts
        /// past the end returns 0; each row adds its ParseSnippet for cellRange.
        /// </summary>
        internal virtual long ShouldBeNull(TXlsCellRange cellRange)
        {
            long imageSize = 0;
            for (int i = cellRange.Top; i <= cellRange.Bottom && i < oc35139c6e941408bae3911419038ee0c; i++)
            {
                imageSize += this[i].ParseSnippet(cellRange);
            }
            return imageSize;
        }     

        /// <summary>
        /// Sums jc1570ca7379d464485a517c83d2cba7b over every row as a long; an empty list gives 0.
        /// </summary>
        internal long TestIsKeyword()
        {
            long imageSize = 0;
            int nRows = oc35139c6e941408bae3911419038ee0c;
            for (int i = 0; i < nRows; i++)
                imageSize += this[i].jc1570ca7379d464485a517c83d2cba7b;
            
            return imageSize;
        }

        /// <summary>
        /// Moves the cells in columns firstCol to lastCol up by b rows, from each row at or below
        /// firstRow + b into the row b above it, closing the gap a deletion left in that column
        /// band. Cells outside the band stay put.
        /// </summary>
        private void GetBookmark(int firstRow, int firstCol, int lastCol, int b)
        {
            int nRows = oc35139c6e941408bae3911419038ee0c;
            for (int i = firstRow + b; i < nRows; i++)
            {
                QueueRequest list = this[i];
                // Walks backwards because cells are taken out of list by index as it goes.
                for (int j = list.Count - 1; j >= 0; j--)
                {
                    TCellEntry cell = list[j];
                    if (cell.DstCol >= firstCol && cell.DstCol <= lastCol)
                    {
                        int pos;
                        // If the target row already has a cell at that column, that cell is kept
                        // and the moving one is removed with IsKeyDown1; otherwise the cell leaves
                        // the source row through ParseDouble and is inserted at the position
                        // CreateMessage gave.
                        if (!this[i - b].CreateMessage(cell.DstCol, out pos))
                        {
                            list.ParseDouble(j);
                            this[i - b].CredEnumerate(pos, cell);
                        }
                        else
                        {
                            list.IsKeyDown1(j);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Undoes a shift of b rows for the cells outside columns leftCol to rightCol. Inserting
        /// whole row lists pushed every cell down, though only the column band was meant to move,
        /// so those cells are taken from each row at or below firstRow + b back into the row b
        /// above. Afterwards, trailing rows for which OnViewDestroy is false are removed.
        /// </summary>
        private void MeasureCore(int firstRow, int leftCol, int rightCol, int b)
        {
            // A band spanning all columns leaves nothing outside it to move back.
            if (leftCol <= 0 && rightCol >= FlxConsts.Max_Columns) return;

            int nRows = oc35139c6e941408bae3911419038ee0c;
            for (int i = firstRow + b; i < nRows; i++)
            {
                QueueRequest list = this[i];
                QueueRequest targetList = this[i - b];
                // The target row takes back the source row's ROW record before the cells are moved
                // into it.
                targetList.TestNotSize(list);
                for (int j = list.Count - 1; j >= 0; j--)
                {
                    TCellEntry cell = list[j];
                    if (cell.DstCol < leftCol || cell.DstCol > rightCol)
                    {
                        int pos;
                        if (!targetList.CreateMessage(cell.DstCol, out pos))
                        {
                            list.ParseDouble(j);
                            targetList.CredEnumerate(pos, cell);
                        }
                        else
                        {
                            list.IsKeyDown1(j);
                        }
                    }
                }
            }
            while (oc35139c6e941408bae3911419038ee0c > 0 && !this[oc35139c6e941408bae3911419038ee0c - 1].OnViewDestroy()) TestNewDateYMD(oc35139c6e941408bae3911419038ee0c - 1);
        }

        /// <summary>
        /// Inserts topShift copies of oldCellRange downward at row maxDiff, or rightShift copies
        /// across at column leftShift, choosing cells by incMode and letting TestLength7 offset
        /// each copy for its new place; newCellRange is the area InsertText gives for the copies.
        /// </summary>
        internal virtual void RunAction(TXlsCellRange oldCellRange, TFlxInsertMode insertMode, int maxDiff, int leftShift, int topShift, int rightShift, TRangeCopyMode incMode, TCopyContext wb)
        {
            TXlsCellRange newCellRange = oldCellRange.InsertText(maxDiff, leftShift, insertMode);
            GetFoldingsAt(newCellRange, topShift, rightShift, wb);

            if (topShift > 0)
            {
                // h is the row the next copied row goes to; d is how far the source rows have been
                // pushed down by rows already inserted, and it only grows when the source lies at
                // or below the destination. Example: source rows 5 to 6, maxDiff 2, one copy: row
                // 5 is copied to 2, which pushes it to 6, so d becomes 1, and the next read, at
                // rowTarget 6 + d, finds the old row 6 at 7 and copies it to row 3.
                int h = maxDiff;
                int d = 0;
                // True when the range covers whole rows, so the inserted row lists need no column
                // correction afterwards.
                bool noLeft = (oldCellRange.Left <= 0) && (oldCellRange.Right >= FlxConsts.Max_Columns);

                for (int b = 1; b <= topShift; b++)
                {
                    for (int rowTarget = oldCellRange.Top; rowTarget <= oldCellRange.Bottom; rowTarget++)
                    {                        
                        // Once both the source row and the destination lie past the last row held,
                        // this pass has nothing left to copy: h skips the remaining rows, and d
                        // does too when the source is at or below the destination.
                        if (rowTarget + d >= oc35139c6e941408bae3911419038ee0c && h >= oc35139c6e941408bae3911419038ee0c)
                        {
                            int z = oldCellRange.Bottom - rowTarget + 1;
                            h += z;
                            if (oldCellRange.Top < maxDiff) break;
                            d += z;
                            break;
                        }

                        // Sized to the source row's cell count, or 0 when that row does not exist.
                        QueueRequest newList = AddKeywords(GetSchema(rowTarget + d));

                        if (rowTarget + d < oc35139c6e941408bae3911419038ee0c && incMode != TRangeCopyMode.None)
                        {
                            QueueRequest oldList = this[rowTarget + d];
                            newList.ReallyFindType(oldList, wb, noLeft);
                            for (int i = 0; i < oldList.Count; i++)
                            {
                                // In the two formula-only modes, cells without
                                // l0cc590596c57404184d4fd7a08a1a253 set are skipped.
                                if ((incMode == TRangeCopyMode.OnlyFormulas || incMode == TRangeCopyMode.OnlyFormulasAndNoObjects) && !oldList[i].l0cc590596c57404184d4fd7a08a1a253) continue;

                                if (oldList[i].DstCol >= oldCellRange.Left && oldList[i].DstCol <= oldCellRange.Right)
                                {
                                    // Column offset from source to destination: Left 3 and
                                    // leftShift 7 give 4. checked makes an overflow throw instead
                                    // of wrapping.
                                    int leftShift2 = checked(leftShift - oldCellRange.Left);
                                    int xf;
                                    TCellEntry r;
                                    // In Formats mode a cell with
                                    // dbef2d4ca7169441fb1d92aeebaf536b5 set becomes a new
                                    // GetRouteData entry at the shifted column with its MinIdx;
                                    // other cells are duplicated through EnsureEditable at the
                                    // shifted column.
                                    if (incMode == TRangeCopyMode.Formats && oldList[i].dbef2d4ca7169441fb1d92aeebaf536b5)
                                    {
                                        r = TCellEntry.GetRouteData(oldList[i].DstCol + leftShift2, oldList[i].MinIdx);
                                        xf = oldList[i].DstCol;
                                    }
                                    else
                                    {
                                        r = oldList[i].EnsureEditable(wb, oldList[i].DstCol + leftShift2);
                                        xf = oldList[i].DstCol;
                                    }
                                    int dh = 0;
                                    // When the source is at or below the destination and the new
                                    // area holds this column, the row offset handed to TestLength7
                                    // is h minus rowTarget minus topShift * RowCount rows.
                                    if (oldCellRange.Top >= maxDiff && newCellRange.HasCol(xf)) dh = checked(topShift * oldCellRange.RowCount);
                                    r.TestLength7(oldCellRange, rowTarget + d, checked(h - (rowTarget + dh)), leftShift2, wb);
                                    newList.LogExpected(r);
                                }
                            }
                        }

                        // A copied row is inserted only when OnViewDestroy is true for it or its
                        // destination lies inside the rows held, so empty rows past the end are
                        // not created, though h still advances. Before insertion, the gap up to h
                        // is filled with empty rows.
                        if (newList.OnViewDestroy() || h < oc35139c6e941408bae3911419038ee0c)
                        {
                            for (int i = oc35139c6e941408bae3911419038ee0c; i < h; i++)
                            {
                                SomeSubValue(AddKeywords(0));
                            }

                            TestMapInt64(h, newList); 
                        }
                        newList = null;
                        h++;
                        if (oldCellRange.Top >= maxDiff) d++;
                    }
                }
                
                // For a range not spanning whole rows, MeasureCore moves back up the cells outside
                // its columns that were pushed down with the inserted rows.
                if (topShift != 0 && !noLeft)
                {
                    MeasureCore(maxDiff, leftShift, leftShift + oldCellRange.ColCount - 1, topShift * oldCellRange.RowCount);
                }
            }

            if (rightShift > 0)
            {
                // r is rightShift * ColCount when the source lies at or right of leftShift, and is
                // added to each source column read; z is the destination column for the current
                // source column and grows by one per column.
                int r = 0;
                int z = leftShift;
                if (oldCellRange.Left >= leftShift) r = checked(rightShift * oldCellRange.ColCount);
                // Rows past the last one held, or past Bottom, hold no source cells.
                int lastRow = Math.Min(oc35139c6e941408bae3911419038ee0c, oldCellRange.Bottom + 1);

                for (int offset = 1; offset <= rightShift; offset++)
                {
                    for (int colTarget = oldCellRange.Left; colTarget <= oldCellRange.Right; colTarget++)
                    {
                        for (int i = oldCellRange.Top; i < lastRow; i++)
                        {
                            int idx = 0;
                            // Only source cells that exist are copied, and with incMode None
                            // nothing is.
                            if (incMode != TRangeCopyMode.None && SetKeywordRole[i].CreateMessage(colTarget + r, out idx))
                            {
                                if ((incMode == TRangeCopyMode.OnlyFormulas || incMode == TRangeCopyMode.OnlyFormulasAndNoObjects) && !SetKeywordRole[i][idx].l0cc590596c57404184d4fd7a08a1a253) continue;
                                int leftShift2 = checked(z - (colTarget + r));
                                TCellEntry c;
                                if (incMode == TRangeCopyMode.Formats && SetKeywordRole[i][idx].dbef2d4ca7169441fb1d92aeebaf536b5)
                                {
                                    c = TCellEntry.GetRouteData(checked(SetKeywordRole[i][idx].DstCol + leftShift2), SetKeywordRole[i][idx].MinIdx);
                                }
                                else
                                {
                                    c = SetKeywordRole[i][idx].EnsureEditable(wb, checked(SetKeywordRole[i][idx].DstCol + leftShift2));
                                }

                                // Every copy in this branch lands maxDiff - Top rows from its
                                // source row; missing destination rows are appended empty first.
                                c.TestLength7(oldCellRange, i, checked(maxDiff - oldCellRange.Top), leftShift2, wb);
                                if (i + maxDiff - oldCellRange.Top >= oc35139c6e941408bae3911419038ee0c)
                                {
                                    for (int j = oc35139c6e941408bae3911419038ee0c; j <= i + maxDiff - oldCellRange.Top; j++)
                                    {
                                        SetKeywordRole.Add(AddKeywords(0));
                                    }

                                }
                                // CreateMessage gives the position for the copy's column in the
                                // destination row, and CredEnumerate puts the copy there.
                                this[i + maxDiff - oldCellRange.Top].CreateMessage(c.DstCol, out idx);
                                this[i + maxDiff - oldCellRange.Top].CredEnumerate(idx, c);
                            }
                        }
                        z++;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the cells of range in source (the cell list of this sheet or of another one, of this workbook or of
        /// another, as wb says) rowCopies times down or colCopies times across onto this list at (destRow, destCol),
        /// moving no cell: the copies replace what was there, and their formulas are offset as the copy moves them.
        /// </summary>
        internal void CopyRangeFrom(_Child source, TXlsCellRange range, int destRow, int destCol, int rowCopies, int colCopies, TRangeCopyMode incMode, TCopyContext wb)
        {
            // The copies are all made before any is placed, so a source that overlaps the destination is read first.
            List<KeyValuePair<int, TCellEntry>> copies = new List<KeyValuePair<int, TCellEntry>>();
            // Source rows past its last row have no cells, so reading stops there.
            int lastRow = Math.Min(source.oc35139c6e941408bae3911419038ee0c, range.Bottom + 1);
            // At least one copy is made. If rowCopies is above 0 the copies stack downward and
            // colCopies only feeds the count; otherwise they go across. Example: rows 2 to 3
            // copied to destRow 10 with rowCopies 2 give row offsets 8 and 10.
            int count = Math.Max(1, Math.Max(rowCopies, colCopies));
            for (int b = 0; b < count; b++)
            {
                int rowOffset = destRow - range.Top + (rowCopies > 0 ? b * range.RowCount : 0);
                int colOffset = destCol - range.Left + (rowCopies > 0 ? 0 : b * range.ColCount);
                for (int row = Math.Max(range.Top, 0); row < lastRow; row++)
                {
                    QueueRequest oldList = source[row];
                    for (int i = 0; i < oldList.Count; i++)
                    {
                        TCellEntry cell = oldList[i];
                        // Source cells are matched against the range by Col, and their copies are
                        // built at Col plus the column offset.
                        if (!range.HasCol(cell.Col)) continue;
                        if ((incMode == TRangeCopyMode.OnlyFormulas || incMode == TRangeCopyMode.OnlyFormulasAndNoObjects) && !cell.l0cc590596c57404184d4fd7a08a1a253) continue;
                        TCellEntry r = incMode == TRangeCopyMode.Formats && cell.dbef2d4ca7169441fb1d92aeebaf536b5
                            ? TCellEntry.GetRouteData(cell.Col + colOffset, cell.XF) : cell.EnsureEditable(wb, cell.Col + colOffset);
                        r.TestLength7(range, row, rowOffset, colOffset, wb);
                        copies.Add(new KeyValuePair<int, TCellEntry>(row + rowOffset, r));
                    }
                }
            }

            // A copy of whole rows gives each row its source row's record (height, format, hidden), as the inserting copy
            // does: the records are taken first too, into rows of their own.
            List<KeyValuePair<int, QueueRequest>> rowRecords = new List<KeyValuePair<int, QueueRequest>>();
            // Runs only when range spans every column. A destination row that already exists also
            // gets a record when its source row is missing: an empty one from AddKeywords.
            for (int b = 0; range.Left <= 0 && range.Right >= FlxConsts.Max_Columns && b < count; b++)
            {
                int rowOffset = destRow - range.Top + (rowCopies > 0 ? b * range.RowCount : 0);
                for (int row = Math.Max(range.Top, 0); row <= range.Bottom && (row < lastRow || row + rowOffset < oc35139c6e941408bae3911419038ee0c); row++)
                {
                    QueueRequest record = AddKeywords(0);
                    if (row < lastRow) record.ReallyFindType(source[row], wb, true);
                    rowRecords.Add(new KeyValuePair<int, QueueRequest>(row + rowOffset, record));
                }
            }

            // dest covers every copy: two row copies of a 2 by 3 range at (10, 4) give rows 10 to
            // 13 and columns 4 to 6. MoveArea then removes the cells already there, so the copies
            // replace them.
            TXlsCellRange dest = new TXlsCellRange(destRow, destCol, destRow + range.RowCount * (rowCopies > 0 ? count : 1) - 1, destCol + range.ColCount * (rowCopies > 0 ? 1 : count) - 1);
            MoveArea(dest);
            foreach (KeyValuePair<int, QueueRequest> record in rowRecords)
            {
                // A record for a row past the end is skipped when OnViewDestroy is false for it;
                // otherwise empty rows are appended until its row exists.
                if (record.Key >= oc35139c6e941408bae3911419038ee0c && !record.Value.OnViewDestroy()) continue;
                while (oc35139c6e941408bae3911419038ee0c <= record.Key) SomeSubValue(AddKeywords(0));
                this[record.Key].ReallyFindType(record.Value, wb, true);
            }
            foreach (KeyValuePair<int, TCellEntry> copy in copies)
            {
                while (oc35139c6e941408bae3911419038ee0c <= copy.Key) SomeSubValue(AddKeywords(0));
                this[copy.Key].LogExpected(copy.Value);
            }
        }

        /// <summary>
        /// Cell count of rowTarget, or 0 for a negative row or one past the end; RunAction uses it
        /// as the capacity of a new row list.
        /// </summary>
        private int GetSchema(int rowTarget)
        {
            if (rowTarget<0 || rowTarget >= oc35139c6e941408bae3911419038ee0c) return 0;
            return this[rowTarget].Count;
        }

        /// <summary>
        /// Deletes oldRange with a shift. leftShift &gt; 0 removes leftShift * RowCount rows from
        /// Top, clipped to the rows held; rightShift &gt; 0 removes the range's cells in its own
        /// rows. All removals happen before GetFoldingsAt sees the negated shifts, and only then
        /// does GetBookmark move the remaining cells of a partial column band up into the gap.
        /// </summary>
        internal virtual void Sanity1(TXlsCellRange oldRange, int leftShift, int rightShift, TCopyContext wb)
        {
            if (leftShift > 0)
            {
                int lastRow = oldRange.Top + leftShift * oldRange.RowCount;

                if (lastRow > oc35139c6e941408bae3911419038ee0c) lastRow = oc35139c6e941408bae3911419038ee0c;

                // For whole rows, EndRead gets the first row and the count. Then each row, bottom
                // first so the indices above stay valid, gets ReadOptions and is removed, moving
                // every later row up.
                if (oldRange.Left <= 0 && oldRange.Right >= FlxConsts.Max_Columns)
                {
                    if (lastRow - oldRange.Top > 0) EndRead(oldRange.Top, lastRow - oldRange.Top);
                    for (int i = lastRow - 1; i >= oldRange.Top; i--)
                    {
                        this[i].ReadOptions();
                        TestNewDateYMD(i);
                    }
                }
                else
                {
                    // For a column band only the cells inside it are removed; the rows stay and
                    // are closed up later by GetBookmark.
                    for (int pos = lastRow - 1; pos >= oldRange.Top; pos--)
                        for (int i = this[pos].Count - 1; i >= 0; i--)
                            if (oldRange.HasCol(this[pos][i].DstCol))
                            {
                                this[pos].IsKeyDown1(i);
                            }
                }
            }

            if (rightShift > 0)
            {
                for (int rowTarget = oldRange.Top; rowTarget <= oldRange.Bottom; rowTarget++)
                {
                    if (rowTarget >= oc35139c6e941408bae3911419038ee0c) break;
                    int startPos;
                    // The scan starts at the position CreateMessage gives for column Left;
                    // IsKeyDown1 takes the cell at i out, which is why i only advances past a cell
                    // left in place.
                    this[rowTarget].CreateMessage(oldRange.Left, out startPos);

                    int i = startPos;
                    while (i < this[rowTarget].Count)
                    {
                        if (oldRange.HasCol(this[rowTarget][i].DstCol))
                        {
                            this[rowTarget].IsKeyDown1(i);
                        }
                        else
                        {
                            if (i > startPos) break; //No more items in the active range
                            i++;
                        }
                    }
                }
            }
            GetFoldingsAt(oldRange, 0 - leftShift, 0 - rightShift, wb);

            if (leftShift > 0)
            {
                if (oldRange.Left > 0 || oldRange.Right < FlxConsts.Max_Columns)
                {
                    GetBookmark(oldRange.Top, oldRange.Left, oldRange.Right, leftShift * oldRange.RowCount);
                }
            }
        }

        /// <summary>
        /// Hook called before whole rows are deleted, with the first row and the count; it does
        /// nothing here.
        /// </summary>
        internal virtual void EndRead(int firstRow, int rowCount) { }

        /// <summary>
        /// Removes every cell inside range from the rows that exist, bottom-up and from each row's
        /// last cell, so the positions still to visit stay unchanged; no row is removed.
        /// </summary>
        internal void MoveArea(TXlsCellRange range)
        {
            int lastRow = range.Bottom + 1;
            if (lastRow > oc35139c6e941408bae3911419038ee0c) lastRow = oc35139c6e941408bae3911419038ee0c;
            for (int pos = lastRow - 1; pos >= range.Top; pos--)
                for (int i = this[pos].Count - 1; i >= 0; i--)
                    if (range.HasCol(this[pos][i].DstCol))
                    {
                        this[pos].IsKeyDown1(i);
                    }
        }

        /// <summary>
        /// Visits the same cells as MoveArea but keeps them: each cell in range whose IsIconState
        /// is false is replaced in place by a GetRouteData entry with its DstCol and MinIdx, and
        /// cells with IsIconState set are left as they are.
        /// </summary>
        internal void ExportGraph(TXlsCellRange range)
        {
            int lastRow = range.Bottom + 1;
            if (lastRow > oc35139c6e941408bae3911419038ee0c) lastRow = oc35139c6e941408bae3911419038ee0c;
            for (int pos = lastRow - 1; pos >= range.Top; pos--)
                for (int i = this[pos].Count - 1; i >= 0; i--)
                    if (range.HasCol(this[pos][i].DstCol))
                    {
                        QueueRequest list = this[pos];
                        TCellEntry c = list[i];
                        if (!c.IsIconState) list[i] = TCellEntry.GetRouteData(c.DstCol, c.MinIdx);
                    }
        }

        /// <summary>
        /// Moves oldRange so its top left lands at row rowShift and column colShift; lastR is the
        /// row distance and colShift - Left the column distance. Moving down, rows are handled from
        /// Bottom up so no source row is overwritten before it moves; moving up, from Top down. i
        /// only counts the rows, and i0 is the source row.
        /// </summary>
        internal virtual void GetCurrentUser(TXlsCellRange oldRange, int rowShift, int colShift, TCopyContext wb, bool discardFormula)
        {
            bool decreases = rowShift > oldRange.Top;
            int i0 = decreases ? oldRange.Bottom : oldRange.Top;
            int di = decreases ? -1 : 1;

            int lastR = rowShift - oldRange.Top;

            TXlsCellRange newCellRange = oldRange.Offset(rowShift, colShift);

            // Whole rows with no column change move as row lists. The destination's list gets
            // TestFirebird and is replaced by the source list, or by an empty one. The source slot
            // gets a new empty list, and a destination past the end is reached through
            // GenerateItems padding.
            if (oldRange.Left <= 0 && oldRange.Right >= FlxConsts.Max_Columns && colShift == 0)
            {
                for (int i = oldRange.Bottom; i >= oldRange.Top; i--)
                {
                    QueueRequest oldList = null;

                    if (i0 < oc35139c6e941408bae3911419038ee0c && i0 >= 0)
                    {
                        oldList = this[i0];
                    }

                    if (i0 + lastR < oc35139c6e941408bae3911419038ee0c && i0 + lastR >= 0)
                    {
                        this[i0 + lastR].TestFirebird();

                        if (oldList == null) SetKeywordRole[i0 + lastR] = AddKeywords(0);
                        else SetKeywordRole[i0 + lastR] = oldList;
                    }
                    else if (oldList != null)
                    {
                        GenerateItems(oldList, i0 + lastR);
                    }

                    if (oldList != null)
                    {
                        SetKeywordRole[i0] = AddKeywords(0);

                        // Unless formulas are discarded, each formula in the moved row gets
                        // NeedsId with the old range, the source row and both distances.
                        if (!discardFormula)
                        {
                            for (int j = 0; j < oldList.Count; j++)
                            {
                                TFormulaRecord x = oldList[j].AsFormulaRecord;
                                if (x != null) x.NeedsId(oldRange, i0, lastR, colShift - oldRange.Left, wb);
                            }
                        }
                    }
                    i0 += di;
                }
            }
            else
            {
                for (int i = oldRange.Bottom; i >= oldRange.Top; i--)
                {
                    QueueRequest srcList = null;
                    if (i0 < oc35139c6e941408bae3911419038ee0c && i0 >= 0)
                    {
                        srcList = SetKeywordRole[i0];
                    }

                    QueueRequest targetList = null;
                    if (i0 + lastR < oc35139c6e941408bae3911419038ee0c && i0 + lastR >= 0)
                    {
                        targetList = SetKeywordRole[i0 + lastR];
                    }
                    else if (srcList != null)
                    {
                        targetList = AddKeywords(0);
                        GenerateItems(targetList, i0 + lastR);
                    }

                    // Destination cells inside the new range are removed first, except those also
                    // in the old range on a row of the old range, since those are source cells
                    // still to be moved.
                    if (targetList != null)
                    {
                        for (int r = targetList.Count - 1; r >= 0; r--)
                            if (newCellRange.HasCol(targetList[r].DstCol))
                            {
                                if (oldRange.HasCol(targetList[r].DstCol) && oldRange.HasRow(i0 + lastR))
                                {
                                    continue;
                                }
                                targetList.IsKeyDown1(r);

                            }
                        if (srcList != null)
                        {
                            // Source cells in the old columns leave the row right to left as
                            // copies shifted by colShift - Left through HasValidClaims. Each copy
                            // then replaces the destination cell at its column, which first gets
                            // GetCountBasic, or is inserted where CreateMessage points.
                            TCellEntry[] s = new TCellEntry[srcList.Count];
                            int cnt2 = 0;
                            for (int j = srcList.Count - 1; j >= 0; j--)
                                if (oldRange.HasCol(srcList[j].DstCol))
                                {
                                    s[cnt2] = srcList[j].HasValidClaims(colShift - oldRange.Left);
                                    cnt2++;
                                    srcList.ParseDouble(j);
                                }

                            for (int j = 0; j < cnt2; j++)
                            {
                                int pos;
                                if (targetList.CreateMessage(s[j].DstCol, out pos))
                                {
                                    targetList[pos].GetCountBasic();
                                    targetList[pos] = s[j];
                                }
                                else targetList.CredEnumerate(pos, s[j]);
                            }

                        }

                        if (!discardFormula)
                        {
                            for (int j = 0; j < targetList.Count; j++)
                            {
                                TFormulaRecord x = targetList[j].AsFormulaRecord;
                                // Only the moved cells: the row's cells outside the new range stay where they are.
                                if (x != null && newCellRange.HasCol(targetList[j].DstCol)) x.NeedsId(oldRange, i0, lastR, colShift - oldRange.Left, wb);
                            }
                        }
                    }

                    i0 += di;
                }
            }

            // With formulas discarded, FullDelegate, which does nothing here, is called once after
            // the move.
            if (discardFormula) FullDelegate(oldRange, rowShift, colShift, wb);
        }

        /// <summary>
        /// Hook for derived classes, called only when discardFormula is true.
        /// </summary>
        internal virtual void FullDelegate(TXlsCellRange oldRange, int rowShift, int colShift, TCopyContext wb) { }

        /// <summary>
        /// Does nothing unless GotoRemoval is 0 or more and equals LoginButton. Then, for a
        /// non-zero column shift, AfterSelf is called on each existing row of r with its index, r
        /// and the shift; a row shift alone has no effect here.
        /// </summary>
        internal virtual void GetFoldingsAt(TXlsCellRange r, int leftShift, int rightShift, TCopyContext wb)
        {
            if (wb.GotoRemoval < 0 || wb.LoginButton != wb.GotoRemoval) return;

            if (rightShift != 0)
            {
                int lastRow = Math.Min(oc35139c6e941408bae3911419038ee0c - 1, r.Bottom);
                for (int i = r.Top; i <= lastRow; i++)
                {
                    this[i].AfterSelf(i, r, rightShift, wb); 
                }
            }
        }
        #endregion Internal Methods
	}
}
