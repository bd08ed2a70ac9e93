/*
 * Holds an ordered list of NewImageDialog items and passes operations on to them. Most methods
 * loop over every item and forward one call. BaseAdd, ListAllAsync and ReplyError instead treat
 * the item at track.NamespaceStack as the source and call one method on it. They then call a
 * follow-up method on each other item, after storing that item's index in track.LiteralDecimal and
 * track.Applies. Indexes are list positions, so an insert or removal shifts every later item's
 * index.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Represents a generic list of <see cref="NewImageDialog"/>.
	/// </summary>
	internal class OffOnConverter
	{
		#region Variables
		/// <summary>
		/// The list of <see cref="NewImageDialog"/>.
		/// </summary>
		protected List<NewImageDialog> ForwardReader;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new empty <see cref="OffOnConverter"/>.
		/// </summary>
		internal OffOnConverter()
		{
			ForwardReader = new List<NewImageDialog>();
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// Adds a <see cref="NewImageDialog"/> to the <see cref="OffOnConverter"/>.
		/// </summary>
		/// <param name="v"></param>
		/// <returns>Insert position.</returns>
		internal int NoCache(NewImageDialog v)
		{
			ForwardReader.Add(v);
			return ForwardReader.Count - 1;
		}

		/// <summary>
		/// Inserts a <see cref="NewImageDialog"/> into the <see cref="OffOnConverter"/>.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="v">Item to Insert.</param>
		internal void GetCoClass(int index, NewImageDialog v)
		{
			ForwardReader.Insert(index, v);
		}

		/// <summary>
		/// Changes the an <see cref="NewImageDialog"/> in the <see cref="OffOnConverter"/>.
		/// </summary>
		/// <param name="index">Index to change.</param>
		/// <param name="fontId">New structure.</param>
		protected void CanParse(NewImageDialog fontId, int index)
		{
			ForwardReader[index] = fontId;
		}

		/// <summary>
		/// Item at index.
		/// </summary>
		internal NewImageDialog this[int index]
		{
			get
			{
				return ForwardReader[index];
			}
			set
			{
				CanParse(value, index);
			}
		}

		/// <summary>
		/// Returns the number of items in the <see cref="OffOnConverter"/>.
		/// </summary>
		internal int UpdateObject
		{
			get
			{
				return ForwardReader.Count;
			}
		}

		/// <summary>
		/// First calls three updates on every item, including those about to be removed, then
		/// removes count items starting at index. Each removal shifts the next item into index, so
		/// the same position is read each time; removal stops early when the list runs out, and
		/// each removed item gets CreateFactory after leaving the list. Example: with 5 items,
		/// index 3 and count 4, only items 3 and 4 are removed.
		/// </summary>
		internal void KeyIsValid(int index, int count)
		{
			for (int i = 0; i < UpdateObject; i++)
			{
				ForwardReader[i].AmbiguousMatch.Poly2Idx.SaveToBinary();
				ForwardReader[i].ColorDodge.ReadInt32();
				ForwardReader[i].EmptyParams.AutoRegister();
			}
			for (int i = 0; i < count; i++)
			{
				if (index >= UpdateObject) return;
				NewImageDialog lastFont = this[index];
				ForwardReader.RemoveAt(index);
				lastFont.CreateFactory();
			}
		}

		/// <summary>
		/// Compares by reference and searches from the end, so with duplicates the last position is
		/// returned.
		/// </summary>
		internal int IsAmbiguous(NewImageDialog v)
		{
			for (int i = UpdateObject - 1; i >= 0; i--)
			{
				if (ForwardReader[i] == v) return i;
			}
			return -1;
		}

		internal void BaseAdd(TXlsCellRange range, int rows, int columns, int colToClip, int destRowOffset,
			TRangeCopyMode copyMode, TFlxInsertMode insertMode, MvxImageCache track)
		{
			// The source item gets the original range plus the offsets, while every other item
			// gets only the already-shifted range.
			TXlsCellRange toShift = range.Offset(rows, columns);
			ForwardReader[track.NamespaceStack].UseEncoding(range, rows, columns, colToClip, destRowOffset, copyMode, insertMode, track);
			for (int i = 0; i < UpdateObject; i++)
			{
				if (i != track.NamespaceStack)
				{
					// track is shared and changed here: after the loop it holds the last
					// non-source index, not NamespaceStack.
					track.LiteralDecimal = i;
					track.Applies = i;
					ForwardReader[i].WriteData(toShift, colToClip, destRowOffset, track);
				}
			}
		}


		internal void ListAllAsync(TXlsCellRange realRange, int deltaRow, int deltaCol, MvxImageCache track)
		{
			ForwardReader[track.NamespaceStack].AddDirectory(realRange, deltaRow, deltaCol, track);
			for (int i = 0; i < UpdateObject; i++)
			{
				if (i != track.NamespaceStack)
				{
					track.LiteralDecimal = i;
					track.Applies = i;
					// The other items get the negated deltas; checked makes negating int.MinValue
					// throw OverflowException instead of wrapping back to the same value.
					checked {ForwardReader[i].WriteData(realRange, -deltaRow, -deltaCol, track);}
				}
			}
		}

		internal void ReplyError(TXlsCellRange safeRange, int deltaRow, int deltaCol, MvxImageCache track, bool recalcChart)
		{
			ForwardReader[track.NamespaceStack].GetRelease(safeRange, deltaRow, deltaCol, track, recalcChart);
			// Without recalcChart only the source item is updated.
			if (recalcChart)
			{
				for (int i = 0; i < UpdateObject; i++)
				{
					if (i != track.NamespaceStack)
					{
						track.LiteralDecimal = i;
						track.Applies = i;
						ForwardReader[i].BeginUpdate(safeRange, deltaRow, deltaCol,track);
					}
				}
			}
		}

		internal void ExtraMetaData(PlainStylizer ItemForConversion, ProdTypeB ComparableItem)
		{
			for (int i = 0; i < UpdateObject; i++)
			{
				// Invmask is set to the current item before each call, so after the loop it refers
				// to the last item.
				ComparableItem.Invmask = ForwardReader[i];
				ForwardReader[i].ItemEqual3(ItemForConversion, ComparableItem);
			}
		}

		internal void GetTemplate(BlobHeapBuffer CtDefTable, MyArray RouteIterator)
		{
			for (int i = 0; i < UpdateObject; i++)
			{
				ForwardReader[i].RemoveMapFor(CtDefTable, RouteIterator);
			}
		}

		internal void ProcessOptions(OffOnConverter DataType)
		{
			for (int i = 0; i < UpdateObject; i++)
			{
				// Pairs items by position; DataType needs at least as many items, or its list
				// indexer throws ArgumentOutOfRangeException.
				ForwardReader[i].ReadProperties(DataType[i]);
			}
		}



		internal void SlashName(int colToClip, int count, GcStats recalcInfo)
		{
			for (int j = UpdateObject - 1; j >= 0; j--)
			{
				// Items colToClip through colToClip + count - 1 are left out. Example: colToClip 2
				// and count 3 call HandleSkip on all items but 2, 3 and 4.
				if (j < colToClip || j >= colToClip + count) ForwardReader[j].HandleSkip(recalcInfo);
			}
		}

		internal int GetStatus(Guid ErrCollector)
		{
			for (int i = 0; i < UpdateObject; i++)
			{
				// Returns the first item whose StateValid matches, or -1 when none does.
				if (ForwardReader[i].StateValid == ErrCollector) return i;
			}
			return -1;
		}

		internal void ParseArgs()
		{
			for (int i = 0; i < UpdateObject; i ++)
			{
				ForwardReader[i].TheRights.GetNameForSize();
			}
		}



		public void ReadFooter()
		{
			for (int i = 0; i < ForwardReader.Count; i++)
			{
                ForwardReader[i].EditAndSet();
                // Uses the last element of each item's HttpClient array, which must be non-empty
                // or index -1 throws IndexOutOfRangeException.
                ForwardReader[i].HttpClient[ForwardReader[i].HttpClient.Length - 1].CanProcess2(ForwardReader[i].SpaRoom10);
			}
		}

		public void TestOneInt32(int erlen)
		{
			for (int i = 0; i < ForwardReader.Count; i++)
			{
				ForwardReader[i].IdentityTest2(erlen);
			}
		}
		#endregion
	}
}
