using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// This class implements a simple interval tree with a sorted list.
	/// We don't need a full fledged interval tree, because we will never call Stab(obj)
	/// The queries this data structure will satisfy are:
	///		Find(obj) (or Find(int)) 
	///		InsertAndFixOverlapps(obj) (or InsertAndFixOverlapps(int, int))
	/// Both of this operations except insert are in Log(N), so this is pretty good.
	/// A generic implementation would have both functions in Log(N) but also a Stab(obj)
	/// in N.
	/// Also, a very well balanced binary search tree would also be log(N). For very small
	/// interval sets this simpler implementation is probably faster.
	/// Other alternatives would be a Splay tree.
	///	The list is always sorted by TheInner (and so Resource, because they cannot overlap).
	/// TheInner and Resource are both inclusive (So the "length" of an interval is End - Begin + 1)
	/// </summary>
	internal class StringOperator<T> where T : StubNode, new()
	{
		readonly List<T> UserToken;
		readonly int KeyField;

		/// <summary>
		/// Constructs an empty interval collection.
		/// </summary>
		/// <param name="CodeColumn">The maximum allowed value for an interval. 
		/// This is an inclusive number. (The interval [0fh, max] is allowed).
		/// </param>
		public StringOperator(int CodeColumn)
		{
			this.KeyField = CodeColumn;
			UserToken = new List<T>();
		}

		/// <summary>
		/// Binary searches the list and returns the index of an element that contains the range [Begin, End]
		/// If the element is not found, returns the bitwise negate of the value at which the elements can be inserted.
		/// </summary>
		private int SecondReadMore(int UrlPathSegment)
		{
			int lo = 0;
			int hi = UserToken.Count - 1;
			while (lo <= hi)
			{
				int i = lo + ((hi - lo) >> 1);
				int order = UserToken[i].TheInner;
				
				if (order < UrlPathSegment) lo = i + 1;
				else if (order > UrlPathSegment) hi = i - 1;
				else return i;
			}
			return ~lo;
		}

		internal T CredEnumerate(int LocalIndex, out int HoldItemPrompt)
		{
			HoldItemPrompt = 0;
			// Values outside [0, KeyField] are never contained. The out index is then left at 0,
			// not a search position.
			if (LocalIndex < 0 || LocalIndex > KeyField) return (T)null;

			HoldItemPrompt = SecondReadMore(LocalIndex);
			if (HoldItemPrompt >= 0) //We found an item which contains exactly LocalIndex.
				return UserToken[HoldItemPrompt];

			//Index is always negative

			HoldItemPrompt = ~HoldItemPrompt;
			// The insertion point minus one is the last item starting before LocalIndex. Only that
			// item can still cover it, because items don't overlap.
			HoldItemPrompt--;

			// On a miss HoldItemPrompt stays at the item before LocalIndex, or -1. Insert and
			// delete rely on this as their starting position.
			if (HoldItemPrompt < 0 || HoldItemPrompt >= UserToken.Count) return (T)null;

			if (UserToken[HoldItemPrompt].TheInner <= LocalIndex && UserToken[HoldItemPrompt].Resource >= LocalIndex) 
				return UserToken[HoldItemPrompt];
			return (T)null;
		}

		/// <summary>
		/// Inserts an element, fixing overlaps.
		/// After this method is executed, Contains(i) will be true only if previously Target(i) == true or i == NeedTime.TheInner.
		/// If NeedTime.TheInner is contained, and Target(NeedTime.TheInner) == false, then it will make Contains(NeedTime.TheInner) == true by calling SetMainQueue(NeedTime).
		/// </summary>
		internal void RenderZoomOut(T NeedTime)
		{
			// The new interval is clamped to [0, KeyField] before searching, so the list never
			// holds out-of-range bounds.
			if (NeedTime.TheInner < 0) NeedTime.TheInner = 0;
			if (NeedTime.Resource > KeyField) NeedTime.Resource = KeyField;

			int RetVal;
			T FirstMergeable = CredEnumerate(NeedTime.TheInner, out RetVal);

			// An item ending exactly at TheInner - 1 touches the new interval and may absorb it
			// instead of a new item being inserted.
			if (RetVal >= 0 && UserToken[RetVal].Resource == NeedTime.TheInner - 1 &&
				UserToken[RetVal].SetMainQueue(NeedTime) )
				FirstMergeable = UserToken[RetVal];

			//Check to see if previous interval is mergeable with this one.
			if (RetVal >= 1 &&UserToken[RetVal - 1].Resource == NeedTime.TheInner - 1 &&
				UserToken[RetVal - 1].SetMainQueue(NeedTime))
			{
				RetVal--;
				FirstMergeable = UserToken[RetVal];
			}

			// The merge is decided by SetMainQueue on the new node, so a null FirstMergeable must
			// be handled there.
			if (NeedTime.SetMainQueue(FirstMergeable))
			{
				//No need to insert, just expand the first interval.
				FirstMergeable.Resource = System.Math.Max(FirstMergeable.Resource, NeedTime.Resource);
				NeedTime = FirstMergeable;
			}
			else
			{
				// Cuts the found item around [TheInner, Resource]. It may be split, trimmed or
				// removed, and RetVal is moved back when the item before the gap changes.
				if (FirstMergeable != null) CreateString(FirstMergeable, ref RetVal, NeedTime.TheInner, NeedTime.Resource);
				RetVal++; //After FirstMergeable
				UserToken.Insert(RetVal, NeedTime);
			}
			
			// Later items are now fixed in order: those inside the new interval are dropped, one
			// touching neighbour may be merged, and a partial overlap is trimmed.
			int i = RetVal + 1;
			while (i < UserToken.Count)
			{
				if (UserToken[i].Resource <= NeedTime.Resource)
				{
					//Should remove the item.
					UserToken.RemoveAt(i);
					continue;
				}

				// Items starting more than one past the end neither overlap nor touch, and the
				// list is sorted, so no later item can either.
				if (UserToken[i].TheInner > NeedTime.Resource + 1) break;

				//Start <= NeedTime.Resource + 1

				if (UserToken[i].SetMainQueue(NeedTime))
				{
					//Merging, should remove the item and expand the new one.
					NeedTime.Resource = UserToken[i].Resource;
					UserToken.RemoveAt(i);
					//no need to continue checking, since the next items in the list can't get merged
					break;
				}
				else
				{
					//Can't merge. Should trim this one.
					UserToken[i].TheInner = NeedTime.Resource + 1;
                    // After trimming, a non-empty item lies wholly after NeedTime, so the scan
                    // stops. An empty one is removed instead.
                    if (UserToken[i].Resource >= UserToken[i].TheInner)
                    {
                        //item is after NeedTime.
                        break;
                    }
                    else
                    {
                        //item ended up empty.
                        UserToken.RemoveAt(i);
                        break;
                    }
				}
			}
		}


		/// <summary>
		/// Given a value, finds the item that cointains it (if any). If none contains it, returns null.
		/// </summary>
		internal T EndDelete(int SupportedTypes)
		{
			int RetVal;
			return CredEnumerate(SupportedTypes, out RetVal);
		}

		/// <summary>
		/// Direct positional access, with no range check beyond the list's own.
		/// </summary>
		internal T CreateHmac(int Success)
		{
			return UserToken[Success];
		}

		internal void EndSession()
		{
			UserToken.Clear();
		}

		/// <summary>
		/// Prepares a collection to move all items from POSITION to POSITION + OFFSET
		/// </summary>
		internal void TestLength1(int Transition, int Antonym)
		{
			// Deletes the span [Transition, Transition + Antonym - 1] and shifts later items down
			// by Antonym. Example: Transition 5, Antonym 3 removes 5..7 and moves an item at
			// 10..12 to 7..9.
			int CntObj = Transition + Antonym - 1;
            int c;
            T FirstMergeable = CredEnumerate(Transition, out c);
			if (FirstMergeable != null) 
				CreateString(FirstMergeable, ref c, Transition, CntObj);
				
			// Items fully inside the deleted span are only counted here and removed together after
			// the loop, so the indices stay valid while iterating.
			int Start = c + 1;
			int i=Start;
			int Removed = 0;
			while(i<UserToken.Count)
			{
				if (UserToken[i].Resource <= CntObj)
				{
					Removed++;
					i++;
					continue;
				}
				// Bounds at or near KeyField are not shifted, so intervals reaching the maximum
				// still reach it after the delete.
				if (UserToken[i].TheInner <= KeyField)
					UserToken[i].TheInner -= Antonym;
				// A start that fell inside the deleted span is pulled up to Transition, where the
				// first surviving index now sits.
				if (UserToken[i].TheInner < Transition)
					UserToken[i].TheInner = Transition;

				if(UserToken[i].Resource < KeyField - 1)
					UserToken[i].Resource -= Antonym;

				i++;
			}
			if(Removed > 0) UserToken.RemoveRange(Start, Removed);

			//Again check to see if we can merge the items.
			if (c >= 0 && c + 1 < UserToken.Count &&
				UserToken[c].Resource + 1 == UserToken[c+1].TheInner &&
				UserToken[c].SetMainQueue(UserToken[c+1]))
			{
				UserToken[c].Resource = UserToken[c+1].Resource;
				UserToken.RemoveAt(c+1);
			
			}
		}

		/// <summary>
		/// Prepares a collection to move all items from POSITION + 1 to POSITION + OFFSET
		/// </summary>
		internal void GetBlobIndex(int RegexValidator, int BaseCodec)
		{
			int Retval;
			T FirstMergeable = CredEnumerate(RegexValidator, out Retval);

			if (FirstMergeable != null) 
			{
				if (FirstMergeable.TheInner < RegexValidator) //If TheInner == POSITION, we will move the item _after_ position, so we fulfill the requirements.
				{
					//Need to split the interval at POSITION and keep two intervals.
					T Rest = (T)FirstMergeable.CountFrom();
					Rest.TheInner = RegexValidator;
					UserToken.Insert(Retval + 1, Rest);

					FirstMergeable.Resource = RegexValidator -1;
				}
				else 
					Retval--; //The located item will be moved too. We have to move the iterator before it.
			}

			//Move every item.
			for (int i = UserToken.Count-1; i > Retval; i--) //We start at the end, to handle overlapps, if we start from the beginning some intervals may get overlapped.
			{
				UserToken[i].TheInner += BaseCodec; 
				UserToken[i].Resource += BaseCodec; 
			}
		}

		internal int AssignmentsId
		{ get { return UserToken.Count; }}

		/// <summary>
		/// Appends deep copies made by CountFrom, so the two collections share no nodes.
		/// </summary>
		internal void CreateChange(StringOperator<T> VersionFile)
		{
			for (int i = 0; i < VersionFile.AssignmentsId; i++)
			{
				UserToken.Add((T)VersionFile.CreateHmac(i).CountFrom());
			}
		}

		/// <summary>
		/// Walks [LastListType, PageBytes] in pieces: existing items are copied and clipped to the
		/// range, and gaps get new nodes from IndentChars (which may return null to skip them).
		/// Each piece goes to ShowVersion and is then reinserted.
		/// </summary>
		internal void IListRemove(int LastListType, int PageBytes, System.Action<T> ShowVersion, Func<int, int, T> IndentChars)
		{
			int Retval;
			T Current = CredEnumerate(LastListType, out Retval);

			for (int i = LastListType; i <= PageBytes; )
			{
				int End;
				T NewValue;
				if (Current == null)
				{
					if (Retval + 1 < AssignmentsId) 
						End = System.Math.Min(UserToken[Retval + 1].TheInner - 1, PageBytes);
					else
						End = PageBytes;
					NewValue = IndentChars(i, End);
				}
				else
				{
					End = System.Math.Min(Current.Resource, PageBytes);

					NewValue = (T)Current.CountFrom();
					NewValue.TheInner = i;
					NewValue.Resource = End;
				}
				if (NewValue != null)
				{
					ShowVersion(NewValue);
					RenderZoomOut(NewValue);

					// Reinsertion may merge or remove items, so Retval is pulled back within range
					// and moved to the last item starting at or before the current position.
					if (Retval >=UserToken.Count) Retval = UserToken.Count - 1;

					while (Retval >= 1 && UserToken[Retval].TheInner > i) Retval--;
					while (Retval + 1 < UserToken.Count && UserToken[Retval + 1].TheInner <= i) Retval++;
				}

				i = End + 1;
				if (Retval + 1 >= UserToken.Count || i < UserToken[Retval + 1].TheInner)
					Current = null;
				else
				{
					Retval++;
					Current = UserToken[Retval];
				}
			}
		}

		/// <summary>
		/// Clears [OriginalItems, Frontbrakes]. Items fully inside are removed and partial overlaps
		/// are trimmed to begin after Frontbrakes.
		/// </summary>
		internal void EndToEndTest(int OriginalItems, int Frontbrakes)
		{
			int HeadRow;
			T Existing = CredEnumerate(OriginalItems, out HeadRow);

			if (Existing != null) 
				CreateString(Existing, ref HeadRow, OriginalItems, Frontbrakes);

			HeadRow++;
			int Removed = 0;
			for (int i = HeadRow; i < UserToken.Count; i++)
			{
				if (UserToken[i].Resource > Frontbrakes)
					break;
				Removed++;
			}
			
			if (Removed > 0) UserToken.RemoveRange(HeadRow, Removed);

			if (HeadRow >= UserToken.Count) return;
			
			Existing = UserToken[HeadRow];
			if (Existing.TheInner < Frontbrakes + 1) Existing.TheInner = Frontbrakes + 1;
		}

		/// <summary>
		/// Removes [HasParams, WriteEncoding] from one item. If the item spans both sides it is
		/// split in two. MatcherNames ends at the item before the gap.
		/// </summary>
		private void CreateString(T ObjectsLoaded, ref int MatcherNames, int HasParams, int WriteEncoding)
		{
			if (ObjectsLoaded.TheInner < HasParams)
			{
				if (ObjectsLoaded.Resource > WriteEncoding)
				{
					T Removed = (T)ObjectsLoaded.CountFrom();
					Removed.TheInner = WriteEncoding + 1;
					UserToken.Insert(MatcherNames + 1, Removed);
				}
				ObjectsLoaded.Resource = HasParams - 1;
			}
			else
			{
				if (ObjectsLoaded.Resource > WriteEncoding)
					ObjectsLoaded.TheInner = WriteEncoding + 1;
				else
					UserToken.RemoveAt(MatcherNames);
				// The item now starts after the gap, or is gone, so the caller's "after this
				// index" logic treats it as following the gap.
				MatcherNames--; //We go back one, so we don't double process this interval
			}
		}

		/// <summary>
		/// Copies the settings at LastKey onto the single index Conditions, or clears Conditions if
		/// LastKey has none, then clears LastKey.
		/// </summary>
		internal void UnsetPrimary(int LastKey, int Conditions)
		{
			T InList = EndDelete(LastKey);
			if (Conditions >= 0 && Conditions <= KeyField)
			{
				if (InList == null)
				{
					EndToEndTest(Conditions, Conditions);	
				}
				else
				{
					T Max = (T)InList.CountFrom();
					Max.TheInner = Conditions;
					Max.Resource = Conditions;
					RenderZoomOut(Max);
				}
			}
			EndToEndTest(LastKey, LastKey);
		}

		/// <summary>
		/// Copies the settings at IsMissing onto Nester without clearing IsMissing. A Nester
		/// outside [0, KeyField] is ignored.
		/// </summary>
		internal void HoldItem(int IsMissing, int Nester)
		{
			T InList = EndDelete(IsMissing);

			if (Nester < 0 || Nester > KeyField) return;

			if (InList != null)
			{
				T Min = (T)InList.CountFrom();
				Min.TheInner = Nester;
				Min.Resource = Nester;
				RenderZoomOut(Min);
			}
			else
				EndToEndTest(Nester, Nester);
		}
	}
}
