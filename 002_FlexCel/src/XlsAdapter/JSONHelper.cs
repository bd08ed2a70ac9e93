/*
 * Keeps a sorted list of non-overlapping index ranges, each item covering Reflect to DRightToLeft
 * within 0 to MaxIndex, so a value shared by a run of indices is stored once. GetBlockIdList finds
 * the item covering an index by binary search on the start. SetUnchecked stores a range, trimming
 * or splitting the items it overlaps and joining neighbours for which GetMessageImpl is true. The
 * other methods clear, delete or insert indices and copy or move single indices through TrimItem
 * and SetUnchecked. Items are copied with TestLength0 before being split or reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.XlsAdapter
{
	internal class JSONHelper<T> where T: FullUrlModel, new()
	{
		private readonly List<T> Items;
		/// <summary>
		/// Largest valid index; stored ranges are clamped to it and lookups beyond it return
		/// nothing.
		/// </summary>
		private readonly int MaxIndex;

		public JSONHelper(int aMaxIndex)
		{
			MaxIndex = aMaxIndex;
			Items = new List<T>();
		}

		/// <summary>
		/// Compares start indices only; on a miss it returns -(low + 1), the bitwise complement of
		/// the insertion point.
		/// </summary>
		private int BinarySearch(int Key)
		{
			int low = 0;
			int high = Items.Count - 1;

			while (low <= high)
			{
				int mid = (low + high) / 2;
				int scratchCompare = Items[mid].Reflect;
				if (scratchCompare < Key)
					low = mid + 1;
				else if (scratchCompare > Key)
					high = mid - 1;
				else
					return mid;  // key found
			}
			return -(low + 1);  // key not found.
		}		

		internal T GetBlockIdList(int Index, out int Position)
		{
			Position = 0;
			if (Index < 0 || Index > MaxIndex)
				return default(T);

			Position = BinarySearch(Index);
			if (Position >= 0) return Items[Position];

			//search the item that could contains it.
			Position = ~Position - 1;
			if (Position >=0 && Position < Items.Count && Items[Position].Reflect <= Index && Items[Position].DRightToLeft >= Index)
				return Items[Position];

			return default(T);
		}

		internal void SetUnchecked(T NewItem)
		{
			if (NewItem.Reflect < 0)
				NewItem.Reflect = 0;

			if (NewItem.DRightToLeft > MaxIndex)
				NewItem.DRightToLeft = MaxIndex;

			int i;
			// On a miss i still names the item before NewItem's start, which may end just before
			// it and so be joined.
			T PrevItem = GetBlockIdList(NewItem.Reflect, out i);
			if (i >= 0 && Items[i].DRightToLeft == NewItem.Reflect - 1 && Items[i].GetMessageImpl(NewItem))
			{
				PrevItem = Items[i];
			}

			if (i >= 1 && Items[i - 1].DRightToLeft == NewItem.Reflect - 1 && Items[i - 1].GetMessageImpl(NewItem))
			{
				i--;
				PrevItem = Items[i];
			}

				
			// When the neighbour is equal it is widened instead of adding NewItem, and NewItem
			// then refers to it for the joining below.
			if (NewItem.GetMessageImpl(PrevItem))
			{
				PrevItem.DRightToLeft = Math.Max(PrevItem.DRightToLeft, NewItem.DRightToLeft);
				NewItem = PrevItem;
			}
			else
			{
				//then insert after
				if (PrevItem != null)
					TrimItem(PrevItem, ref i, NewItem.Reflect, NewItem.DRightToLeft);

				i++;
				Items.Insert(i, NewItem);
			}

			//join next ones
			int j = i + 1;
			// Later items that are fully covered are dropped; the first one reaching past the new
			// end is joined if equal, otherwise its start is pushed past the new end.
			while (j < Items.Count)
			{
				if (Items[j].DRightToLeft <= NewItem.DRightToLeft)
				{
					Items.RemoveAt(j);
				}
				else
				{
					if (Items[j].Reflect > NewItem.DRightToLeft + 1)
						break;

					if (Items[j].GetMessageImpl(NewItem))
					{
						NewItem.DRightToLeft = Items[j].DRightToLeft;
						Items.RemoveAt(j);
						break;
					}
					else
					{
						Items[j].Reflect = NewItem.DRightToLeft + 1;
						if (Items[j].DRightToLeft < Items[j].Reflect)
						{
							Items.RemoveAt(j);
							break;
						}
						else
							break;
					}					
				}
			}
		}

		internal T GetEndOfDay(int Index)
		{
			int i;
			return GetBlockIdList(Index, out i) ;
		}

		internal T Rebalance(int Position)
		{
			return Items[Position];
		}

		internal void GetUsedFields()
		{
			Items.Clear();
		}

		/// <summary>
		/// Deletes Count indices from First and moves later ranges left. Example: items 2–3 and 5–9
		/// with First 4 and Count 2: 5–9 becomes 3–7, its start is raised to 4, and 2–3 and 4–7 are
		/// joined if equal.
		/// </summary>
		internal void BeginSession(int First, int Count)
		{
			int oldend = First + Count - 1;
			int pos;
			T PrevItem = GetBlockIdList(First, out pos);
			if (PrevItem != null)
				TrimItem(PrevItem, ref pos, First, oldend);

			int ToRemove = 0;
			//join next ones, Order does not matter.
			for (int i = pos + 1; i < Items.Count; i++)
			{
				if (Items[i].DRightToLeft <= oldend)
				{
					ToRemove++;
				}
				else //No overlapping issues.
				{
					if (Items[i].Reflect <= MaxIndex)
						Items[i].Reflect -= Count;
					if (Items[i].Reflect < First)
						Items[i].Reflect = First;

					// Ends at MaxIndex - 1 or above are not moved, so ranges reaching the last
					// indices still reach them.
					if (Items[i].DRightToLeft < MaxIndex - 1)
						Items[i].DRightToLeft -= Count;
				}
			}

			// The covered items sit right after pos because the list is sorted, so a single
			// RemoveRange drops them.
			if (ToRemove > 0)
				Items.RemoveRange(pos + 1, ToRemove);


			//finally, join distinct blocks
			if (pos >= 0 && pos + 1 < Items.Count)
			{
				if (Items[pos].DRightToLeft + 1 == Items[pos + 1].Reflect && Items[pos].GetMessageImpl(Items[pos + 1]))
				{
					Items[pos].DRightToLeft = Items[pos + 1].DRightToLeft;
					Items.RemoveAt(pos + 1);
				}
			}
		}

		/// <summary>
		/// Inserts Count empty indices at First; an item spanning First is split so only its part
		/// from First on moves. Example: item 2–8 with First 5 and Count 3 leaves 2–4 and adds
		/// 8–11.
		/// </summary>
		internal void ProcessStream(int First, int Count)
		{
			int newPos;
			T NewItem = GetBlockIdList(First, out newPos);
			if (NewItem != null)
			{
				// An item found here that does not start before First starts exactly at First, so
				// it is shifted with the rest.
				if (NewItem.Reflect >= First)
					newPos--;
				else 
				{
					//split node
					T SplitItem = (T) NewItem.TestLength0();
					SplitItem.Reflect = First;
					Items.Insert(newPos + 1, SplitItem);
					NewItem.DRightToLeft = First - 1;
				}
			}

			for (int i = Items.Count - 1; i > newPos; i--)
			{
				Items[i].Reflect += Count;
				Items[i].DRightToLeft += Count;
			}
		}

		internal int DocumentHeight
		{ 
			get { return Items.Count; }
		}

		/// <summary>
		/// Appends copies without clearing first, so the two lists share no items.
		/// </summary>
		internal void GetLeaseStatus(JSONHelper<T> Source)
		{
			for (int i = 0; i < Source.DocumentHeight; i++)
			{
				Items.Add((T)Source.Rebalance(i).TestLength0()); //do not add a copy by reference.
			}
		}

		/// <summary>
		/// Walks First to Last in pieces. Gaps up to the next item get a new item from CreateItem,
		/// and existing items get a copy cut to the overlap. Apply changes each piece before
		/// SetUnchecked stores it. CreateItem may return null to leave a gap empty.
		/// </summary>
		internal void BuildNotQuery(int First, int Last, Action<T> Apply, Func<int, int, T> CreateItem)
		{
			int i;
			T fsItem = GetBlockIdList(First, out i);
			int NewS = First;
			while (NewS <= Last)
			{
				int EndS;
				T TypeC;
				if (fsItem == null)
				{
					if (i + 1 < DocumentHeight)
						EndS = Math.Min(Items[i + 1].Reflect - 1, Last);
					else
						EndS = Last;

					TypeC = CreateItem(NewS, EndS);
				}
				else
				{
					EndS = Math.Min(fsItem.DRightToLeft, Last);
					TypeC = (T)fsItem.TestLength0();

					TypeC.Reflect = NewS;
					TypeC.DRightToLeft = EndS;
				}

				if (TypeC != null)
				{
					Apply(TypeC);
					SetUnchecked(TypeC);
					// SetUnchecked may insert, remove or join items, so i is moved back to the
					// item starting at or before NewS.
					if (i >= Items.Count)
					    i = Items.Count - 1;

					while (i > 0 && Items[i].Reflect > NewS)
						i--;
					while (i + 1 < Items.Count && Items[i + 1].Reflect <= NewS)
						i++;
				}

				NewS = EndS + 1;
				if (i + 1 >= Items.Count || NewS < Items[i + 1].Reflect)
					fsItem = null;
				else
				{
					i++;
					fsItem = Items[i];
				}
			}
		}
		/// <summary>
		/// Clears First to Last: it trims the item at First, drops the items ending inside the
		/// range, and moves the start of the next one past Last.
		/// </summary>
		internal void IsOpen(int First, int Last)
		{
			int newPos;
			T NewItem = GetBlockIdList(First, out newPos);
			if (NewItem != null)
			{
				TrimItem(NewItem, ref newPos, First, Last);
			}

			newPos++;
			int ToRemove = 0;
			//remove all into
			for (int i = newPos; i < Items.Count; i++)
			{
				if (Items[i].DRightToLeft > Last)
					break;
				ToRemove++;
			}

			if (ToRemove > 0)
				Items.RemoveRange(newPos, ToRemove);

			if (newPos >= Items.Count)
				return ;

			NewItem = Items[newPos];
			if (NewItem.Reflect < Last + 1)
				NewItem.Reflect = Last + 1;
		}

		/// <summary>
		/// Removes NewStart to oldend from OldItem at pos. If OldItem starts earlier, it keeps its
		/// head, and a copy keeps the tail when it runs past oldend. Otherwise its start moves past
		/// oldend or it is removed, and pos steps back so pos + 1 stays the slot for the new range.
		/// </summary>
		private void TrimItem(T OldItem, ref int pos, int NewStart, int oldend)
		{
			if (OldItem.Reflect < NewStart)
			{
				if (OldItem.DRightToLeft > oldend)
				{
					T NewItem = (T)OldItem.TestLength0();
					NewItem.Reflect =  oldend + 1;
					Items.Insert(pos + 1, NewItem);
				}
				OldItem.DRightToLeft = NewStart - 1;
			}
			else //old.Start >= NewStart
			{
				if (OldItem.DRightToLeft > oldend)
				{
					OldItem.Reflect =  oldend + 1;
				}
				else
					Items.RemoveAt(pos);

				pos--;
			}
		}

		/// <summary>
		/// Moves the value at Source to Dest, clearing Dest when Source has none; Source is cleared
		/// even when Dest is out of range.
		/// </summary>
		internal void ToLongString(int Source, int Dest)
		{
			T FormatItem = GetEndOfDay(Source);
			if (Dest >= 0 && Dest <= MaxIndex)
			{
				if (FormatItem == null)
					IsOpen(Dest, Dest);
				else
				{
					T NewFormatItem = (T) FormatItem.TestLength0();
					NewFormatItem.Reflect = Dest;
					NewFormatItem.DRightToLeft = Dest;
					SetUnchecked(NewFormatItem);
				}
			}
			
			IsOpen(Source, Source);
		}

		/// <summary>
		/// Like ToLongString, but Source is kept and nothing changes when Dest is out of range.
		/// </summary>
		internal void CredEnumerate(int Source, int Dest)
		{
			T FontStyleItem = GetEndOfDay(Source);		

			if (Dest < 0 || Dest > MaxIndex) return;
			if (FontStyleItem != null)
			{
				T NewFontStyle = (T) FontStyleItem.TestLength0();

				NewFontStyle.Reflect = Dest;
				NewFontStyle.DRightToLeft = Dest;
				SetUnchecked(NewFontStyle);
			}
			else
				IsOpen(Dest, Dest);
		}
	}

}
