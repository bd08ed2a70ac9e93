/*
 * Keeps a sorted list of non-overlapping ranges of T, each running from ChunkLower to
 * GridFSSettings inclusive, within 0..MaxIndex. RenderLink finds the range that covers a position
 * by a binary search on ChunkLower. Adding a range splits or trims what it overlaps and joins
 * touching neighbours when SetLineInfo accepts them. The other methods clear, delete, insert, copy
 * or move positions by shifting and trimming ranges, and SplitRange carves a gap out of one range
 * and adjusts the caller's index.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class MouseLLHook<T> where T:TableAttribute, new()
	{
		List<T> Ranges;
		int MaxIndex;

		public MouseLLHook(int Max) {
			MaxIndex = Max;
			Ranges = new List<T>();
		}

		/// <summary>
		/// Binary search on ChunkLower: it returns the index on an exact start match, otherwise the
		/// complement of the insertion point.
		/// </summary>
		private int FindPos(int Value)
		{
			int Min=0;
			int Max=Ranges.Count-1;
			while (Min <= Max)
			{
				int Mid=(Min+Max)/2;
				int Midpos=Ranges[Mid].ChunkLower;

				if (Midpos<Value)
				{
					Min=Mid+1;
				}
				else if (Midpos>Value)
				{
					Max=Mid-1;
				}
				else
					return Mid;
			}
			return ~Min;
		}

		/// <summary>
		/// With ranges [0,4] and [10,20], value 12 gives FindPos ~2, Index 1 and the second range;
		/// value 7 gives Index 0 and null, because [0,4] ends too early. With no range before the
		/// value, Index is -1; a value outside 0..MaxIndex gives null with Index 0.
		/// </summary>
		internal T RenderLink(int Value, out int Index){
			Index=0;
			if (Value <0 || Value > MaxIndex) return null;
			Index = FindPos(Value);
			if (Index >= 0) 
				return Ranges[Index];

			Index = ~Index - 1;
			if (Index >= 0 && Index < Ranges.Count && Ranges[Index].ChunkLower <= Value && Ranges[Index].GridFSSettings >= Value) 
				return Ranges[Index];

			return null;
		}

		internal void CompareTypeTo(T Range)
		{
			// The range is clamped into 0..MaxIndex before the search, so no stored range goes
			// past the bounds.
			if (Range.ChunkLower < 0) Range.ChunkLower = 0;
			if (Range.GridFSSettings > MaxIndex) Range.GridFSSettings = MaxIndex;

			int i;
			T PrevRange = RenderLink(Range.ChunkLower, out i);

			// A range that ends right before the new start is preferred if SetLineInfo accepts
			// joining it; the second check looks one slot further back, for the case where i holds
			// the range that contains the start.
			if (i >= 0 && Ranges[i].GridFSSettings == Range.ChunkLower - 1 && Ranges[i].SetLineInfo(Range))
				PrevRange = Ranges[i];

			if (i >= 1 && Ranges[i - 1].GridFSSettings == Range.ChunkLower - 1 && Ranges[i - 1].SetLineInfo(Range))
			{
				i--;
				PrevRange = Ranges[i];
			}

			// If the two can join, the previous range is stretched instead of inserting. Otherwise
			// SplitRange cuts the overlap out of the previous range, and the new range goes right
			// after it.
			if (Range.SetLineInfo(PrevRange))
			{
				PrevRange.GridFSSettings = Math.Max(PrevRange.GridFSSettings, Range.GridFSSettings);
				Range = PrevRange;
			}
			else
			{
				if (PrevRange != null)
				{
					SplitRange(PrevRange, ref i, Range.ChunkLower, Range.GridFSSettings);
				}
				i++;
				Ranges.Insert(i, Range);
			}

			// For the following ranges, any fully covered one is dropped, and the first one that
			// starts past end+1 stops the walk. A touching or overlapping range that can join is
			// absorbed; any other is trimmed to start at end+1 and dropped if that leaves it
			// empty.
			int j=i + 1;
			while (j < Ranges.Count)
			{
				if (Ranges[j].GridFSSettings <= Range.GridFSSettings)
				{
					Ranges.RemoveAt(j);
				}
				else
				{
					if (Ranges[j].ChunkLower > Range.GridFSSettings + 1) break;

					if (Ranges[j].SetLineInfo(Range))
					{
						Range.GridFSSettings = Ranges[j].GridFSSettings;
						Ranges.RemoveAt(j);
						return;
					}
					else
					{
						Ranges[j].ChunkLower = Range.GridFSSettings + 1;
						if (Ranges[j].GridFSSettings < Ranges[j].ChunkLower)
						{
							Ranges.RemoveAt(j);
							return;
						}
						else break;
					}
				}
			}

		}

		internal T AsGetAsync(int Value)
		{
			int i;
			return RenderLink(Value, out i);
		}

		internal T Compress(int Index)
		{
			return Ranges[Index];
		}

		internal void OnInlineByte()
		{
			Ranges.Clear();
		}

		internal void MergeColor(int First, int Count)
		{
			// Deletes Count positions from First: the covered part is cut out, ranges inside the
			// block are removed, and later ranges move left by Count with their starts clamped to
			// First. Deleting 5..7 (Count 3) turns [10,15] into [7,12].
			int MaxPos = First + Count - 1;
			int i;
			T PrevRange = RenderLink(First, out i);

			if (PrevRange != null) SplitRange(PrevRange, ref i, First, MaxPos);
			
			int RemovedCount=0;
			
			for(int j = i + 1; j < Ranges.Count; j++)
			{
				if (Ranges[j].GridFSSettings <= MaxPos) 
				{
					RemovedCount++;
				}
				else
				{
					if (Ranges[j].ChunkLower <= MaxIndex) Ranges[j].ChunkLower-= Count;
					if (Ranges[j].ChunkLower < First) Ranges[j].ChunkLower= First;
					// Ends at MaxIndex-1 or above are not shifted, so ranges that reach the top
					// keep their end.
					if (Ranges[j].GridFSSettings < MaxIndex - 1) Ranges[j].GridFSSettings-= Count;
				}
			}

			if (RemovedCount >0) 
				Ranges.RemoveRange(i + 1, RemovedCount);

			// The deletion can bring two ranges together; they join if they are adjacent and
			// SetLineInfo accepts it.
			if (i >= 0 && i + 1 < Ranges.Count && Ranges[i].GridFSSettings + 1 == Ranges[i+1].ChunkLower && Ranges[i].SetLineInfo(Ranges[i+1]))
			{
				Ranges[i].GridFSSettings = Ranges[i+1].GridFSSettings;
				Ranges.RemoveAt(i+1);
			}
		}
		
		/// <summary>
		/// Opens Amount positions at Position. A range that straddles Position is split so its
		/// upper part moves, so [3,8] with Position 5 and Amount 2 becomes [3,4] and [7,10]. A
		/// range that starts exactly at Position moves whole, because i is stepped back.
		/// </summary>
		internal void ToUint(int Position, int Amount)
		{
			int i;
			T PrevRange = RenderLink(Position, out i);
			if (PrevRange != null)
			{
				if (PrevRange.ChunkLower < Position)
				{
					T NewRange = (T) PrevRange.IsExtension();
					NewRange.ChunkLower = Position;
					Ranges.Insert(i+1, NewRange);
					PrevRange.GridFSSettings = Position - 1;
				}
				else i--;
			}

			for (int j = Ranges.Count - 1; j > i; j--)
			{
				Ranges[j].ChunkLower += Amount;
				Ranges[j].GridFSSettings += Amount;
			}
		}

		internal int UserErrorIcon
		{
			get {return Ranges.Count;}
		}

		/// <summary>
		/// Appends the IsExtension results from Source without clearing this list first.
		/// </summary>
		internal void TestAsInt64(MouseLLHook<T> Source)
		{
			for (int i = 0; i < Source.UserErrorIcon; i++)
			{
				Ranges.Add((T)Source.Compress(i).IsExtension());
			}
		}

		/// <summary>
		/// Walks First..Last one piece at a time. A stretch covered by a range gets the IsExtension
		/// result of that range, limited to the stretch; a gap gets CreateRange, which may return
		/// null to skip it. Each piece goes through Apply and is then added with CompareTypeTo.
		/// </summary>
		internal void SendError(int First, int Last, Action<T> Apply, Func<int, int, T> CreateRange)
		{
			int i;
			T PrevRange = RenderLink(First, out i);
			int f = First;
			while (f <= Last)
			{
				int m;
				T NewRange;
				if (PrevRange == null)
				{
					if (i + 1 < UserErrorIcon) m = Math.Min(Ranges[i + 1].ChunkLower - 1, Last);	else m = Last;
					NewRange = CreateRange(f, m);
				}
				else
				{
					m = Math.Min(PrevRange.GridFSSettings, Last);
					NewRange = (T)PrevRange.IsExtension();
					NewRange.ChunkLower = f;
					NewRange.GridFSSettings = m;
				}
				if (NewRange != null)
				{
					Apply(NewRange);
					CompareTypeTo(NewRange);
					// CompareTypeTo may insert, merge or remove entries, so i is moved back onto
					// the range that holds f.
					if (i >= Ranges.Count) i = Ranges.Count - 1;
					while (i > 0 && Ranges[i].ChunkLower > f) i--;
					while (i + 1 < Ranges.Count && Ranges[i + 1].ChunkLower <= f) i++;
				}
				f = m + 1;
				// The next piece starts at m+1; if a range begins there, it becomes PrevRange,
				// otherwise the next piece is a gap.
				if (i + 1 < Ranges.Count && f >= Ranges[i + 1].ChunkLower)
				{
					i++;
					PrevRange = Ranges[i];
				}
				else PrevRange = null;
			}
		}

		/// <summary>
		/// Clears First..Last: the overlapped range is split, ranges ending at or before Last are
		/// removed, and the next range is trimmed to start at Last+1.
		/// </summary>
		internal void AddRef(int First, int Last)
		{
			int Index;
			T PrevRange = RenderLink(First, out Index);
			if (PrevRange != null) SplitRange(PrevRange, ref Index, First, Last);

			Index++;

			int RemovedCount=0;
			for (int j = Index; j < Ranges.Count; j++)
			{
				if (Ranges[j].GridFSSettings > Last) break;
				RemovedCount++;
			}
			
			if (RemovedCount > 0) Ranges.RemoveRange(Index, RemovedCount);

			if (Index >= Ranges.Count) return;
			PrevRange = Ranges[Index];
			if (PrevRange.ChunkLower < Last + 1) 
				PrevRange.ChunkLower = Last + 1;

		}

		/// <summary>
		/// [2,10] with First 4 and Last 6 becomes [2,3] plus a new [7,10] at Index+1, and Index
		/// still names the left piece. A range that starts at or after First is trimmed or removed,
		/// and Index drops by one so that Index+1 is the next slot to check.
		/// </summary>
		private void SplitRange(T Range, ref int Index, int First, int Last)
		{
			if (Range.ChunkLower < First)
			{
				if (Range.GridFSSettings > Last)
				{
					T NewRange = (T) Range.IsExtension();
					NewRange.ChunkLower= Last + 1;
					Ranges.Insert(Index + 1, NewRange);
				}
				Range.GridFSSettings= First - 1;
			}
			else
			{
				if (Range.GridFSSettings > Last)
				{
					Range.ChunkLower= Last + 1;
				}
				else
				{
					Ranges.RemoveAt(Index);
				}
				Index--;
			}
		}

		/// <summary>
		/// Moves one position: Dest gets a single-position range taken from Source's range, or is
		/// cleared when Source has none, then Source is cleared. A Dest outside 0..MaxIndex is
		/// skipped, but Source is still cleared.
		/// </summary>
		internal void StatusMessage3(int Source, int Dest)
		{
			T Cur = AsGetAsync(Source);
			if (Dest >= 0 && Dest <= MaxIndex)
			{
				if (Cur == null) AddRef(Dest, Dest);
				else
				{
					T NewRange = (T)Cur.IsExtension();
					NewRange.ChunkLower= Dest;
					NewRange.GridFSSettings= Dest;
					CompareTypeTo(NewRange);
				}
			}

			AddRef(Source, Source);
		}

		/// <summary>
		/// Works like StatusMessage3 but leaves Source in place.
		/// </summary>
		internal void GetListRoot(int Source, int Dest)
		{
			T Next = AsGetAsync(Source);
			
			if (Dest >= 0 && Dest <= MaxIndex)
			{
				if (Next != null)
				{
					T NewRange = (T) Next.IsExtension();
					NewRange.ChunkLower= Dest;
					NewRange.GridFSSettings= Dest;
					CompareTypeTo(NewRange);
				}
				else
				{
					AddRef(Dest, Dest);
				}
			}
		}

	}

}
