/*
 * Three generic containers used by the sheet model. MongoIdentity keeps a list with two flags:
 * Improvements marks that the list is sorted, and CurrentOS marks that it was changed. It also
 * forwards two range operations to every item. ReloadBehavior keeps sorted, non-overlapping row
 * ranges [InputVariables, Closing] within 0..MaxRow and finds them by binary search on the start
 * row. It joins touching ranges when SmokeTest says they match, and it supports setting, clearing,
 * inserting, deleting and copying rows. DispatchReader keeps records with CastTo and
 * ReadProperties hooks that run when items come in and go out. It sorts lazily and sums item
 * sizes.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace FlexCel.XlsAdapter
{
	#region Collections
	internal class MongoIdentity<T> where T: Sorted
   {
		#region Variables
		protected List<T> ServiceName;
		protected IComparer<T> AutoMaps;
		protected bool Improvements;
		protected bool CurrentOS;
		#endregion

		#region Create
		internal MongoIdentity()
			: base()
		{
			Improvements = false;
			ServiceName = new List<T>();
		}
		#endregion

		#region List Members

		/// <summary>
		/// Appending can break the order, so the sorted flag is cleared. CurrentOS records that the
		/// list changed.
		/// </summary>
		internal void TestIntCtor (T Item)
		{
			ServiceName.Add(Item);
			Improvements = false;
			CurrentOS = true;
		}

		internal void AddContent(int Index, T Item)
		{
			ServiceName.Insert(Index, Item);
			CurrentOS = true;
		}

		protected void ConstructedBy(T value, int Index)
		{
			ServiceName[Index] = value;
			CurrentOS = true;
		}

		internal T this[int index]
		{
			get
			{
				return ServiceName[index];
			}
			set
			{
				ConstructedBy(value, index);
			}
		}


		internal int ThreadStack
		{
			get 
			{
				return ServiceName.Count;
			}
		}

		internal void ListFiles(TXlsCellRange RowCol, int Column, int OOffset, HomeAddress POffsetC, bool OSkipDraw)
		{
			for (int i = 0; i < ThreadStack; i++)
			{
				T item = this[i];
				item.BubbleClicked(RowCol, Column, OOffset, POffsetC, OSkipDraw);
			}
		}

		internal void VisitSource(TXlsCellRange RowCol, int Column, int OOffsetR, HomeAddress POffsetC)
		{
			for (int i = 0; i < ThreadStack; i++)
			{
				T item = this[i];
				item.CheckResult(RowCol, Column, OOffsetR, POffsetC);
			}
		}

		/// <summary>
		/// Sorts with the AutoMaps comparer, then marks the list as sorted and changed.
		/// </summary>
		internal void GetHeapSizes()
		{
			ServiceName.Sort(AutoMaps);
			Improvements = true;
			CurrentOS = true;
		}

		internal void ReadAndResolve(int index)
		{
			ServiceName.RemoveAt(index);
			CurrentOS = true;
		}

		/// <summary>
		/// The list is marked changed only when the item was actually found and removed.
		/// </summary>
		internal void GetTableNames(T item)
		{
			if (ServiceName.Remove(item)) CurrentOS = true;
		}

		#endregion
	}
	#endregion

	#region Merge

	/// <summary>
	/// InnerList is ordered by start row, and no two ranges overlap. Every public change keeps that
	/// order so that Find's binary search stays valid.
	/// </summary>
	internal class ReloadBehavior<T> where T: DomainImplB, new()
	{
		#region Variables
		private List<T> InnerList;
		private int MaxRow;
		#endregion

		#region Create
		public ReloadBehavior(int maxRow)
		{
			MaxRow = maxRow;
			InnerList = new List<T>();
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Binary search on start rows. It returns the index of a range that starts exactly at Row,
		/// or else the bitwise complement of the insertion point. For example, with starts [0, 5,
		/// 10] and Row 7, lo ends at 2 and the result is ~2 = -3.
		/// </summary>
		private int Find(int Row)
		{
			int lo = 0;
			int hi = InnerList.Count - 1;

			while (lo <= hi) 
			{
				int i = (lo + hi)/2;
				int c = InnerList[i].InputVariables;
				if (c < Row) 
					lo = i + 1;
				else if (c > Row) 
					hi = i - 1;
				else
					return i;
			}
			return ~(lo);
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// On a miss, ~Pos - 1 is the last range that starts before Row. That range is returned
		/// only if Row is inside it. Pos is left pointing at it, or at -1 when Row is before every
		/// range. For example, with [0-3][5-8], Row 7 returns index 1, while Row 4 returns null
		/// with Pos 0. Rows outside 0..MaxRow return default with Pos 0.
		/// </summary>
		internal T ConvertToList(int Row, out int Pos)
		{
			Pos = 0;
			if (Row < 0 || Row > MaxRow) return default(T);

			Pos = Find(Row);
			if (Pos >= 0) return InnerList[Pos];

			Pos = ~(Pos) - 1;

			if (Pos >= 0 && Pos < InnerList.Count
				&& InnerList[Pos].InputVariables <= Row
				&& InnerList[Pos].Closing >= Row) return InnerList[Pos];



			return null;
		}

		/// <summary>
		/// Stores Source over its rows after clamping it to the sheet. A matching range that ends
		/// right before Source absorbs it. Otherwise Source is cut out of the range that contains
		/// it and inserted there. Later ranges are then dropped, merged or trimmed.
		/// </summary>
		internal void SyncDownBase(T Source)
		{
			if (Source.InputVariables < 0) Source.InputVariables = 0;
			if (Source.Closing > MaxRow) Source.Closing = MaxRow;
					
			int p;
			T Item = ConvertToList(Source.InputVariables, out p);

			// p may be -1 when Source starts before every range, so it is checked before indexing.
			if (p >= 0 && InnerList[p].Closing == Source.InputVariables - 1)
			{
				T t = InnerList[p];
				if (t.SmokeTest(Source)) Item = InnerList[p];
			}

			if (p >= 1 && InnerList[p - 1].Closing == Source.InputVariables - 1)
			{
				T t = InnerList[p - 1];
				if (t.SmokeTest(Source))
				{
					p--;
					Item = InnerList[p];
				}
			}

			// If they match, the existing item grows and takes the place of Source for the cleanup
			// below.
			if (Source.SmokeTest(Item))
			{
				Item.Closing = Math.Max(Item.Closing, Source.Closing);
				Source = Item;
			}
			else
			{
				// Otherwise the rows are cut out of Item first. For example, with [0-9 A],
				// inserting a different [3-5 B] makes the private AddUser give [0-2 A][6-9 A] with
				// p=0, and B is then inserted at 1.
				if (Item != null)
					AddUser(Item, ref p, Source.InputVariables, Source.Closing);

				p++;
				InnerList.Insert(p, Source);
			}

			// Walks the ranges after Source. Any that end inside Source are removed. A range that
			// starts past Closing+1 stops the walk. A range that overlaps or touches is either
			// merged, if it matches, or trimmed to start after Source and removed if that leaves
			// it empty.
			int i = p + 1;
			while (i < InnerList.Count)
			{
				if (InnerList[i].Closing <= Source.Closing)
					InnerList.RemoveAt(i);
				else if	(InnerList[i].InputVariables > Source.Closing + 1) 
					break;
				else
				{
					T t = InnerList[i];
					if (t.SmokeTest(Source))
					{
						Source.Closing = InnerList[i].Closing;
						InnerList.RemoveAt(i);
						break;
					}
					else
					{
						InnerList[i].InputVariables = Source.Closing + 1;

						if (InnerList[i].Closing < InnerList[i].InputVariables)
						{
							InnerList.RemoveAt(i);
						}
						break;
					}
				}
			}
		}

		internal T RedirectAction(int Index)
		{
			int p;
			T Result = ConvertToList(Index, out p);
			return Result;
		}

		internal T AddMessage(int ValueIndex)
		{
			return InnerList[ValueIndex];
		}

		internal void GetRowType()
		{
			InnerList.Clear();
		}

		/// <summary>
		/// Deletes Cnt rows starting at Rw. Rows Rw..last are cut from the range that contains
		/// them, and ranges ending inside the block are dropped. Later ranges move up, clamped to
		/// Rw. Starts beyond MaxRow and ends at MaxRow-1 or above are left in place, so ranges that
		/// reach the sheet end stay there. For example, [2-4][10-12] with Rw=5 and Cnt=3 becomes
		/// [2-4][7-9].
		/// </summary>
		internal void OnCancel (int Rw, int Cnt)
		{
			int last = Rw + Cnt - 1;
			int p;
			T Item = ConvertToList(Rw, out p);

			if (Item != null)
				AddUser(Item, ref p, Rw, last);

			int Removerange = 0;
			int i = p + 1;
			while (i < InnerList.Count)
			{
				if (InnerList[i].Closing <= last)
					Removerange++;
				else
				{
					if (InnerList[i].InputVariables <= MaxRow) InnerList[i].InputVariables -= Cnt;
					if (InnerList[i].InputVariables < Rw) InnerList[i].InputVariables = Rw;
					if (InnerList[i].Closing < MaxRow - 1) InnerList[i].Closing -= Cnt;
				}
				i++;
			}
			if (Removerange > 0) InnerList.RemoveRange(p + 1, Removerange);

			// The deletion can bring two matching ranges together, so they are joined.
			if (p >= 0 && p + 1 < InnerList.Count && InnerList[p].Closing + 1 == InnerList[p + 1].InputVariables)
			{
				T t = InnerList[p];
				if (t.SmokeTest(InnerList[p + 1]))
				{
                    InnerList[p].Closing = InnerList[p + 1].Closing;
					InnerList.RemoveAt(p + 1);
				}
			}		
		}

		/// <summary>
		/// Inserts Count rows before Row. A range that spans Row is split, so only its part from
		/// Row on moves down. If the range starts exactly at Row, p is stepped back so the whole
		/// range moves.
		/// </summary>
		internal void HasBookmark(int Row, int Count)
		{
			int p;
			T Item = ConvertToList(Row, out p);

			if (Item != null)
			{
				if (Item.InputVariables < Row)
				{
					T t = (T)Item.ScanForFavIcon();
					t.InputVariables = Row;
					InnerList.Insert(p + 1, t);
					Item.Closing = Row - 1;
				}
				else
					p--;
			}
			for (int i = InnerList.Count - 1; i > p; i--)
			{
				InnerList[i].InputVariables += Count;
				InnerList[i].Closing += Count;
			}
		}

		#endregion

		internal int AliasToken
		{
			get { return InnerList.Count; }

		}

		#region Internal rw Methods

		/// <summary>
		/// Appends a copy of each item from Source, made through ScanForFavIcon, without clearing
		/// existing items.
		/// </summary>
		internal void WordBoundary3(ReloadBehavior<T> Source)
		{
			for(int i = 0; i < Source.AliasToken; i++)
			{
				T t = Source.AddMessage(i);
				InnerList.Add((T)t.ScanForFavIcon());
			}

		}

		/// <summary>
		/// Walks StartRow..EndRow in segments. Gaps between ranges get CreateNewItem, which may
		/// return null to leave the gap empty. Existing ranges get a copy cut to the segment. Each
		/// item is changed by alRows and written back with SyncDownBase. Because that can insert or
		/// remove entries, p is found again afterwards.
		/// </summary>
		internal void CommonHandle(int StartRow, int EndRow, Action<T> alRows, Func<int, int, T> CreateNewItem)
		{
			int p;
			T Item = ConvertToList(StartRow, out p);

			int Cur = StartRow;
			while (Cur <= EndRow)
			{
				int ToRow;
				T item;

				if (Item == null)
				{
					if (p + 1 < AliasToken)
						ToRow = Math.Min(InnerList[p + 1].InputVariables - 1, EndRow);
					else
						ToRow = EndRow;
				
					item = CreateNewItem(Cur, ToRow);
				}
				else
				{
					ToRow = Math.Min(Item.Closing, EndRow);
					item = (T)Item.ScanForFavIcon();
					item.InputVariables = Cur;
					item.Closing = ToRow;
				}

				if (item != null)
				{
					alRows(item);
					SyncDownBase(item);
					if (p >= InnerList.Count) p = InnerList.Count - 1;
					while (p > 0 && InnerList[p].InputVariables > Cur) p--;
					while (p + 1 < InnerList.Count && InnerList[p + 1].InputVariables <= Cur) p++;
				}

				Cur = ToRow + 1;
				if (p + 1 < InnerList.Count && Cur >= InnerList[p + 1].InputVariables)
				{
					p++;
					Item = InnerList[p];
				}
				else
					Item = null;
			}
		}

		/// <summary>
		/// Clears StartRow..EndRow. The range that contains StartRow is trimmed or split, ranges
		/// that end inside the block are removed, and the next range is made to start after EndRow.
		/// </summary>
		internal void AddUser(int StartRow, int EndRow)
		{
			int p;
			T Item = ConvertToList(StartRow, out p);
			if (Item != null) AddUser(Item, ref p, StartRow, EndRow);

            p++;

			int Removerange = 0;
			for (int i = p; i < InnerList.Count; i++)
			{
				if (InnerList[i].Closing > EndRow) break;
				Removerange++;
			}
			if (Removerange > 0) InnerList.RemoveRange(p, Removerange);

			if (p >= InnerList.Count) return;

			Item = InnerList[p];
			if (Item.InputVariables < EndRow + 1)	Item.InputVariables = EndRow + 1;
		}

		/// <summary>
		/// Cuts StartRow..LastRow out of Item. If Item starts before StartRow, its head is kept and
		/// any tail goes into a new item after it. Otherwise Item is trimmed or removed, and p
		/// drops by one so that it still points just before the cleared block.
		/// </summary>
		private void AddUser(T Item, ref int p, int StartRow, int LastRow)
		{
			if (Item.InputVariables < StartRow)
			{
				if (Item.Closing > LastRow)
				{
					T item = (T)Item.ScanForFavIcon();
					item.InputVariables = LastRow + 1;
					InnerList.Insert(p + 1, item);
				}
				Item.Closing = StartRow - 1;
			}
			else
			{
				if (Item.Closing > LastRow)
				{
					Item.InputVariables = LastRow + 1;
				}
				else
					InnerList.RemoveAt(p);
				p--;
			}
		}

		/// <summary>
		/// Moves the value at row Index to NewIndex by copying it, or by clearing NewIndex when
		/// Index is empty, and then clears Index. If NewIndex is outside the sheet, Index is only
		/// cleared.
		/// </summary>
		internal void ResetContext(int Index, int NewIndex)
		{
			T Item = RedirectAction(Index);
			if (NewIndex >= 0 && NewIndex <= MaxRow)
			{
				if (Item == null)
					AddUser(NewIndex, NewIndex);
				else
				{
					T item = (T)Item.ScanForFavIcon();
					item.InputVariables = NewIndex;
					item.Closing = NewIndex;
					SyncDownBase(item);
				}
			}
			
			AddUser(Index, Index);
		}

		/// <summary>
		/// Same as ResetContext, but row Index is kept, so this copies rather than moves.
		/// </summary>
		internal void TestEmptyArray(int Index, int NewIndex)
		{
			T Item = RedirectAction(Index);

			if (NewIndex >= 0 && NewIndex <= MaxRow)
			if (Item != null)
			{
				T item = (T)Item.ScanForFavIcon();
				item.InputVariables = NewIndex;
				item.Closing = NewIndex;
				SyncDownBase(item);
			}
			else
				AddUser(NewIndex, NewIndex);
		}
		#endregion
    }
	#endregion

	#region Record lists
	/// <summary>
	/// Record list with hooks. CastTo runs after an item takes an index, and ReadProperties runs
	/// before it leaves. SzExeFile means the list is known to be sorted. Appending or replacing
	/// clears it, and VisitChildren sets it again.
	/// </summary>
	internal class DispatchReader<T> : FlexCel.Core.LinearRetry where T: Facebook
    {
		#region Variables
		protected bool SzExeFile;
		protected List<T> WrappedBusMock;
		#endregion

		#region Create

		internal DispatchReader()
			: base()
		{
			SzExeFile = true;
			WrappedBusMock = new List<T>();
		}
		#endregion

		#region List Members

		internal void ToDefinition (T Data)
		{
			WrappedBusMock.Add(Data);
			CastTo(Data, CairoColor - 1);
			if (SzExeFile) SzExeFile = false;
		}

		internal void CombinedAsset(int index, T Data)
		{
			WrappedBusMock.Insert(index, Data);
			CastTo(Data, index);
		}


		/// <summary>
		/// The item being replaced gets ReadProperties first. Null items skip both hooks.
		/// </summary>
		protected void HwndHook (T Data, int Index)
		{
			if (WrappedBusMock[Index] !=  null) ReadProperties(WrappedBusMock[Index], Index);
			WrappedBusMock[Index] = Data;
			SzExeFile = false;

			if (Data !=  null) CastTo(Data, Index);
		}

		internal T this[int index]
		{
			get
			{
				return WrappedBusMock[index];
			}
			set
			{
				HwndHook(value, index);
			}
		}

		internal virtual void ReplyUpdated(int index)
		{
			ReadProperties(WrappedBusMock[index], index);
			WrappedBusMock.RemoveAt(index);
		}

		internal virtual void CastTo(T Data, int index)
		{
		}

		internal virtual void ReadProperties(T Data, int index)
		{
		}

		internal int CairoColor
		{
			get
			{
				return WrappedBusMock.Count;
			}
		}

		/// <summary>
		/// Calls ReadProperties on every item from last to first, null items included, then empties
		/// the list.
		/// </summary>
		public virtual void GetComment()
		{
			for (int i = CairoColor - 1; i >= 0; i--)
			{
				ReadProperties(WrappedBusMock[i], i);
			}
			WrappedBusMock.Clear();
		}

		internal virtual void VisitChildren()
		{
			WrappedBusMock.Sort();
			SzExeFile = true;
		}

		internal void IsAliasUsed()
		{
			if (!SzExeFile)
				VisitChildren();
		}

		/// <summary>
		/// Sorts first if needed, because BinarySearch with a null comparer uses the default
		/// ordering. idx ends as the index found, or as the insertion point when nothing matches.
		/// </summary>
		internal bool SetAliases(T item, ref int idx)
		{
			if (!SzExeFile) VisitChildren();
			idx = WrappedBusMock.BinarySearch(0, WrappedBusMock.Count, item, null);
			bool search = idx >=0;
			if (idx < 0) idx = ~idx;
			return search;
		}

		protected virtual T RegisterLocal(T item, HomeAddress aOffset)
		{
			return (T)Facebook.ParseDateTime(item, aOffset);
		}

		internal virtual void AddToken(DispatchReader<T> List, HomeAddress aOffset)
		{
			// If the list given is the same underlying list, XlsErr.ErrInternal is passed to
			// ResponseStream.AddFile before any copying.
			if (List != null && List.WrappedBusMock == WrappedBusMock) ResponseStream.AddFile(XlsErr.ErrInternal);
			if (List != null) 
			{
				WrappedBusMock.Capacity += List.CairoColor;
				SzExeFile = false;
				// Each item is copied through RegisterLocal with aOffset, then appended and
				// announced to CastTo at its new index.
				for (int i = 0; i < List.CairoColor; i++)
				{
					T t = RegisterLocal(List[i], aOffset);
					WrappedBusMock.Add(t);
					CastTo(t, CairoColor - 1);
				}
			}
		}

		/// <summary>
		/// Adds up CopyFrom over the non-null items. FieldDirection does the same with
		/// ParseScopeSet.
		/// </summary>
		internal virtual long NoOptimization
		{
			get
			{
				int Sz = 0;
				for (int i = CairoColor - 1; i >= 0; i--)
				{
					T Item = WrappedBusMock[i];
					if (Item != null)
						Sz += Item.CopyFrom();
				}
				return Sz;
			}
		}

		internal virtual long FieldDirection
		{
			get
			{
				int Sz = 0;
				for (int i = CairoColor - 1; i >= 0; i--)
				{
					T Item = WrappedBusMock[i];
					if (Item != null)
						Sz += Item.ParseScopeSet();
				}
				return Sz;
			}
		}

		#endregion

		#region Add methods

		/// <summary>
		/// Cnt is read once, and the call is forwarded to each non-null item in list order.
		/// </summary>
		public virtual void LeftJoin(QueryOperator Workbook, TChartDataRecord At, int SheetIndex)
		{
			int Cnt = WrappedBusMock.Count;
			for (int i = 0; i < Cnt; i++)
			{
				T Item = WrappedBusMock[i];
				if (Item != null)
					Item.OnClearToolBar(Workbook, At, SheetIndex); 
			}
		}

		public virtual void ValidateMinute(JsonException Cache, int CacheBits, ColorBgra aOffset)
		{
			int Cnt = WrappedBusMock.Count;
			for (int i = 0; i < Cnt; i++)
			{
				T Item = WrappedBusMock[i];
				if (Item != null)
					Item.PurgeDocuments(Cache, CacheBits, aOffset);
			}
		}
		#endregion
	}
	#endregion
}
