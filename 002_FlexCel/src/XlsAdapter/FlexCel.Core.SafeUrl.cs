/*
 * Keeps ranges of T over positions 0..EnvVar2Key, each running from Invisible to Logged and sorted
 * by start. RepeatNoMagic finds the range that covers a position, using the binary search in
 * SwitchMode. HasSet stores a range: FindPreferred first cuts room for it, then the ranges it
 * overlaps are trimmed or dropped, and touching ranges are joined when RemoveStart returns true.
 * The other methods build on these three to shift ranges for deleted or inserted positions, or to
 * clear, copy, move or fill spans.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class SoftEncoder<T> where T: TChartDataRecord, new()
		{
		/// <summary>
		/// Sorted by Invisible and kept free of overlaps, which the "range just before" test in
		/// RepeatNoMagic relies on.
		/// </summary>
		List<T> CacheControl;
		/// <summary>
		/// Highest valid position; lookups beyond it return null and HasSet clamps ranges to it.
		/// </summary>
		int EnvVar2Key;

		#region Public Functions
		public SoftEncoder(int CanExecute)
			{
			EnvVar2Key = CanExecute;
			CacheControl = new List<T>();
			}

		#endregion


		#region Private Methods
		int SwitchMode(int ObjectsToParse)
			{
			//this function is the same as calling BinarySearch over a new Range(v, v), but we inline it
			//here to avoid allocating Range.
			//but the logic is the same as BinarySearch, we return the actual value if found, or the bitwise complement of the
			//index in the List where the element should be inserted.

			int l = 0;
			int u = CacheControl.Count - 1;

			while (l <= u)
				{
				int mid = (l + u) / 2;
				int RangeFirstCell = CacheControl[mid].Invisible;

				if (RangeFirstCell < ObjectsToParse)
					l = mid + 1;
				else if (RangeFirstCell > ObjectsToParse)
					u = mid - 1;
				else
					return mid;          // Return exact match 
				}

			return ~l;              // No match - return insertion point
			}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Returns the range covering GuidValue, or null. Counter4 gets that range's index, or else
		/// the index of the last range starting before GuidValue (-1 if none), which callers insert
		/// after. With [2..5] and [9..12]: for 4, SwitchMode gives ~1, Counter4 becomes 0 and
		/// [2..5] is returned; for 7, Counter4 is also 0 but null is returned because 5 &lt; 7.
		/// </summary>
		internal T RepeatNoMagic(int GuidValue, out int Counter4)
			{
			Counter4 = 0;
			if (GuidValue < 0 || GuidValue > EnvVar2Key) return null;

			Counter4 = SwitchMode(GuidValue);
			if (Counter4 >= 0) return CacheControl[Counter4]; //we found the cell, its in a range by itself.

			Counter4 = ~Counter4 - 1;
			if (Counter4 >= 0 && Counter4 < CacheControl.Count && CacheControl[Counter4].Invisible <= GuidValue && CacheControl[Counter4].Logged >= GuidValue)
				return CacheControl[Counter4]; //This range includes the value.

			//Value is not in the List.
			

			return null;
			}

		/// <summary>
		/// Stores FalseBool over its span. A touching earlier range that RemoveStart accepts is
		/// widened instead. Otherwise the covering range is cut around the span and FalseBool is
		/// inserted after it. The loop then drops later ranges that end inside the span, and trims
		/// or joins the first one that overlaps or touches its end.
		/// </summary>
		internal void HasSet(T FalseBool)
			{
			if (FalseBool.Invisible < 0) FalseBool.Invisible = 0;
			if (FalseBool.Logged > EnvVar2Key) FalseBool.Logged = EnvVar2Key;

			int RangeIndex;

			T lastRange = RepeatNoMagic(FalseBool.Invisible, out RangeIndex);

			//merge range. We found it. This will save us from having to split or calculate ranges later.
			if (RangeIndex >= 0 && CacheControl[RangeIndex].Logged == FalseBool.Invisible - 1)
				{
				T PreviuosRange = CacheControl[RangeIndex];
				if (PreviuosRange.RemoveStart((TChartDataRecord)FalseBool))
					{
					lastRange = CacheControl[RangeIndex];
					}
				}
			if (RangeIndex >= 1 && CacheControl[RangeIndex - 1].Logged == FalseBool.Invisible - 1)
				{
				T PreviuosRange = CacheControl[RangeIndex - 1];
				if (PreviuosRange.RemoveStart((TChartDataRecord)FalseBool))
					{
					RangeIndex--;
					lastRange = CacheControl[RangeIndex];
					}
				}


			int UCount;
			if (FalseBool.RemoveStart((TChartDataRecord)lastRange))
				{
				lastRange.Logged = Math.Max(lastRange.Logged, FalseBool.Logged);
				FalseBool = lastRange;
				}
			else
				{
				// FindPreferred leaves RangeIndex on the entry just before the span, so the
				// increment below gives the insert position.
				if (lastRange != null) FindPreferred(lastRange, ref RangeIndex, FalseBool.Invisible, FalseBool.Logged);

				RangeIndex++;
				CacheControl.Insert(RangeIndex, FalseBool);
				}

			UCount = RangeIndex + 1;
			while (UCount < CacheControl.Count)
				{
				if (CacheControl[UCount].Logged <= FalseBool.Logged)
					CacheControl.RemoveAt(UCount);
				else if (CacheControl[UCount].Invisible <= FalseBool.Logged + 1)
					{
					T TempRange = CacheControl[UCount];
					if (TempRange.RemoveStart((TChartDataRecord)FalseBool))
						{
						FalseBool.Logged = CacheControl[UCount].Logged;
						CacheControl.RemoveAt(UCount);
						return;
						}

					CacheControl[UCount].Invisible = FalseBool.Logged + 1;
					if (CacheControl[UCount].Logged < CacheControl[UCount].Invisible) CacheControl.RemoveAt(UCount);
					return;
					}
				else
					break;
				}
			}

		internal T FromJson(int ManagedType)
			{
			int i;
			return RepeatNoMagic(ManagedType, out i);
			}

		internal T NeedsDummy(int Favicon)
			{
			return CacheControl[Favicon];
			}

		internal void AddHwndHook()
			{
			CacheControl.Clear();
			}


		/// <summary>
		/// Deletes HeaderView positions starting at RemovePrefix. The span is cut out, ranges
		/// ending inside it are removed, and later ranges move down with their starts clamped to
		/// RemovePrefix. Example: deleting 3 at 5 makes LastRow 7; [6..7] is removed, [8..9]
		/// becomes [5..6] and [10..15] becomes [7..12]. Ends at EnvVar2Key - 1 or above do not
		/// move. The ranges on either side of the gap are then joined if they touch and RemoveStart
		/// agrees.
		/// </summary>
		internal void CheckResult(int RemovePrefix, int HeaderView)
			{
			int LastRow = RemovePrefix + HeaderView - 1;

			int StartRange;
			T lastRange = RepeatNoMagic(RemovePrefix, out StartRange);

			if (lastRange != null) 
				FindPreferred(lastRange, ref StartRange, RemovePrefix, LastRow);

			int RangesToRemove = 0;
			int r;

			for (r = StartRange + 1; r < CacheControl.Count; r++)
				{
				if (CacheControl[r].Logged <= LastRow)
					RangesToRemove++;
				else
					{
					if (CacheControl[r].Invisible <= EnvVar2Key)
						CacheControl[r].Invisible -= HeaderView;
					if (CacheControl[r].Invisible < RemovePrefix) CacheControl[r].Invisible = RemovePrefix;

					if (CacheControl[r].Logged < EnvVar2Key - 1)
						CacheControl[r].Logged -= HeaderView;
					}
				}
			if (RangesToRemove > 0) CacheControl.RemoveRange(StartRange + 1, RangesToRemove);

			if (StartRange >= 0 && StartRange + 1 < CacheControl.Count && CacheControl[StartRange].Logged + 1 == CacheControl[StartRange + 1].Invisible)
				{
				T FirstRange = CacheControl[StartRange];
				if (FirstRange.RemoveStart((TChartDataRecord)CacheControl[StartRange + 1]))
					{
					CacheControl[StartRange].Logged = CacheControl[StartRange + 1].Logged;
					CacheControl.RemoveAt(StartRange + 1);
					}
				}
			}

		/// <summary>
		/// Inserts RankCode positions at Quoting and shifts every later range. A range starting
		/// before Quoting is split first; one starting exactly at Quoting is shifted whole through
		/// StartRange--. Example: [2..8] with 3 inserted at 5 becomes [2..4] and [8..11].
		/// </summary>
		internal void Test2x2x0(int Quoting, int RankCode)
			{
			int StartRange;
			T lastRange = RepeatNoMagic(Quoting, out StartRange);



			if (lastRange != null)
				{
				if (lastRange.Invisible < Quoting)
					{
					T Range = (T)lastRange.FileUrl();
					Range.Invisible = Quoting;
					CacheControl.Insert(StartRange + 1, Range);
					lastRange.Logged = Quoting - 1;
					}
				else
					StartRange--;
				}

			for (int r = CacheControl.Count - 1; r > StartRange; r--)
				{
				CacheControl[r].Invisible += RankCode;
				CacheControl[r].Logged += RankCode;
				}
			}



		internal int FSNormalize
			{
			get
				{
				return CacheControl.Count;
				}
			}

		/// <summary>
		/// Appends a FileUrl result for each of Offset's ranges, in order; ranges already here are
		/// kept.
		/// </summary>
		internal void SafeGetTypes(SoftEncoder<T> Offset)
			{
			for (int i = 0; i < Offset.FSNormalize; i++)
				CacheControl.Add((T)Offset.NeedsDummy(i).FileUrl());
			}

		/// <summary>
		/// Walks MainToolBar..LChevronToken in pieces. A gap gets a range from ShowHelp(start,
		/// end), which may return null to leave it empty. A covered stretch gets a FileUrl piece
		/// clipped to the walk. Each piece goes through DateOfBirth and then HasSet, so only the
		/// requested span changes.
		/// </summary>
		internal void AddMetadata(int MainToolBar, int LChevronToken, Action<T> DateOfBirth, Func<int, int, T> ShowHelp)
			{
			int RangeIndex;
			T range = RepeatNoMagic(MainToolBar, out RangeIndex);

			for (int r = MainToolBar; r <= LChevronToken; )
				{
				int RangeLastCell;
				T NewRange;
				if (range == null)
					{
					if (RangeIndex + 1 < FSNormalize)
						{
						RangeLastCell = Math.Min(CacheControl[RangeIndex + 1].Invisible - 1, LChevronToken);
						}
					else
						RangeLastCell = LChevronToken;

					NewRange = ShowHelp(r, RangeLastCell);
					}
				else
					{
					RangeLastCell = Math.Min(range.Logged, LChevronToken);
					NewRange = (T)range.FileUrl();
					NewRange.Invisible = r;
					NewRange.Logged = RangeLastCell;
					}

				if (NewRange != null)
					{
					DateOfBirth(NewRange);
					HasSet(NewRange);
					// HasSet may have inserted, removed or joined ranges, so RangeIndex is clamped
					// and then moved to the last range starting at or before r.
					RangeIndex = Math.Min(CacheControl.Count - 1, RangeIndex);

					while (RangeIndex > 0 && CacheControl[RangeIndex].Invisible > r) RangeIndex--;
					while (RangeIndex + 1 < CacheControl.Count && CacheControl[RangeIndex + 1].Invisible <= r) RangeIndex++;
					}

				r = RangeLastCell + 1;
				if (RangeIndex + 1 < CacheControl.Count && r >= CacheControl[RangeIndex + 1].Invisible)
					{
					RangeIndex++;
					range = CacheControl[RangeIndex];
					}
				else
					range = null;
				}
			}

		/// <summary>
		/// Clears LogsDir..SubSub: cuts the covering range, removes ranges that end inside the
		/// span, and moves the start of the next range to SubSub + 1.
		/// </summary>
		internal void TestStrictRead(int LogsDir, int SubSub)
			{
			int StartRange;
			T range = RepeatNoMagic(LogsDir, out StartRange);

			if (range != null) FindPreferred(range, ref StartRange, LogsDir, SubSub);

			StartRange++;
			int RangesToRemove = 0;
			for (int r = StartRange; r < CacheControl.Count; r++)
				{
				if (CacheControl[r].Logged > SubSub)
					break;
				RangesToRemove++;
				}
			if (RangesToRemove > 0) CacheControl.RemoveRange(StartRange, RangesToRemove);



			if (StartRange >= CacheControl.Count) return;

			range = CacheControl[StartRange];
			if (range.Invisible < SubSub + 1) range.Invisible = SubSub + 1;
			}


		/// <summary>
		/// Cuts UsedNamespaces..CatchClauses out of TheItems at SupportsMeta and leaves
		/// SupportsMeta on the entry before the span. Example: [0..20] cut by 5..8 becomes [0..4]
		/// plus a FileUrl piece starting at 9, with SupportsMeta unchanged; [5..6] cut by 5..8 is
		/// removed and SupportsMeta drops by one.
		/// </summary>
		void FindPreferred(T TheItems, ref int SupportsMeta, int UsedNamespaces, int CatchClauses)
			{
			if (TheItems.Invisible < UsedNamespaces)
				{
				if (TheItems.Logged > CatchClauses)
					{
					T Range = (T)TheItems.FileUrl();
					Range.Invisible = CatchClauses + 1;
					CacheControl.Insert(SupportsMeta + 1, Range);
					}
				TheItems.Logged = UsedNamespaces - 1;
				}
			else
				{
				if (TheItems.Logged > CatchClauses)
					TheItems.Invisible = CatchClauses + 1;
				else
					CacheControl.RemoveAt(SupportsMeta);
				SupportsMeta--;
				}
			}

		/// <summary>
		/// Moves the value at IsTypeBuilder to the single position TypeRequested, or clears
		/// TypeRequested if nothing covers IsTypeBuilder. The source is read first and is always
		/// cleared last.
		/// </summary>
		internal void ExistsAsync(int IsTypeBuilder, int TypeRequested)
			{
			T range = FromJson(IsTypeBuilder);

			if (TypeRequested >= 0 && TypeRequested <= EnvVar2Key)
			{
				if (range == null)
					TestStrictRead(TypeRequested, TypeRequested);
				else
					{
					T NewRange = (T)range.FileUrl();
					NewRange.Invisible = TypeRequested;
					NewRange.Logged = TypeRequested;
					HasSet(NewRange);
					}
			}

			TestStrictRead(IsTypeBuilder, IsTypeBuilder);
			}

		/// <summary>
		/// Copies the value at Nickname to the single position InfoLink, or clears InfoLink if
		/// Nickname has none. Nickname is left unchanged, and an out-of-bounds InfoLink returns
		/// early.
		/// </summary>
		internal void WaitForExit(int Nickname, int InfoLink)
			{
			T range = FromJson(Nickname);

			if (InfoLink < 0 || InfoLink > EnvVar2Key) return;
			if (range != null)
				{
				T NewRange = (T)range.FileUrl();
				NewRange.Invisible = InfoLink;
				NewRange.Logged = InfoLink;
				HasSet(NewRange);
				return;
				}


			//if the range was not found, we still have to check for intersections between columns.
			TestStrictRead(InfoLink, InfoLink);
			}

		#endregion
		}

}
