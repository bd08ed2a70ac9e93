/*
 * Keeps a list of T with hooks for subclasses: GetFirstLine runs after an item enters at an index,
 * and OnActivated runs before one leaves. CHECKED records whether the list is known to be sorted;
 * appends and replacements clear it, and SkipTakeSource sorts and sets it, which CheckChecksum
 * does on demand before searching. The list may hold nulls: replacement skips the hooks for them,
 * and the totals and forwarding loops skip them too.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ResultEmitter<T>:CV_LineSection where T: AssocFn
	{
		protected bool CHECKED;

		protected List<T> GotoRemoval;

		internal ResultEmitter(): base()
		{
			CHECKED = true;
			GotoRemoval = new List<T>();
		}

		internal void IsReplica(T Item)
		{
			GotoRemoval.Add(Item);
			// The hook gets the new last index.
			GetFirstLine(Item, IsFolded - 1);
			if (CHECKED) CHECKED = false;
		}

		internal void TryHandlePaste(int Index, T Item)
		{
			GotoRemoval.Insert(Index, Item);
			GetFirstLine(Item, Index);
		}

		protected void IsDigit2(T Item, int Index)
		{
			// The old item leaves first, then the new one enters at the same index; a null gets
			// neither call.
			if (GotoRemoval[Index] != null) OnActivated(GotoRemoval[Index], Index);

			GotoRemoval[Index]= Item;
			CHECKED = false;
			if (Item != null) GetFirstLine(Item, Index);
		}

		internal T this[int Index]
		{
			get { return GotoRemoval[Index];}
			set { IsDigit2(value, Index);}
		}

		internal virtual void IsFatRange(int Index)
		{
			OnActivated(GotoRemoval[Index], Index);
			GotoRemoval.RemoveAt(Index);
		}

		internal virtual void GetFirstLine(T Item, int Index){}
		internal virtual void OnActivated(T Item, int Index){}


		internal int IsFolded
		{
			get {return GotoRemoval.Count;}
		}

		public virtual void SendDelete()
		{
			// Removal hooks run from the last index down to 0 before the list is cleared.
			for (int i = IsFolded - 1; i >= 0; i--) 
			{
				OnActivated(GotoRemoval[i], i);
			}
			GotoRemoval.Clear();
		}

		internal virtual void SkipTakeSource()
		{
			GotoRemoval.Sort();
			CHECKED = true;
		}

		internal void Acquire()
		{
			if (!CHECKED) SkipTakeSource();
		}

		internal bool CheckChecksum(T Item, ref int Index)
		{
			if (!CHECKED) SkipTakeSource();

			// A miss gives the complement of the insertion point, which is turned into the index
			// where Item would go.
			Index= GotoRemoval.BinarySearch(0, GotoRemoval.Count, Item, null);
			bool Found= Index >= 0;
			if (Index < 0) Index= ~Index;
			return Found;
		}


		protected virtual T BarDock(T Item, FlagsHandle Info)
		{
			return (T) AssocFn.RepairDatabase(Item, Info);
		}

		internal virtual void EmitEvents(ResultEmitter<T> Source, FlagsHandle Info)
		{
			// A list copied into itself would grow while being read, so it is refused.
			if (Source != null && Source.GotoRemoval == GotoRemoval) TSheetOptionsRecord.DecryptMessage(XlsErr.ErrInternal);

			if (Source != null)
			{
				// Capacity is raised once for all incoming items.
				GotoRemoval.Capacity += Source.IsFolded;
				CHECKED = false;
				for (int i = 0; i < Source.IsFolded; i++)
				{
					T NewObject = (T)BarDock(Source[i], Info);
					GotoRemoval.Add(NewObject);
					GetFirstLine(NewObject, IsFolded - 1);
				}
			}
		}

		internal virtual long SecondId
		{
			get
			{
				// Totals are summed in an int and widened to long on return.
				int Result = 0;
				for (int i = IsFolded - 1; i >= 0; i--)
				{
					T Listing = GotoRemoval[i];
					if (Listing != null) Result += Listing.EndpointForNew();
				}
				return Result;
			}
		}

		internal virtual long RawString
		{
			get
			{
				int Result = 0;
				for (int i = IsFolded - 1; i >= 0; i--)
				{
					T Listing = GotoRemoval[i];
					if (Listing != null) Result += Listing.TestName();
				}
				return Result;
			}
		}

		public virtual void CountInCommon(DenialReason Writer, WValue SaveData, int Param)
		{
			for (int i = GotoRemoval.Count, j = 0; j < i; j++)
			{
				T Listing = GotoRemoval[j];
				if (Listing != null) Listing.OnActionUndone(Writer, SaveData, Param);
			}
		}

		public virtual void Dependency(Functional Context, int Index, StringsFixture Data)
		{
			for (int i = GotoRemoval.Count, j = 0; j < i; j++)
			{
				T Listing = GotoRemoval[j];
				if (Listing != null) Listing.WriteModifiers(Context, Index, Data);
			}
		}
	}
}
