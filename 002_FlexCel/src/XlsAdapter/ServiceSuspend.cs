/*
 * Keeps a sorted list of non-overlapping items, each covering the inclusive range InputLength to
 * Breaking inside 0..ZeroDate, and answers which item covers an index. RunAll does that lookup on
 * top of a binary search over start indices. LoadList places an item, trimming or splitting
 * whatever it overlaps and merging neighbours wherever Bootstrap returns true. The remaining
 * methods clear spans, delete or open index positions while shifting later items, copy or move one
 * index, and apply a callback across a span, all built on RunAll, LoadList and VerifyFileHash.
 */
using System.Collections.Generic;
using System;
namespace FlexCel.XlsAdapter

{
	internal class ServiceSuspend<T> where T: ObjectId, new()

	{
		// ReSharper disable InconsistentNaming
		private List<T> JoinInfo;
		/// <summary>
		/// Highest valid index: LoadList clamps ranges to it, and RunAll rejects indices above it.
		/// </summary>
		private int ZeroDate;
		// ReSharper restore InconsistentNaming

		public ServiceSuspend(int Updateable)
		{
			ZeroDate = Updateable;
			JoinInfo = new List<T>();
		}

		//// Implements a binary search on FirstIndexes
		private int ItemStar3(int ConfigPath)
		{
			int TmpMin = 0;
			int TmpMax = JoinInfo.Count - 1;

			while (TmpMin <= TmpMax)
			{
				int TmpI = (TmpMin + TmpMax) / 2;
				int FirstIndex = JoinInfo[TmpI].InputLength;
				if (FirstIndex < ConfigPath) TmpMin = TmpI + 1;
				else if (FirstIndex > ConfigPath) TmpMax = TmpI - 1;
				else return TmpI;
			}
			// When there is no match, the complement of TmpMin is negative, and complementing it
			// again gives the insertion point.
			return ~(TmpMin);
		}

		/// <summary>
		/// Returns the item that contains the passed index, or null if not found.
		/// </summary>
		internal T RunAll(int IsExtracted, out int AsBsonValue)
		{
			AsBsonValue = 0;
			// An out-of-range index returns null with the out index 0, not a neighbour's position.
			if (IsExtracted < 0 || IsExtracted > ZeroDate) return default(T);

			AsBsonValue = ItemStar3(IsExtracted);

			if (AsBsonValue >= 0)
			{
				return JoinInfo[AsBsonValue];
			}

			// Now the last item starting before the index, or -1; it stays there even when null is
			// returned, so callers can insert after it. Example: with items 0..4 and 10..12, index
			// 11 checks item 1 and returns it, while index 7 returns null with AsBsonValue 0.
			AsBsonValue = ~AsBsonValue - 1;

			if (AsBsonValue >= 0 && AsBsonValue < JoinInfo.Count && JoinInfo[AsBsonValue].InputLength <= IsExtracted && JoinInfo[AsBsonValue].Breaking >= IsExtracted)
			{
				return JoinInfo[AsBsonValue];

			}
			return default(T);
		}

        //// breaks down the contents of Ranges
		internal void LoadList(T WarningsCount)
		{
			if (WarningsCount.InputLength < 0) WarningsCount.InputLength = 0;
			if (WarningsCount.Breaking > ZeroDate) WarningsCount.Breaking = ZeroDate;


			int TmpIndex;
			T AtMinItem = RunAll(WarningsCount.InputLength, out TmpIndex);

			// If the item just before the gap ends at InputLength - 1 and accepts the new item,
			// that item becomes the one to extend.
			if (TmpIndex >= 0 && JoinInfo[TmpIndex].Breaking == WarningsCount.InputLength - 1)
			{
				T PrevItem = JoinInfo[TmpIndex];

				if (PrevItem.Bootstrap(WarningsCount))
				{
					AtMinItem = JoinInfo[TmpIndex];
				}
			}

			// Same check one entry further back, for when RunAll found an item starting exactly at
			// InputLength.
			if (TmpIndex >= 1 && JoinInfo[TmpIndex - 1].Breaking == WarningsCount.InputLength - 1)
			{
				T PrevItem = JoinInfo[TmpIndex - 1];

				if (PrevItem.Bootstrap(WarningsCount))
				{
					TmpIndex--;
					AtMinItem = JoinInfo[TmpIndex];
				}
			}

			// Merge path: the earlier item grows to cover the new range and stands in for it from
			// here on.
			if (WarningsCount.Bootstrap(AtMinItem))
			{
				AtMinItem.Breaking = Math.Max(AtMinItem.Breaking, WarningsCount.Breaking);
				WarningsCount = AtMinItem;
			}
			//else if the item if int the middle of the range, delete it and split the range
			else
			{
				// No merge: VerifyFileHash trims or splits the covering item and leaves TmpIndex
				// just before the gap, so the new item is inserted right after it.
				if (AtMinItem!=null) VerifyFileHash(AtMinItem, ref TmpIndex, WarningsCount.InputLength, WarningsCount.Breaking);
				TmpIndex++;
				JoinInfo.Insert(TmpIndex, WarningsCount);
			}

			// Fixes up the following items. Items the new range fully covers are removed, a
			// touching mergeable item is absorbed, and otherwise the first overlapping item is
			// moved to start at Breaking + 1. Example with no merges: items 0..4 and 10..12 plus a
			// new 5..11 give 0..4, 5..11 and 12..12.
			int TmpI = TmpIndex + 1;
			while (TmpI < JoinInfo.Count)
			{
				if (JoinInfo[TmpI].Breaking <= WarningsCount.Breaking)
				{
					JoinInfo.RemoveAt(TmpI);
					continue;
				}
				if (JoinInfo[TmpI].InputLength > WarningsCount.Breaking + 1) break;

				T NextItem = JoinInfo[TmpI];

				if (NextItem.Bootstrap(WarningsCount))
				{
					WarningsCount.Breaking = JoinInfo[TmpI].Breaking;
					JoinInfo.RemoveAt(TmpI);
					return;
				}

				JoinInfo[TmpI].InputLength = WarningsCount.Breaking + 1;
				//if ranges[i] overlaps next range, delete overlapping part or remove item completely
				if (JoinInfo[TmpI].Breaking >= JoinInfo[TmpI].InputLength) break;
				JoinInfo.RemoveAt(TmpI);
				return;
			}
		}

        //// Returns the item that IDx falls into.
        internal T IsManaged(int IsUndecided)
		{
			int TmpI;
			return RunAll(IsUndecided, out TmpI);
		}

        //// Get access to the item at the specified index
        internal T PrepareJsonp(int BoolNull)
		{
			return JoinInfo[BoolNull];
		}

        //// Clears all the items. 
        internal void ComputeHmac256()
		{
			JoinInfo.Clear();
		}

        //// Clears all items from First to Last (Inclusive)
        internal void TryGetHistory(int MarshalInfo, int BookPrice)
		{
			// Deletes BookPrice positions from MarshalInfo: the span is cleared and later items
			// move down. Example with ZeroDate 100: items 2..3 and 6..9, deleting 2 at 3, become
			// 2..2 and 4..7.
			int Last = MarshalInfo + BookPrice - 1;
			int TmpIndex1;
			T MinItem;

			MinItem = RunAll(MarshalInfo, out TmpIndex1);

			if (MinItem != null)
			{
				VerifyFileHash(MinItem, ref TmpIndex1, MarshalInfo, Last);
			}

			//Remove items in the middle, and count them.
			int Num = 0;
			int TmpI = TmpIndex1 + 1;
			while (TmpI < JoinInfo.Count)
			{
				if (JoinInfo[TmpI].Breaking <= Last)
				{
					Num++;
				}
				else
				{
					//items before this one (if there are ones) have been removed
					if (JoinInfo[TmpI].InputLength <= ZeroDate)
					{

						// ReSharper disable AccessToStaticMemberViaDerivedType
						ObjectId tmp = JoinInfo[TmpI] as ObjectId;
						// ReSharper restore AccessToStaticMemberViaDerivedType

						tmp.InputLength -= BookPrice;
					}
					// Keeps a shifted start out of the deleted span; items ending at ZeroDate - 1
					// or later keep their end.
					if (JoinInfo[TmpI].InputLength < MarshalInfo) JoinInfo[TmpI].InputLength = MarshalInfo;

					if (JoinInfo[TmpI].Breaking < ZeroDate - 1)
					{
						ObjectId tmp = JoinInfo[TmpI] as ObjectId;
						tmp.Breaking -= BookPrice;
					}

				}

				TmpI++;
			}

			// The counted items sit right after TmpIndex1 because the list is sorted and
			// non-overlapping.
			if (Num > 0) JoinInfo.RemoveRange(TmpIndex1 + 1, Num);

			if (TmpIndex1 >= 0 && TmpIndex1 + 1 < JoinInfo.Count)
			{
				// Closing the gap can leave two mergeable items touching, and they are joined.
				if (JoinInfo[TmpIndex1].Breaking + 1 == JoinInfo[TmpIndex1 + 1].InputLength)
				{
					T PrevItem = JoinInfo[TmpIndex1];
					if (PrevItem.Bootstrap(JoinInfo[TmpIndex1 + 1]))
					{
						JoinInfo[TmpIndex1].Breaking = JoinInfo[TmpIndex1 + 1].Breaking;
						JoinInfo.RemoveAt(TmpIndex1 + 1);
					}
				}
			}
		}

		//// Moves the Range After Index by InsertCount
		internal void CreateApp(int NewScreenshot, int ShowAsPopup)
		{
			// Opens ShowAsPopup positions at NewScreenshot. An item straddling that index is
			// split, so only its part from NewScreenshot on moves. Example: 2..8 with 3 inserted
			// at 5 becomes 2..4 and 8..11.
			int Down;
			T Item = RunAll(NewScreenshot, out Down);
			if (Item != null)
			{
				if (Item.InputLength < NewScreenshot)
				{
					T Tail = (T)Item.ReferenceLocal();
					Tail.InputLength = NewScreenshot;
					JoinInfo.Insert(Down + 1, Tail);
					Item.Breaking = NewScreenshot - 1;
				}
				else Down = Down - 1;
			}

			// Shifts every item after Down; ends are not clamped to ZeroDate here.
			for (int i = JoinInfo.Count - 1; i > Down; i--)
			{
				JoinInfo[i].InputLength += ShowAsPopup;
				JoinInfo[i].Breaking += ShowAsPopup;
			}
		}

		internal int ObjectsLoaded
		{
			get { return JoinInfo.Count; }
		}

		/// <summary>
		/// Appends the item ReferenceLocal returns for each of Explain's items in order, without
		/// clearing or merging the existing list.
		/// </summary>
		internal void RestartEvery(ServiceSuspend<T> Explain)
		{
			for (int i = 0; i < Explain.ObjectsLoaded; i++)
			{
				JoinInfo.Add((T)Explain.PrepareJsonp(i).ReferenceLocal());
			}
		}

		/// <summary>
		/// Walks ModelResult..Timezone in pieces. Each gap gets a new item from Param2 for the
		/// gap's span, and each covered part gets a ReferenceLocal item trimmed to the overlap.
		/// Every piece goes to SelectedItem and then back through LoadList.
		/// </summary>
		internal void Route5(int ModelResult, int Timezone, Action<T> SelectedItem, Func<int, int, T> Param2)
		{
			int TmpI;
			T Item = RunAll(ModelResult, out TmpI);
		
			
			for(int i = ModelResult; i <= Timezone;)
			{
				int LastIndex;
				T Merged;
                //// If I is not contained in any of the items, we'll create a new one, to fill in the range.
				if (Item == null)
				{
					if (TmpI + 1 < ObjectsLoaded)
					{
						LastIndex = Math.Min(JoinInfo[TmpI + 1].InputLength - 1, Timezone);
					}
					else LastIndex = Timezone;

					Merged = (T)Param2(i, LastIndex);
				}
				else
				{
					LastIndex = Math.Min(Item.Breaking, Timezone);
					Merged = (T)Item.ReferenceLocal();
					Merged.InputLength = i;
					Merged.Breaking = LastIndex;
				}

				// Param2 may return null, which leaves that gap empty and skips the callback.
				if (Merged != null)
				{
					SelectedItem(Merged);

					LoadList(Merged);
					// LoadList can merge, split or remove entries, so TmpI is moved back and then
					// forward until it again names the last item starting at or before i.
					if (TmpI >= JoinInfo.Count) TmpI = JoinInfo.Count - 1;
					for (; TmpI > 0 && JoinInfo[TmpI].InputLength > i; TmpI--)
					{
					}
					for (; TmpI + 1 < JoinInfo.Count && JoinInfo[TmpI + 1].InputLength <= i; TmpI++)
					{
					}
				}

				i = LastIndex + 1;
				// The next piece starts after LastIndex and is a gap unless the following item
				// already starts at or before it.
				if (TmpI + 1 >= JoinInfo.Count || (i < JoinInfo[TmpI + 1].InputLength))
				{
					Item = null;
				}
				else
				{
					TmpI++;
					Item = JoinInfo[TmpI];
				}
			}
		}

		/// <summary>
		/// Clears UseCheckpoints..Descrption without shifting anything. The covering item is
		/// trimmed or split, items wholly inside are removed, and the next item is made to start at
		/// Descrption + 1.
		/// </summary>
		internal void AddAwaiter(int UseCheckpoints, int Descrption)
		{
			int TmpIndex;
			T MinItem = RunAll(UseCheckpoints, out TmpIndex);
			
			if (MinItem != null)
			{
				VerifyFileHash(MinItem, ref TmpIndex, UseCheckpoints, Descrption);
			}
			TmpIndex++;
			int TmpL;
			for (TmpL = 0; TmpIndex + TmpL < JoinInfo.Count; TmpL++)
			{
				if (JoinInfo[TmpIndex + TmpL].Breaking > Descrption) break;
			}

			if (TmpL > 0) JoinInfo.RemoveRange(TmpIndex, TmpL);
			if (TmpIndex >= JoinInfo.Count) return;

			MinItem = JoinInfo[TmpIndex];
			if (MinItem.InputLength < Descrption + 1) MinItem.InputLength = Descrption + 1;
		}

		/// <summary>
		/// Clears IsPositive..CompletionText out of the item at CurrentRuleSet. Afterwards
		/// CurrentRuleSet points at the last entry before the cleared span, so callers insert at
		/// CurrentRuleSet + 1.
		/// </summary>
		private void VerifyFileHash(T LastIndexSize, ref int CurrentRuleSet, int IsPositive, int CompletionText)
		{
			//If the range is completely contained in another, break it. Otherwise just set Last properly.
			if (LastIndexSize.InputLength < IsPositive)
			{
				if (LastIndexSize.Breaking > CompletionText)
				{
					// When the item reaches past both ends, the part after CompletionText goes to
					// a second item from ReferenceLocal, inserted right after it.
					T Tail = (T)LastIndexSize.ReferenceLocal();
					Tail.InputLength = CompletionText + 1;
					JoinInfo.Insert(CurrentRuleSet + 1, Tail);
				}
				LastIndexSize.Breaking = IsPositive - 1;
			}
			else
			{
				if (LastIndexSize.Breaking > CompletionText) LastIndexSize.InputLength = CompletionText + 1;
				else JoinInfo.RemoveAt(CurrentRuleSet);

				CurrentRuleSet--;
			}
		}

		/// <summary>
		/// Moves the value at WorkerThreads to IsAtSafePoint. The target is overwritten with a
		/// one-index item from the source's item, or cleared when the source has none, and the
		/// source index is then cleared. An out-of-range target only clears the source.
		/// </summary>
		internal void IsSome(int WorkerThreads, int IsAtSafePoint)
		{
			T Item = IsManaged(WorkerThreads);
			if (IsAtSafePoint >= 0 && IsAtSafePoint <= ZeroDate)
			{
				if (Item == null)
				{
					AddAwaiter(IsAtSafePoint, IsAtSafePoint);
				}
				else
				{
					T Merged = (T)Item.ReferenceLocal();
					Merged.InputLength = IsAtSafePoint;
					Merged.Breaking = IsAtSafePoint;
					LoadList(Merged);
				}
			}
			AddAwaiter(WorkerThreads, WorkerThreads);
		}

		/// <summary>
		/// Same as IsSome, except the source index is left in place, so the value is copied rather
		/// than moved.
		/// </summary>
		internal void Subscribed(int SourceContext, int LParToken)
		{
			T Item = IsManaged(SourceContext);

			if (LParToken >= 0 && LParToken <= ZeroDate)
			{
				if (Item != null)
				{
					T Merged = (T)Item.ReferenceLocal();
					Merged.InputLength = LParToken;
					Merged.Breaking = LParToken;
					LoadList(Merged);
				}
				else AddAwaiter(LParToken, LParToken);
			}
		}
	}
}
