using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	//SpritedImage does not work for ranges crossing page range number 0. This is acceptable however, as they are only used
	//for breaks and col width, and their values are always > 0.
	internal class SpritedImage<T> where T: StopReader, new()
	{
		//This list doesn't contain duplicates, and is sorted by nested childcontrols.
		private List<T> Scanners;

		/// <summary>
		/// Highest allowed index; ranges are clamped to it on insert and lookups above it return
		/// nothing.
		/// </summary>
		int InsertionPoint;
		public SpritedImage(int ParentControls)
		{
			InsertionPoint = ParentControls;
			Scanners = new List<T>();
		}


		/// <summary>
		/// Binary search on range start. Returns the index on an exact match, otherwise -(insertion
		/// point + 1), so a miss before index 0 gives -1 and a miss before index 2 gives -3.
		/// </summary>
		private int TestHelloWorld(int UrlCategory)
		{
			int low = 0;
			int high = Scanners.Count - 1;

			while (low <= high) 
			{
				int mid = (low + high) / 2; 
				int xchildrenLowerBound = Scanners[mid].ConfigsCmd;

				if (xchildrenLowerBound < UrlCategory) 
					low = mid + 1; 
				else if (xchildrenLowerBound > UrlCategory) 
					high = mid - 1; 
				else 
					return mid; // key found
			}
			return -(low + 1);  // key not found.
		}

		/// <summary>
		/// Finds the range that contains the given index. AllTargets gets the index of that range,
		/// or of the last range that starts before it, or -1 when none does. Out of bounds returns
		/// default with AllTargets 0.
		/// </summary>
		internal T IsLockOwner(int LocalName, out int AllTargets)
		{
			AllTargets = 0;

			if (LocalName < 0 || LocalName > InsertionPoint) return default(T);

			AllTargets = TestHelloWorld(LocalName);

			if (AllTargets >= 0) return Scanners[AllTargets];
			// ~(-(low+1)) is low, so subtracting 1 gives the last range starting before the key.
			// For example, result -3 gives low 2 and candidate 1.
			AllTargets = ~AllTargets - 1;
			// The candidate only counts when its end reaches the key; otherwise the key falls in a
			// gap.
			if (AllTargets >= 0 && AllTargets < Scanners.Count && Scanners[AllTargets].ConfigsCmd <= LocalName && Scanners[AllTargets].DeclaringClass >= LocalName)
				return Scanners[AllTargets];
			else return default(T);
		}

		/// <summary>
		/// Adds a range and keeps the list sorted with no overlaps. Neighbours that touch it and
		/// pass StepRange are merged; others are cut or removed so the new one wins.
		/// </summary>
		internal void EmitPrologue(T WrittenEvents)
		{
			// Clamps the range to 0..InsertionPoint so it matches what IsLockOwner accepts.
			if (WrittenEvents.ConfigsCmd < 0)
				WrittenEvents.ConfigsCmd = 0;
			if (WrittenEvents.DeclaringClass > InsertionPoint)
				WrittenEvents.DeclaringClass = InsertionPoint;

			int i;
			T firstBottom = IsLockOwner(WrittenEvents.ConfigsCmd, out i); // Range is always sorted, but following children childs might not...

			//Does it start in a place before the range, and ends inside?
			if (i >= 0 && Scanners[i].DeclaringClass == WrittenEvents.ConfigsCmd - 1)
			{
				// A range that ends just before the new start is adjacent, so it is merged when
				// StepRange allows it.
				if (Scanners[i].StepRange(WrittenEvents))
					firstBottom = Scanners[i];
			}
			//Does it start right over the range?
			if (i >= 1 && Scanners[i-1].DeclaringClass == WrittenEvents.ConfigsCmd - 1)
			{
				if (Scanners[i-1].StepRange(WrittenEvents))
				{
					i--;
					firstBottom = Scanners[i];
				}
			}

			//Is it completely inside an existing one?
			if (WrittenEvents.StepRange(firstBottom))
			{
				//Only replace columns if upper is bigger.
				firstBottom.DeclaringClass = Math.Max(firstBottom.DeclaringClass, WrittenEvents.DeclaringClass);
				// From here on, WrittenEvents is the stored instance, so the joining loop below
				// extends the element that is really in the list.
				WrittenEvents = firstBottom;
			}
			else
			{
				if (firstBottom != null) //We know it was shorter than range, and not contained in it, so we can cut it. We then need to reset i and search again.
					ReadSignature(firstBottom, ref i, WrittenEvents.ConfigsCmd, WrittenEvents.DeclaringClass);

				// After ReadSignature, i points at the last range before the new start, so the new
				// one goes right after it.
				i++;
				Scanners.Insert(i, WrittenEvents);
			}

			//Now join all the one after i.
			int j = i + 1;
			while (j < Scanners.Count)
			{
				// Ranges fully covered by the new end are dropped; j stays put because RemoveAt
				// shifts the list.
				if (Scanners[j].DeclaringClass <= WrittenEvents.DeclaringClass) //inside range
					Scanners.RemoveAt(j);
				else
				{
					// A gap of at least one index means no later range can overlap or touch.
					if (Scanners[j].ConfigsCmd > WrittenEvents.DeclaringClass + 1) //completely afterwards...
						break;

					//arrange upper part
					T firstUpper = Scanners[j];
					if (firstUpper.StepRange(WrittenEvents))
					{
						WrittenEvents.DeclaringClass = Scanners[j].DeclaringClass; //Only replace ranges if upper is greater. For Columns we always replace.
						Scanners.RemoveAt(j);
						return; //We know we won't touch anything else.
					}
					// A partly overlapping range that cannot merge is trimmed to start right after
					// the new end. If that leaves it empty, it is removed.
					Scanners[j].ConfigsCmd = WrittenEvents.DeclaringClass + 1;

					if (Scanners[j].DeclaringClass >= Scanners[j].ConfigsCmd) break;
					Scanners.RemoveAt(j);
					return; //We know we can't touch anything else.
				}
			}
		}

		internal T ReadAsBytes(int DateProperty)
		{
			int i;
			return IsLockOwner(DateProperty, out i);
		}

		internal T ExtendInfinite(int HasFile)
		{
			return Scanners[HasFile];
		}

		internal void AdjustBy()
		{
			Scanners.Clear();
		}

		/// <summary>
		/// Deletes Prototype indexes starting at ThisVariable. Later ranges shift down, and ends at
		/// or near the limit stay pinned there.
		/// </summary>
		internal void GetOrdinal(int ThisVariable, int Prototype)
		{
			// Last deleted index; for example, start 5 and count 3 gives 7.
			int index = ThisVariable + Prototype - 1;

			int i;
			T firstBottom = IsLockOwner(ThisVariable, out i); // Range is always sorted, but following childs might not...
			if (firstBottom != null)
				ReadSignature(firstBottom, ref i, ThisVariable, index);

			int toRemove = 0;
			for (int j = i + 1; j < Scanners.Count; j++)
			{
				if (Scanners[j].DeclaringClass <= index) 
                    toRemove++;
				else 
				{
					if (Scanners[j].ConfigsCmd <= InsertionPoint) 
                        Scanners[j].ConfigsCmd -= Prototype;
					// Stops a shifted start from moving below the deletion point into the part
					// that survives.
					if (Scanners[j].ConfigsCmd < ThisVariable) Scanners[j].ConfigsCmd = ThisVariable;
					if (Scanners[j].DeclaringClass < InsertionPoint - 1) 
                        Scanners[j].DeclaringClass -= Prototype;
				}
			}
			if (toRemove > 0)
				Scanners.RemoveRange(i + 1, toRemove);

			// After deletion, the ranges on both sides of the gap can become adjacent, so they are
			// merged if allowed.
			if (i >= 0 && i + 1 < Scanners.Count && Scanners[i].DeclaringClass + 1 == Scanners[i+1].ConfigsCmd)
			{
				if (Scanners[i].StepRange(Scanners[i + 1]))
				{
					Scanners[i].DeclaringClass = Scanners[i + 1].DeclaringClass;
					Scanners.RemoveAt(i+1);
				}
			}
		}

		/// <summary>
		/// Inserts HandlesClause indexes at BeginRegexType. A range that straddles the point is
		/// split, and everything from the point onward shifts up.
		/// </summary>
		internal void RaiseClosed(int BeginRegexType, int HandlesClause)
		{
            int prevIndex;
            T breakBefore = IsLockOwner(BeginRegexType, out prevIndex);
            if (breakBefore != null)
            {
                if (breakBefore.ConfigsCmd < BeginRegexType)
                {
                    T newBreak = (T)breakBefore.CloneAndSet();
                    newBreak.ConfigsCmd = BeginRegexType;
                    Scanners.Insert(prevIndex + 1, newBreak);
                    breakBefore.DeclaringClass = BeginRegexType - 1;
                }
                else
                    prevIndex--;
            }

            for (int i = Scanners.Count - 1; i > prevIndex; i--)
            {
                Scanners[i].ConfigsCmd += HandlesClause;
                Scanners[i].DeclaringClass += HandlesClause;
            }
		}

		internal int ReqTimedOut 
		{ 
			get
			{
				return Scanners.Count;
			}
		}

		internal void GetHeaderBytes(SpritedImage<T> Millis)
		{
			for (int i = 0; i < Millis.ReqTimedOut; i++)
			{
				this.Scanners.Add((T)Millis.ExtendInfinite(i).CloneAndSet());
			}
		}

		/// <summary>
		/// Walks BeginRegexType..ExpiresColumn in pieces: gaps are filled by OpenWindows and
		/// existing ranges are cloned. Each piece goes through FilterChain and is then re-added, so
		/// only that span changes.
		/// </summary>
		internal void FindNullByte(int ViewModelPath, int ExpiresColumn, Action<T> FilterChain, Func<int, int, T> OpenWindows)
		{
            int i;
            T tChildrenIntersect = IsLockOwner(ViewModelPath, out i);
            int beginChVal = ViewModelPath;
            while (beginChVal <= ExpiresColumn)
            {
                int firstIEndline;
                T tToAdd;
                if (tChildrenIntersect == null)
                {
                    // A gap runs up to just before the next range, or to the end of the request
                    // when there is none.
                    firstIEndline = i + 1 < ReqTimedOut ? Math.Min(Scanners[i + 1].ConfigsCmd - 1, ExpiresColumn) : ExpiresColumn;
                    tToAdd = OpenWindows(beginChVal, firstIEndline);
                }
                else
                {
                    firstIEndline = Math.Min(tChildrenIntersect.DeclaringClass, ExpiresColumn);
                    tToAdd = (T)tChildrenIntersect.CloneAndSet();
                    tToAdd.ConfigsCmd = beginChVal;
                    tToAdd.DeclaringClass = firstIEndline;
                }

                if (tToAdd != null)
                {
                    FilterChain(tToAdd);
                    EmitPrologue(tToAdd);
                    if (i >= Scanners.Count)
                        i = Scanners.Count - 1;
                    // EmitPrologue can merge or insert, so i is moved to the last range at or
                    // before the current position.
                    while (i > 0 && Scanners[i].ConfigsCmd > beginChVal) //This could happen if we replaced tToAdd by a greater one at EmitPrologue.
                        i--;
                    while (i + 1 < Scanners.Count && Scanners[i + 1].ConfigsCmd <= beginChVal)
                        i++;
                }
                beginChVal = firstIEndline + 1;

                if (i + 1 < Scanners.Count && beginChVal >= Scanners[i + 1].ConfigsCmd)
                {
                    i++;
                    tChildrenIntersect = Scanners[i];
                }
                else tChildrenIntersect = (T)null;
            }

		}

		/// <summary>
		/// Clears every index in WholeWords..CreationTime, cutting the ranges that cross either
		/// edge.
		/// </summary>
		internal void DestroyIcon(int WholeWords, int CreationTime)
		{
			int i;
			T firstBelow = IsLockOwner(WholeWords, out i); 
			if (firstBelow != null)
				ReadSignature(firstBelow, ref i, WholeWords, CreationTime);

			i++;
			int toRemove = 0;
			for (int j = i; j < Scanners.Count; j++)
			{
				if (Scanners[j].DeclaringClass > CreationTime)
					break;

				toRemove++;
			}

			if (toRemove > 0)
				Scanners.RemoveRange(i, toRemove);

			if (i >= Scanners.Count) return;
			T firstAbove = Scanners[i];
			// The first range that remains may still overlap the cleared span, so it is trimmed to
			// start after it.
			if (firstAbove.ConfigsCmd < CreationTime + 1)
				firstAbove.ConfigsCmd = CreationTime + 1;
        }

		/// <summary>
		/// Removes SourceTypeID..InitialValue from Selected, which is at IsChildContext. If
		/// Selected covers both sides, it is split into two.
		/// </summary>
		private void ReadSignature(T Selected, ref int IsChildContext, int SourceTypeID, int InitialValue)
		{
            if (Selected.ConfigsCmd < SourceTypeID)
            {
                if (Selected.DeclaringClass > InitialValue)
                {
                    T cutContained = (T)Selected.CloneAndSet();
                    cutContained.ConfigsCmd = InitialValue + 1;
                    Scanners.Insert(IsChildContext + 1, cutContained);
                }
                Selected.DeclaringClass = SourceTypeID - 1;
                return;
            }

            if (Selected.DeclaringClass > InitialValue)
                Selected.ConfigsCmd = InitialValue + 1; //-> We know hen that Selected is completely inside the range.
            else
                Scanners.RemoveAt(IsChildContext);

            // Leaves the index on the last range before the removed span, which is what callers
            // then increment.
            IsChildContext--;
		}

		/// <summary>
		/// Copies the value at IsInteger to ConventionPack, or clears it if there is none, and then
		/// clears IsInteger.
		/// </summary>
		internal void FindWord2(int IsInteger, int ConventionPack)
		{
			T firstBelow = ReadAsBytes(IsInteger);
			if (ConventionPack >= 0 && ConventionPack <= InsertionPoint)
			{
				if (firstBelow == null)
					DestroyIcon(ConventionPack, ConventionPack);
				else
				{
					T left = (T)firstBelow.CloneAndSet();
					left.ConfigsCmd = ConventionPack;
					left.DeclaringClass = ConventionPack;
					EmitPrologue(left);
				}
			}

			DestroyIcon(IsInteger, IsInteger);
		}

		/// <summary>
		/// Copies the range containing FidOrder onto the single index BaseString, or clears
		/// BaseString; targets out of range are ignored.
		/// </summary>
		internal void Benefits(int FidOrder, int BaseString)
		{
			T rangeToSplit = ReadAsBytes(FidOrder);
			if (BaseString >=0 && BaseString<= InsertionPoint)
			{
				if (rangeToSplit != null)
				{
					T novo = (T)rangeToSplit.CloneAndSet();
					novo.ConfigsCmd = BaseString;
					novo.DeclaringClass = BaseString;
					EmitPrologue(novo);
				}
				else DestroyIcon(BaseString, BaseString);
			}
		}
	}
}
