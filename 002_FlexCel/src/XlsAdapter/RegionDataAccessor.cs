/*
 * GetGateCount keeps a list of EntityDTO ranges, each covering Interval..MsgAddEvent, sorted by
 * start, without overlaps, and clamped to 0..StreamDeleted. TestSkip2 finds the range holding a
 * position with a binary search. The editing methods keep that order: SwapPoints adds a range,
 * IsInline clears one, and LoadComments and SetRegisters delete or insert positions and shift what
 * follows. Neighbouring ranges are joined only when TypeForward3 accepts them, and MergeEnd
 * supplies the copies used when a range is split or duplicated.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	abstract class EntityDTO
	{
		internal int Interval;
		internal int MsgAddEvent;

		public abstract bool TypeForward3(EntityDTO LastIndexSize);
		public abstract EntityDTO MergeEnd();

		protected EntityDTO(int Unacknowledged, int HasPublicKey)
		{
			Interval = Unacknowledged;
			MsgAddEvent = HasPublicKey;
		}
	}

	class GetGateCount<T> where T:EntityDTO, new()
	{
		readonly private List<T> Chains;
		private readonly int StreamDeleted;

		public GetGateCount(int BusyToolTip)
		{
			StreamDeleted = BusyToolTip;
			Chains = new List<T>();
		}


		/// <summary>
		/// Binary search on Interval: returns the matching index, or -(insertion point + 1), which
		/// equals ~insertion point.
		/// </summary>
		private int SetAssigned(int IsConditional)
		{
			int FirstIndex = 0;
			int LastIndex = Chains.Count - 1;
			while (FirstIndex <= LastIndex)
			{
				int Middle = (FirstIndex + LastIndex)/2;
				int Start = Chains[Middle].Interval;

				if (Start < IsConditional) FirstIndex = Middle + 1;
				else if (Start > IsConditional) LastIndex = Middle - 1;
				else return Middle;
			}

			return -(FirstIndex + 1);
		}

		internal T TestSkip2(int Matching, out int ReflectionName)
		{
			ReflectionName = 0;
			if (Matching < 0 || Matching > StreamDeleted) return null;
			ReflectionName = SetAssigned(Matching);
			if (ReflectionName >= 0) return Chains[ReflectionName];

			// ~ReflectionName - 1 is the last range starting before Matching, or -1 if there is
			// none. Example with [0,4] and [10,20]: 12 returns the second range with index 1,
			// while 7 returns null with index 0, the range before the gap.
			ReflectionName = ~ReflectionName - 1;
			if (ReflectionName >= 0 && ReflectionName < Chains.Count && Chains[ReflectionName].Interval <= Matching && Chains[ReflectionName].MsgAddEvent >= Matching) return Chains[ReflectionName];

			return null;
		}


		/// <summary>
		/// Adds HasYield and overwrites whatever it overlaps. It first tries to extend a range that
		/// TypeForward3 accepts, either the one containing the start or one ending just before it.
		/// Otherwise it cuts the overlapped part out of the old range and inserts the new range
		/// after it.
		/// </summary>
		internal void SwapPoints(T HasYield)
		{
			if (HasYield.Interval < 0) HasYield.Interval = 0;
			if (HasYield.MsgAddEvent > StreamDeleted) HasYield.MsgAddEvent = StreamDeleted;

			int index;
			T before = TestSkip2(HasYield.Interval, out index);
			// A range ending at Interval - 1 is adjacent, so a compatible one is extended instead
			// of a new entry being inserted.
			if (index >= 0 && Chains[index].MsgAddEvent == HasYield.Interval - 1 && Chains[index].TypeForward3(HasYield)) before = Chains[index];
			if (index >= 1 && Chains[index - 1].MsgAddEvent == HasYield.Interval - 1 && Chains[index - 1].TypeForward3(HasYield))
			{
				index--;
				before = Chains[index];
			}

			if (HasYield.TypeForward3(before))
			{
				before.MsgAddEvent = Math.Max(before.MsgAddEvent, HasYield.MsgAddEvent);
				HasYield = before;
			}
			else
			{
				if (before != null) AddVariable2(before, ref index, HasYield.Interval, HasYield.MsgAddEvent);
				index++;
				Chains.Insert(index, HasYield);
			}


			//Check after
			int after = index + 1;
			// Following ranges that are fully covered are dropped. A compatible one that touches
			// or overlaps is merged. An incompatible overlapping one is trimmed to start after
			// HasYield, or removed if nothing of it is left.
			while (after < Chains.Count)
			{
				if (Chains[after].MsgAddEvent <= HasYield.MsgAddEvent)
				{
					Chains.RemoveAt(after);
					continue; //Dont need to keep track of this one, we absorb it.
				}
				else if (Chains[after].Interval <= HasYield.MsgAddEvent + 1)
				{
					if (Chains[after].TypeForward3(HasYield))
					{
						HasYield.MsgAddEvent = Chains[after].MsgAddEvent;
						Chains.RemoveAt(after);
						return;
					}
					else
					{
						Chains[after].Interval = HasYield.MsgAddEvent + 1;
						if (Chains[after].MsgAddEvent < Chains[after].Interval)
						{
							Chains.RemoveAt(after);
							return;
						}
						break;
					}
				}
				else break;
			}
		}


		internal T SkipsComments(int Weather)
		{
			int index;
			return TestSkip2(Weather, out index);
		}

		internal T AddAndWait(int InputItems)
		{
			return Chains[InputItems];
		}

		internal void CheckCondition()
		{
			Chains.Clear();
		}

		/// <summary>
		/// Removes Range, and shifts all the ranges after that range by RowCount.
		/// </summary>
		internal void LoadComments(int KILOMETERS, int Transition)
		{
			// Example: KILOMETERS 5 and Transition 3 delete positions 5..7, and a later range
			// [10,12] becomes [7,9].
			int End = KILOMETERS + Transition - 1;
			int index;
			T Reg = TestSkip2(KILOMETERS, out index);

			if (Reg != null) AddVariable2(Reg, ref index, KILOMETERS, End);

			int RemovedCount = 0;
			for (int i = index + 1; i < Chains.Count; i++)
			{
				if (Chains[i].MsgAddEvent <= End)
				{
					RemovedCount++;
				}
				else
				{
					if (Chains[i].Interval <= StreamDeleted) Chains[i].Interval -= Transition;
					// A range that began inside the deleted block, such as [6,12] here, would
					// shift to start at 3, so it is clamped back to KILOMETERS. Ends at
					// StreamDeleted - 1 or beyond are not moved, so ranges that reach the upper
					// limit keep reaching it.
					if (Chains[i].Interval < KILOMETERS) Chains[i].Interval = KILOMETERS;

					if (Chains[i].MsgAddEvent < StreamDeleted - 1) Chains[i].MsgAddEvent -= Transition;
				}
			}
			if (RemovedCount > 0) Chains.RemoveRange(index + 1, RemovedCount);

			//Check if merges with previous
			if (index >= 0 && index + 1 < Chains.Count && Chains[index].MsgAddEvent + 1 == Chains[index + 1].Interval && Chains[index].TypeForward3(Chains[index + 1]))
			{
				Chains[index].MsgAddEvent = Chains[index + 1].MsgAddEvent;
				Chains.RemoveAt(index + 1);
			}
		}

		/// <summary>
		/// Inserts EmptySubject positions at AuthorizeLabel. A range straddling that point is split
		/// with MergeEnd, and every range from the split onward moves by EmptySubject.
		/// </summary>
		internal void SetRegisters(int AuthorizeLabel, int EmptySubject)
		{
			int index;
			T Reg = TestSkip2(AuthorizeLabel, out index);
			if (Reg != null)
			{
				if (Reg.Interval < AuthorizeLabel)
				{
					T NewReg = (T) Reg.MergeEnd();
					NewReg.Interval = AuthorizeLabel;
					Chains.Insert(index + 1, NewReg);
					Reg.MsgAddEvent = AuthorizeLabel - 1;
				}
				else index--; //we know everything in index should remain the same, lets start from -1.
			}

			for (int i = Chains.Count - 1; i > index; i--)
			{
				Chains[i].Interval = Chains[i].Interval + EmptySubject;
				Chains[i].MsgAddEvent = Chains[i].MsgAddEvent + EmptySubject;
			}
		}

		internal int MaxVersion
		{
			get
			{
				return Chains.Count;
			}
		}

		internal void CompareNew(GetGateCount<T> BTreeLocations)
		{
			// Adds MergeEnd copies of each range from the other collection one by one, so
			// SwapPoints resolves overlaps and the source list stays unchanged.
			for (int i = 0; i < BTreeLocations.MaxVersion; i++) SwapPoints((T)BTreeLocations.AddAndWait(i).MergeEnd());
		}

		/// <summary>
		/// Walks CounterName..LogDate piece by piece. Each gap gets a value from SpaWaxing(start,
		/// end), which may return null to leave the gap, and each existing range gets a copy
		/// clipped to the walk. Every value goes to IsOverridable and is then stored with
		/// SwapPoints.
		/// </summary>
		internal void IsSelectedPage(int CounterName, int LogDate, Action<T> IsOverridable, Func<int, int, T> SpaWaxing)
		{
			int index;
			var Cur = TestSkip2(CounterName, out index);

			int i = CounterName;
			while (i <= LogDate)
			{
				int iEnd;
				T Value;
				if (Cur == null)
				{
					if (index + 1 < MaxVersion) iEnd = Math.Min(Chains[index + 1].Interval - 1, LogDate);
					else iEnd = LogDate;

					Value = SpaWaxing(i, iEnd);
				}
				else
				{
					iEnd = Math.Min(Cur.MsgAddEvent, LogDate);
					Value = (T)Cur.MergeEnd();
					Value.Interval = i;
					Value.MsgAddEvent = iEnd;
				}

				if (Value != null)
				{
					IsOverridable(Value);
					SwapPoints(Value);
					// SwapPoints may have merged or removed entries, so the position of i is
					// looked up again instead of reusing index.
					index = SetAssigned(i);
					if (index < 0) index = ~index - 1;
					while (index + 1 < Chains.Count && Chains[index + 1].Interval <= i) index++;
				}

				i = iEnd + 1;
				if (index + 1 < Chains.Count && i >= Chains[index + 1].Interval)
				{
					index++;
					Cur = Chains[index];
				}
				else Cur = null;
			}
		}

		/// <summary>
		/// Clears RetrieveRowKey..LastCheckpoint. The range containing the start is cut, ranges
		/// ending inside the span are removed, and the next range is moved to start after
		/// LastCheckpoint.
		/// </summary>
		internal void IsInline(int RetrieveRowKey, int LastCheckpoint)
		{
			int index;
			T Reg = TestSkip2(RetrieveRowKey, out index);
			if (Reg != null) AddVariable2(Reg, ref index, RetrieveRowKey, LastCheckpoint);

			index++;
			int RemovedCount = 0;
			for (int i = index; i < Chains.Count; i++)
			{
				if (Chains[i].MsgAddEvent > LastCheckpoint) break;
				RemovedCount++;
			}

			if (RemovedCount > 0) Chains.RemoveRange(index, RemovedCount);
			if (index >= Chains.Count) return;

			Reg = Chains[index];
			if (Reg.Interval < LastCheckpoint + 1) Reg.Interval = LastCheckpoint + 1;
		}

		/// <summary>
		/// Removes RangeStart..ShowRoot from the range at Routes. Example: cutting 5..7 from [3,10]
		/// leaves [3,4] and inserts a copy [8,10] after it. Cutting it from [5,6] removes the range
		/// and decrements Routes so that it points before the next range.
		/// </summary>
		private void AddVariable2(T IsRunningDebug, ref int Routes, int RangeStart,int ShowRoot)
		{
			if (IsRunningDebug.Interval < RangeStart)
			{
				if (IsRunningDebug.MsgAddEvent > ShowRoot)
				{
					var AfterSelectRowsUser = (T)IsRunningDebug.MergeEnd();
					AfterSelectRowsUser.Interval = ShowRoot + 1;
					Chains.Insert(Routes + 1, AfterSelectRowsUser);
				}

				IsRunningDebug.MsgAddEvent = RangeStart - 1;
				return;
			}
			else
			{
				if (IsRunningDebug.MsgAddEvent > ShowRoot) IsRunningDebug.Interval = ShowRoot + 1;
				else Chains.RemoveAt(Routes);
			}
			Routes--;
		}

		/// <summary>
		/// Copies the range found at Arbiters to the single position ScanAndOrder, or clears
		/// ScanAndOrder when Arbiters has none, and then clears Arbiters in every case. An
		/// out-of-bounds target is skipped, but Arbiters is still cleared.
		/// </summary>
		internal void TestScope(int Arbiters, int ScanAndOrder)
		{
			T inserter = SkipsComments(Arbiters);
			if (ScanAndOrder >= 0 && ScanAndOrder <= StreamDeleted)
			{
				if (inserter == null)
				{
					IsInline(ScanAndOrder, ScanAndOrder);
				}
				else
				{
					var NewInserter = (T)inserter.MergeEnd();
					NewInserter.Interval = ScanAndOrder;
					NewInserter.MsgAddEvent = ScanAndOrder;
					SwapPoints(NewInserter);
				}
			}
			IsInline(Arbiters, Arbiters);
		}

		/// <summary>
		/// Works like TestScope but keeps the source at IsSentinel; a target outside
		/// 0..StreamDeleted makes the call do nothing.
		/// </summary>
		internal void GetForeground(int IsSentinel, int SpriteImage) //Used to set front or back
		{
			var reg = SkipsComments(IsSentinel);
			if (SpriteImage < 0 || SpriteImage > StreamDeleted) return;

			if (reg != null)
			{
				var NewReg = (T)reg.MergeEnd();
				NewReg.Interval = SpriteImage;
				NewReg.MsgAddEvent = SpriteImage;
				SwapPoints(NewReg);
			}
			else
			{
				IsInline(SpriteImage, SpriteImage);
			}
		}
	}
}
