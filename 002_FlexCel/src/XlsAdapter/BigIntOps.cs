/*
 * Keeps a list of hyperlink records over cell ranges and a lookup index built from that list, and
 * keeps both in step as sheets are copied, inserted into, deleted from or moved. Each change to
 * the list sets a dirty flag, and range queries through RaiseChanged rebuild the index first when
 * that flag is set, so the index is only rebuilt when it is next needed. The same class also feeds
 * each record to the stream writer for saving and sums their sizes, sorting the list before it
 * writes.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

 
namespace FlexCel.XlsAdapter
{
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
	internal class BigIntOps
	{
		#region Private Variables

        /// <summary>
        /// The list of records, kept in the order they were added until SetPrimaryKeys sorts it.
        /// </summary>
        private readonly List<THyperlinkRecord> TcpPortJson; 
        /// <summary>
        /// Lookup index over the record ranges, rebuilt from the list by EnqueueMessage.
        /// </summary>
        private readonly GacEntry<THyperlinkRecord> SecmapSize;
        
        /// <summary>
        /// Dirty flag: true when the list has changed since the index was last built, and starts
        /// true so the first query builds it.
        /// </summary>
        private bool LpRebootMsg = true;

        #endregion

		internal BigIntOps()
		{
            TcpPortJson = new List<THyperlinkRecord>();
            SecmapSize = new GacEntry<THyperlinkRecord>();
		}

        internal void TestConcat(THyperlinkRecord cf8)
		{
			TcpPortJson.Add(cf8);

			LpRebootMsg = true;
		}

        /// <summary>
        /// Adds a hyperlink as the xls record target reads it (the same as <see cref="TestConcat"/>).
        /// </summary>
        internal void EqualityTests(THyperlinkRecord link)
        {
            TestConcat(link);
        }

        internal THyperlinkRecord this[int Index] {get {return TcpPortJson[Index];} }

		internal int Count
		{
			get {return TcpPortJson.Count;}
		}

		/// <summary>The number of hyperlinks, under the name the workbook and the xlsx writer read it by.</summary>
		internal int v97292bf62e034a4bb67e785d5fbe2b7f => Count;

		/// <summary>
		/// Sorts the list in place; both save paths call this before writing.
		/// </summary>
		internal void SetPrimaryKeys()
		{
			TcpPortJson.Sort();
		}

		/// <summary>
		/// Any removal marks the index stale, because the index still holds the removed record.
		/// </summary>
		internal void DelayNRequests(int Index)
		{
			LpRebootMsg = true;
			TcpPortJson.RemoveAt(Index);
		}

		/// <summary>
		/// Rebuilds the index only when the flag says the list has changed, then clears the flag.
		/// </summary>
		internal void NextNewLine()
		{
            if (LpRebootMsg)
			{
				EnqueueMessage();
				LpRebootMsg = false;
			}
		}
		
		/// <summary>
		/// Resets the index with AddCoeff, then adds every record in list order.
		/// </summary>
		internal void EnqueueMessage()
		{
            SecmapSize.AddCoeff();
			for (int i = 0; i < TcpPortJson.Count; i++)
			{
				SecmapSize.SendAssertion(TcpPortJson[i]);
			}
		}

        internal void CreateSession(BigIntOps anotherCells, TCopyContext operation)
        {            
            // Copying a list into itself would make Count grow with each addition, so it is
            // rejected as an internal error.
            if (anotherCells.TcpPortJson == TcpPortJson) XlsMessages.ThrowException(XlsErr.ErrInternal);
            for (int i = 0; i < anotherCells.Count; i++)
            {
                TestConcat(THyperlinkRecord.InvalidateAll(anotherCells[i], operation));
            }
        }

        internal void AddLeaseId(BigIntOps anchoredObject, TXlsCellRange r, int row, int column, TCopyContext operation)
        {
            if (anchoredObject == null) return;
            // Queries the source's index for records touching r and adds an offset copy of each,
            // shifted by row and column.
            anchoredObject.RaiseChanged(r, true, node => TestConcat(THyperlinkRecord.InvalidateAll(node, operation).WriteChunk(row, column)));
            LpRebootMsg = true;
        }

        public void RaiseChanged(TXlsCellRange range, bool addNode, Action<THyperlinkRecord> raiseAction)
        {
            // The index must be current before it is queried, or records added or moved since the
            // last build would be missed.
            NextNewLine();
            SecmapSize.ShowNode(range.Top, range.Left, range.Bottom, range.Right, addNode, raiseAction);
        }
        internal void VerifyAssigned(IXlsStreamWriter src, TSaveData existingAnchoredObject, TXlsCellRange range)
        {
            // A null range writes every record with -1; a range passes it on to each record to
            // write.
            if (range == null)
            {
                ShouldBeFalse(src, existingAnchoredObject);
                return;
            }

            ReadSerString(src, existingAnchoredObject, range);
        }

        private void ShouldBeFalse(IXlsStreamWriter srcCell, TSaveData existingPicture)
        {
            SetPrimaryKeys();
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                this[i].OutlineEvent(srcCell, existingPicture, -1);
            }
        }

        private void ReadSerString(IXlsStreamWriter someCell, TSaveData somePicture, TXlsCellRange range)
        {          
            SetPrimaryKeys();
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                this[i].AddInternal(someCell, somePicture, range);
            }
        }

        /// <summary>
        /// Gives the total as a long so that many records cannot overflow an int; a null range sums
        /// every record's full size.
        /// </summary>
        internal long TDivEx(TXlsCellRange r)
        {
            if (r == null) return Unindent();
            return StripNamespace(r);
        }

        private long Unindent()
        {
            long ret = 0;
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                ret += this[i].HandleTake();
            }
            return ret;
        }
        private long StripNamespace(TXlsCellRange cr)
        {
            long ret = 0;
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                ret += this[i].TestMaxUtc(cr);
            }
            return ret;
        }

        internal void VisitAnyNode(TXlsCellRange r, TFlxInsertMode insertMode, int row, int column, int rowCount, int colCount, TRangeCopyMode copyMode, TCopyContext state)
	    {
	        int Local_Count = Count;
	        LpRebootMsg = true;
	        // Shifts every existing record for the inserted rows or columns; the count is taken
	        // before any copies are added.
	        for (int i = 0; i < Local_Count; i++)
	        {
	            this[i].GetUserTest(r.InsertText(row, column, insertMode), rowCount, colCount, state);
	        }

	        if (copyMode == TRangeCopyMode.None) return;
	        int Local_RTop = r.Top;
			int Local_RLeft = r.Left;

	        // When the insertion is at or above the source range, the source itself moved down,
	        // e.g. Top 5, RowCount 3, row 5, rowCount 2 gives a new top of 5 + 2*3 = 11.
	        if (row <= r.Top) Local_RTop += rowCount * r.RowCount;
	        if (column <= r.Left) Local_RLeft += colCount * r.ColCount;

	        int Local_RightBorder = Local_RLeft + r.ColCount - 1;
	        int Local_BottomBorder = Local_RTop + r.RowCount - 1;


	        if (!(rowCount > 0 || colCount > 0)) return;
	        
            // Adds rowCount copies of each record found in the moved source: with the numbers
            // above the row offsets are 5-11 = -6 and -3, putting copies at rows 5..7 and 8..10.
            RaiseChanged(new TXlsCellRange(Local_RTop, Local_RLeft, Local_BottomBorder, Local_RightBorder), true,
                node =>
                {
                    //copied items
                    for (int j = 0; j < rowCount; j++)
                        TestConcat(THyperlinkRecord.InvalidateAll(node, state).WriteChunk(row - Local_RTop + j * r.RowCount,
                                                                                 column - Local_RLeft));
                    for (int j = 0; j < colCount; j++)
                        TestConcat(THyperlinkRecord.InvalidateAll(node, state).WriteChunk(row - Local_RTop,
                                                                                 column - Local_RLeft + j * r.ColCount));
                });

            
	        LpRebootMsg = true;
	    }
		internal void MD5BigDataTest(TXlsCellRange r, int rowsToSkip, int colsToSkip, TCopyContext s)
		{
			LpRebootMsg = true;
            int Local_Count = Count;


			// The removal zone spans r plus rowsToSkip-1 further blocks of its size, e.g. r rows
			// 5..7 with rowsToSkip 2 reaches row 7+3 = 10.
			int Local_RowsToSkip = rowsToSkip - 1;
			if (Local_RowsToSkip < 0) Local_RowsToSkip = 0;

			int Local_ColsToSkip = colsToSkip - 1;
			if (Local_ColsToSkip < 0) Local_ColsToSkip = 0;

			// Walks backwards so RemoveAt does not shift records not yet visited.
			for (int i = Local_Count - 1; i >= 0; i--)
			{
                THyperlinkRecord tmp = this[i];
				if (tmp.FirstRow >= r.Top && tmp.LastRow <= r.Bottom + r.RowCount * Local_RowsToSkip  && tmp.FirstCol >= r.Left && tmp.LastCol <= r.Right + r.ColCount * Local_ColsToSkip)
				{ 
                    TcpPortJson.RemoveAt(i);
				}
				else
				{
					tmp.GetUserTest(r, -rowsToSkip, -colsToSkip, s);
					// A record whose rows collapsed after the shift has no cells left, so it is
					// dropped.
					if (tmp.LastRow < tmp.FirstRow) TcpPortJson.RemoveAt(i);
				}
			}

		}

		internal void ConvertItems(TXlsCellRange oldR, int newRow, int newCol, TCopyContext operation)
		{
			LpRebootMsg = true;
			// Only moves within a single sheet proceed; the dirty flag is still set on the early
			// return.
			if (operation.GotoRemoval < 0 || operation.LoginButton != operation.GotoRemoval) return;

			for (int i = Count - 1; i >= 0; i--)
			{
                THyperlinkRecord tmp = this[i];
				// Records wholly inside the source are offset to the destination; records wholly
				// inside the destination are removed, since the moved ones replace them.
				if (tmp.FirstRow >= oldR.Top && tmp.LastRow <= oldR.Bottom && tmp.FirstCol >= oldR.Left && tmp.LastCol <= oldR.Right)
				{ 
					tmp.WriteChunk(newRow - oldR.Top, newCol - oldR.Left);
				}
				else if (tmp.FirstRow >= newRow && tmp.LastRow <= newRow + oldR.RowCount - 1 && tmp.FirstCol >= newCol && tmp.LastCol <= newCol + oldR.ColCount - 1)
				{
                    TcpPortJson.RemoveAt(i);
				}
			}
		}

		internal void CancelAll(TXlsCellRange r)
		{
			LpRebootMsg = true;
			for (int i = Count - 1; i >= 0; i--)
			{
                THyperlinkRecord tmp = this[i];
				// Only records that lie entirely inside r are removed; ones partly inside are left
				// as they are.
				if (tmp.FirstRow >= r.Top && tmp.LastRow <= r.Bottom && tmp.FirstCol >= r.Left && tmp.LastCol <= r.Right)
				{ 
                    TcpPortJson.RemoveAt(i);
				}
			}
		}
		internal void ToMongoUrl(int index, TXlsCellRange newCellRef)
		{
			this[index].GetEventProps(newCellRef);
			LpRebootMsg = true;
		}
	}
}
