/*
 * Keeps an ordered list of T items and passes each sheet edit to every item in turn: range insert
 * and copy, delete, move, rename and deleted-range updates. Each item adjusts itself, and these
 * calls leave the list order alone. Size queries add each item's own figure into a long. Every
 * change to the list itself, and the insert, delete and move passes, set dummie1 to 1; nothing in
 * this class resets it.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class CountedTagger<T> where T: HeadResponse
	{
		protected List<T> sData;
		internal int dummie1;

		internal CountedTagger()
		{
			sData = new List<T>();
		}

		internal void Add(T data)
		{				
				dummie1 = 1;
				sData.Add(data);			
		}

		internal void Insert(int index, T data)
		{					
				dummie1 = 1;
				sData.Insert(index, data);			
		}

		protected void SetItem(T value, int index)
		{								
			sData[index] = value;		
				dummie1 = 1;
		}

		internal T this[int index]
		{
			get
			{				
					return sData[index];
			}
			set
			{
				SetItem(value, index);				
			}
		}

		internal int Count
		{
			get
			{				
					return sData.Count;
			}
		}

		internal void Clear()
		{						
				dummie1 = 1;
				sData.Clear();			
		}

		internal void RemoveAt(int index)
		{				
				dummie1 = 1;
				sData.RemoveAt(index);			
		}

		/// <summary>
		/// Appends what HeadResponse.ParseBlobEntry returns for each source item and keeps the
		/// existing items, so an exact copy needs Clear first.
		/// </summary>
		internal void Clone(CountedTagger<T> cdata, BlendConstant sheetInfo)
		{
			// cdata.Count is read again on every pass, so cloning a list into itself would grow it
			// with each Add and never finish. That case is reported with XlsErr.ErrInternal before
			// the loop.
			if (Type.ReferenceEquals(cdata.sData, sData)) ThreadSafeList.IsNullOrZero(XlsErr.ErrInternal);
			dummie1 = 1;
			for (int i = 0; i < cdata.Count; i++)
			{
				Add((T)HeadResponse.ParseBlobEntry(cdata[i], sheetInfo));
			}
		}

		/// <summary>
		/// With a null range every item gets MakeGoTo; with a range, each item gets MakeByRefType
		/// and the range is passed on.
		/// </summary>
		internal void NotifySheetRenamed(InternalType pSheet, Negotiator notifier, TXlsCellRange range)
		{
			if (range == null)
			{
				OnSheetRenamed(pSheet, notifier);
				return;
			}
			OnSheetRenamed(pSheet, notifier, range);
		}

		private void OnSheetRenamed(InternalType pSheet, Negotiator notifier)
		{
			int c = Count;
			for (int i = 0; i < c; i++)
			{
				T sd = this[i];
				sd.MakeGoTo(pSheet, notifier);
			}
		}


		private void OnSheetRenamed(InternalType pSheet, Negotiator notifier, TXlsCellRange range)
		{
			int c = Count;
			for (int i = 0; i < c; i++)
			{
				T sd = this[i];
				sd.MakeByRefType(pSheet, notifier, range);
			}
		}


		/// <summary>
		/// A null range sums SetAlias over all items, and any other range sums TryGetType(range).
		/// For example, items reporting 10, 20 and 5 give 35, and an empty list gives 0.
		/// </summary>
		internal long GetSize(TXlsCellRange range)
		{

			if (range == null)
			{
				return GetTotalSize();
			}
			else
			{
				return GetWrittenSize(range);
			}
		}

		private long GetTotalSize()
		{
			long local = 0;
			int c = Count;		
			for (int i = 0; i < c; i++)
			{
				T sd = this[i];
				local += sd.SetAlias();
			}
			return local;
		}

		private long GetWrittenSize(TXlsCellRange range)
		{
			long local = 0;
			int c = Count;
			for (int i = 0; i < c; i++)
			{
				T c1 = this[i];
				local += c1.TryGetType(range);

			}
			return local;
		}
	
		/// <summary>
		/// Count is read on every pass here, whereas the rename and size loops read it once before
		/// looping.
		/// </summary>
		internal void InsertAndCopyRange(TXlsCellRange sourceRange, int destRow, int destCol, int rowCount, int colCount, TRangeCopyMode copyMode, TFlxInsertMode insertMode, BlendConstant sheetInfo)
		{			
			dummie1 = 1;
			for (int i = 0; i < Count; i++)
			{
				T c = this[i];
				c.GetCode(sourceRange, destRow, destCol, rowCount, colCount, copyMode, insertMode, sheetInfo);
			}
		}

		internal void DeleteRange(TXlsCellRange cellRange, int rowCount, int colCount, BlendConstant sheetInfo)
		{					
			dummie1 = 1;
			for (int i = 0; i < Count; i++)
			{
				T c = this[i];
				c.TestInstances(cellRange, rowCount, colCount, sheetInfo);
			}					
		}

		internal void MoveRange(TXlsCellRange cellRange, int newRow, int newCol, BlendConstant sheetInfo)
		{
			dummie1 = 1;
			for (int i = 0; i < Count; i++)
			{
				T c = this[i];
				c.IsEmptyColor(cellRange, newRow, newCol, sheetInfo);
			}
		}

		internal void UpdateDeletedRanges(IntersectNode deletedRanges)
		{			
			for (int i = 0; i < Count; i++)
			{
				T c = this[i];
				c.TestEquals(deletedRanges);
			}
		}
	
	
	}	
}
