/*
 * Keeps InvalidFilter3 items in a List ordered by their IsZero key. It runs OnAdd and OnRemove
 * hooks on the changes it makes itself, and calls GetChildren on items it deletes or replaces.
 * Find is a keyed search that uses the key itself as the first guess at the position.
 * InsertAt(obj) builds on it to replace or insert, and the column-shift and branch helpers swap
 * each item for the value its own method returns. Sizes and saves walk the items in list order.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class DbImage: List<InvalidFilter3>
    {
        public DbImage(int capacity): base(capacity){}

        /// <summary>
        /// This indexer hides List's own. Assigning through it goes via ReplaceAt so the hooks run,
        /// while code holding the object as a List&lt;InvalidFilter3&gt; writes without hooks.
        /// </summary>
        public InvalidFilter3 this[int index]
        {
            get
            {
                return base[index];
            }
            set
            {
                ReplaceAt(index, value);
            }
        }

        public virtual void OnRemove(InvalidFilter3 obj, int index)
        {
        }

        public virtual void OnAdd(InvalidFilter3 obj, int index)
        {
        }

        public void Delete(int index)
        {
            // The hook runs first, then GetChildren on the removed item, then the removal itself.
            // RemoveRecord skips GetChildren.
            InvalidFilter3 lastObj = this[index];
            OnRemove(lastObj, index);
            lastObj.GetChildren();
            RemoveAt(index);
        }

        public void InsertAt(InvalidFilter3 obj)
        {
            int index;
            // Find leaves Index at the insertion point on a miss, so the list stays ordered by
            // IsZero. An existing key is replaced instead of duplicated.
            if (FindByKey(obj.IsZero, out index))
            {
                ReplaceAt(index, obj);
            }
            else
            {
                InsertAt(index, obj);
            }
        }

        public void InsertAt(int index, InvalidFilter3 obj)
        {
            Insert(index, obj);
            OnAdd(obj, index);
        }

        public void ReplaceAt(int index, InvalidFilter3 obj)
        {
            // The old item gets OnRemove and GetChildren before the slot is overwritten, then the
            // new item gets OnAdd at the same index.
            InvalidFilter3 lastObj = base[index];
            OnRemove(lastObj, index);
            lastObj.GetChildren();
            base[index] = obj;
            OnAdd(obj, index);
        }

        public void Clear()
        {
            // Hooks run back to front. ClearItems then calls GetChildren on every item before the
            // list is emptied.
            for (int i = Count - 1; i >= 0; i--)
            {
                OnRemove(this[i], i);
            }

            ClearItems();
            base.Clear();
        }

        internal void RemoveRecord(int Index)
        {
            InvalidFilter3 lastObj = this[Index];
            OnRemove(lastObj, Index);
            RemoveAt(Index);
        }

        /// <summary>
        /// Passed as the last argument to SetText and UnloadClass by the save methods. Subclasses
        /// may override it.
        /// </summary>
        internal virtual int Time
        {
            get { return 1; }
            
        }

        internal virtual long Size
        {
            get
            {
                int SizeCount=0;
                for (int i=Count-1;i>=0;i--)
                    SizeCount+=this[i].VariadicArgs3b();

                return SizeCount;
            }
        }

        public int TotalSize
        {
            get
            {
                int SizeCount = 0;
                for (int i = Count - 1; i >= 0; i--)
                    SizeCount += base[i].GetInstance();

                return SizeCount;
            }
        }

        /// <summary>
        /// Counts only items whose key lies in Range.Left..Right inclusive, so Left 2 and Right 4
        /// take the keys 2, 3 and 4.
        /// </summary>
        internal virtual long RangeSize(TXlsCellRange Range)
        {
            long SizeCount = 0;
            for (int i = 0, Count = this.Count; i < Count; i++)
            {
                InvalidFilter3 o = this[i];
                int Row = o.IsZero;
                if (Row >= Range.Left && Row <= Range.Right)
                    SizeCount += o.VariadicArgs3b();
            }

            return SizeCount;
        }


        public virtual void Save(ExistsCommand Stream, FubuRuntime Args, int SheetIndex)
        {
            for (int i = 0, Count = this.Count; i < Count; i++)
            {
                this[i].SetText(Stream, Args, SheetIndex, Time);
            }
        }

        public virtual void SaveOnlyForBiff8(OAuthWorkflow Stream, int SheetIndex, AddressType MinifyFilter)
        {
            for (int i = 0, Count = this.Count; i < Count; i++)
            {
                this[i].UnloadClass(Stream, SheetIndex, MinifyFilter, true, Time);
            }
        }

        internal virtual void SaveForRanges(ExistsCommand Stream, FubuRuntime Args, int SheetIndex, TXlsCellRange CopyRange)
        {
            // Nothing is written unless SheetIndex lies in CopyRange.Top..Bottom. Then only items
            // keyed in Left..Right are saved.
            if (SheetIndex < CopyRange.Top || SheetIndex > CopyRange.Bottom) return;
            for (int i = 0, Count = this.Count; i < Count; i++)
            {
                InvalidFilter3 o = this[i];
                int Row = o.IsZero;
                if (Row >= CopyRange.Left && Row <= CopyRange.Right)
                    o.SetText(Stream, Args, SheetIndex, Time);
            }
        }

        /// <summary>
        /// Try to position in the index "index" or any index BEFORE it.
        /// </summary>
        internal bool Find(int index, out int Index)
		{
			// Needs the list sorted by ascending unique IsZero. Every step keeps Index inside [L,
			// H] and shrinks that range, so the loop ends. If keys are dense, key k sits at index
			// k and the first probe hits.
			int L = 0;
			int H = Count - 1; 
            Index = index;

			while (true)
			{
				if (Index > H) Index = H;
				if (Index < L) Index = L;
				// On a miss Index is clamped to L, the insertion point. For keys [0,2,5,9],
				// searching 3 ends with L = 2 and returns false, while an empty list returns false
				// with Index 0.
				if (L > H)
				{
					return false;
				}

                int ItemIndex = base[Index].IsZero;
                if (ItemIndex == index) 
				{ //It is in the list. 
                    return true;
					
				} else if (ItemIndex > index)
                { //greater
					H = Index - 1;
                    // Jumps by the key difference. For keys [0,2,5,9], searching 5 probes index 3
                    // (key 9), then 0 (key 0), then 2 (key 5) and finds it.
                    Index += (index - ItemIndex);
				} else 
				{ //less
					L = Index + 1; 
                    Index += (index - ItemIndex);
				}
			}
		}

        internal bool FindByKey(int Key, out int Index)
        {
            return Find(Key, out Index);
        }

        internal void ArrangeInsertRange(TXlsCellRange SourceRange, int RowOffset, int ColOffset, int DestSheet, FooLayout Adapter)
        {
            for (int i = 0, Count = this.Count; i < Count; i++)
            {
                // SetBranch stores the item returned by IsBranch(DestSheet) before FormatLabel
                // runs on the new item.
                SetBranch(i, DestSheet);
                this[i].FormatLabel(SourceRange, RowOffset, ColOffset, DestSheet, Adapter);
            }
        }

        internal void ArrangeInsertCols(int SheetIndex, TXlsCellRange CellRange, int aCount, FooLayout SheetInfo)
        {
            // Does nothing when WhiteList is negative or differs from NtlmHeader, when SheetIndex
            // lies outside Top..Bottom, or when aCount is zero.
            if (SheetInfo.WhiteList < 0 || SheetInfo.NtlmHeader != SheetInfo.WhiteList) return;
            if (SheetIndex < CellRange.Top || SheetIndex > CellRange.Bottom) return;
            if (aCount == 0) return;

            for (int i = Count - 1; i >= 0; i--)
            {
                InvalidFilter3 o = this[i];
                int Col = o.IsZero;
                // Works from the highest key downwards. Once a key falls below Left, every earlier
                // item is smaller too, so the loop can stop.
                if (Col < CellRange.Left) return;
                // ActionCall.TestTrueTrue gets the column by reference, together with aCount *
                // ColCount, Max_Columns and ErrTooManyColumns. Move then stores the item returned
                // for the new column.
                ActionCall.TestTrueTrue(ref Col, aCount * CellRange.ColCount, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
                Move(i, Col);
            }
        }

		internal virtual void ProcessHyperLink(DbImage DbAccessor, FooLayout Adapter, bool IsHistory)
		{
		}

		internal virtual void ProcessRtfString(DbImage Sources)
		{
		}

		internal virtual bool ContainsImage()
		{
            return Count > 0;
		}

		internal virtual void CopyObjectList(DbImage ASource, FooLayout Adapter)
		{
			if (ASource == null) return;

		    // Refused because each Add raises ASource.Count, so copying into itself would never
		    // end.
		    if (ASource == this) XlsMessages.ThrowException(XlsErr.ErrInternal);

            Capacity = Capacity + ASource.Count;
			for (int i = 0; i < ASource.Count; i++)
			{
                // List.Add does not call the hooks, so OnAdd is called by hand for each clone made
                // by PutBlockAsync.
                InvalidFilter3 NewObj = ASource[i].PutBlockAsync(Adapter);
                Add(NewObj);
                // The hook gets the new slot of the object in this list.
                OnAdd(NewObj, Count - 1);
			}
		}

		internal void ClearItems()
        {
            // Calls GetChildren on every item but keeps the items and runs no hooks.
            for (int i = Count - 1; i >= 0; i--)
            {
                this[i].GetChildren();
            }
        }


        internal void ShiftRanges(int ParentIndex, int Amount)
        {
            // This helper and the three below put the returned item back into the slot through the
            // base indexer, so no hooks run. ResetBranch passes -1.
            base[ParentIndex] = base[ParentIndex].SyncBookmarks(Amount);
        }

        internal void Move(int OldIndex, int NewIndex)
        {
            base[OldIndex] = base[OldIndex].TryMoveNext(NewIndex);
        }

        internal void ResetBranch(int OldIndex)
        {
            base[OldIndex] = base[OldIndex].IsBranch(-1);
        }

        private void SetBranch(int OldIndex, int Value)
        {
            base[OldIndex] = base[OldIndex].IsBranch(Value);
        }
	}
}
