/*
 * Wraps a list of T and sets ReadEvalVar to 1 on each add, insert, replace, remove, clear or copy,
 * and in the three methods that forward cell-range edits to the items. Saving and size queries
 * forward to each item, choosing the whole or the range variant by whether Range is null. FindRoot
 * also forwards to each item but leaves ReadEvalVar alone.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class RemoveSeats<T> where T:UpdateFinished
	{
		protected List<T> Wildcard;
		/// <summary>
		/// Change marker: every mutating method here sets it to 1, and nothing in this class resets
		/// it.
		/// </summary>
		internal int ReadEvalVar;

		internal RemoveSeats(): base()
		{
			Wildcard = new List<T>();
		}

		internal void ShouldNotEqual(T Item)
		{
			ReadEvalVar= 1;
			Wildcard.Add(Item);
		}

		internal void BehaviorFor(int Index, T Item)
		{
			ReadEvalVar = 1;
			Wildcard.Insert(Index, Item);
		}

		protected void ResultUpdated(T Item, int Index)
		{
			Wildcard[Index]= Item;
			ReadEvalVar = 1;
		}

		internal T this[int Index]
		{
			get { return Wildcard[Index];}
			set { ResultUpdated(value, Index);}
		}

		
		internal int NaughtyStuff
		{
			get {return Wildcard.Count;}
		}

		internal void DelayedRaise()
		{
			ReadEvalVar = 1;
			Wildcard.Clear();
		}

		internal void RepeatTest2(int Index)
		{
			ReadEvalVar = 1;
			Wildcard.RemoveAt(Index);
		}

		internal void IsPrivate(RemoveSeats<T> Source, FlagsHandle Info)
		{
			// Copying a list into itself is refused, because Source.NaughtyStuff would grow with
			// each added item and the loop would never end.
			if (Source.Wildcard == Wildcard) TSheetOptionsRecord.DecryptMessage(XlsErr.ErrInternal);

			ReadEvalVar = 1;
			for (int i = 0; i < Source.NaughtyStuff; i++)
			{
				// Each item is passed through UpdateFinished.ListTables with Info before it is
				// added.
				ShouldNotEqual((T) UpdateFinished.ListTables(Source[i], Info));
			}
		}

		internal void AmbiguousType(DenialReason Writer, WValue SaveData, TXlsCellRange Range)
		{
			if (Range == null) SaveAll(Writer, SaveData);
			else SaveRange(Writer, SaveData, Range);
		}

		private void SaveAll(DenialReason Writer, WValue SaveData)
		{
			// The count is read once, before the loop starts.
			for (int i = NaughtyStuff, j = 0; j < i; j++)
			{
				T Listing = this[j];
				Listing.Interpolate(Writer, SaveData);
			}
		}

		private void SaveRange(DenialReason Writer, WValue SaveData, TXlsCellRange Range)
		{
			for (int i = NaughtyStuff, j = 0; j < i; j++)
			{
				T Listing = this[j];
				Listing.TryReadPrev(Writer, SaveData, Range);
			}
		}

		internal long OnTimerFired(TXlsCellRange Range)
		{
			// Same null test as AmbiguousType, so the size follows the same choice as the save.
			if (Range == null) return TotalSize();
			return TotalRangeSize(Range);
		}

		private long TotalSize()
		{
			long Result=0;
			for (int i = NaughtyStuff, j = 0; j < i; j++)
			{
				T Listing = this[j];
				Result += Listing.VisitValue();
			}
			return Result;
		}

		private long TotalRangeSize(TXlsCellRange Range)
		{
			long Result=0;
			for (int i = NaughtyStuff, j = 0; j < i; j++)
			{
				T Listing = this[j];
				Result += Listing.OnMouseUp(Range);
			}
			return Result;
		}

		internal void ApproxEquals(TXlsCellRange CellRange, int RowCount, int ColCount, int RowOffset, int ColOffset, TRangeCopyMode CopyMode, TFlxInsertMode InsertMode, FlagsHandle Info)
		{
			ReadEvalVar = 1;
			for (int i = NaughtyStuff, j = 0; j < i; j++)
			{
				T Listing = this[j];
				Listing.CreateExpando(CellRange, RowCount, ColCount, RowOffset, ColOffset, CopyMode, InsertMode, Info);
			}
		}

		internal void ParseAstType(TXlsCellRange CellRange, int First, int Second, FlagsHandle Info)
		{
			ReadEvalVar = 1;
			for (int i = NaughtyStuff, j = 0; j < i; j++)
			{
				T Listing = this[j];
				Listing.IsCommandFor(CellRange, First, Second, Info);
			}
		}
		
		internal void IsSeperator(TXlsCellRange CellRange, int First, int Second, FlagsHandle Info)
		{
			ReadEvalVar = 1;
			for (int i = NaughtyStuff, j = 0; j < i; j++)
			{
				T Listing = this[j];
				Listing.GetItemInfo(CellRange, First, Second, Info);
			}
		}


		internal void FindRoot(MisfireJob Context)
		{
			for (int i = NaughtyStuff, j = 0; j < i; j++)
			{
				T Listing = this[j];
				Listing.Trivial(Context);
			}
		}
	}
}
