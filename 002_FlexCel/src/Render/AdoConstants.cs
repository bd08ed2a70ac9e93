/*
 * Records rectangular cell ranges so that a single cell can be mapped back to the whole range that
 * contains it. NDCBottomTest admits a range, and TryAddRule files it under a LATextReader for each
 * second-coordinate value it spans, merging it with any stored range it touches. EnableTimer
 * answers a point query through the same dictionary. Ranges are Int128 values: list order depends
 * only on YuiLoaderHttps, while equality compares all four fields.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render
{
	internal class AdoConstants
	{
		/// <summary>
		/// Keyed by second-coordinate value (Steppers..ColumnStrProp3); each reader holds only
		/// ranges that include its key.
		/// </summary>
		internal Dictionary<int, LATextReader> CachedString;

		internal AdoConstants()
		{
			CachedString = new Dictionary<int,LATextReader>();
		}

		/// <summary>
		/// Arguments are first start, second start, first end, second end, matching the Int128
		/// constructor. Reversed ranges and single cells are dropped, so only ranges of two or more
		/// cells are stored.
		/// </summary>
		internal void NDCBottomTest(int IsUnicodeClass, int MaxVersion, int Deletions, int TraceLog)
		{
			if (Deletions < IsUnicodeClass || TraceLog < MaxVersion) return;
			if (IsUnicodeClass == Deletions && MaxVersion == TraceLog) return;

			Int128 MassageShow = new Int128(IsUnicodeClass, MaxVersion, Deletions, TraceLog);
			TryAddRule(MassageShow);
		}

		private bool GetElement(int IsDisplayClass, out LATextReader FontHeight)
		{
			return CachedString.TryGetValue(IsDisplayClass, out FontHeight);
		}
		
		/// <summary>
		/// A merge in Substitute11 can widen ListName, and the wider range must also reach its
		/// newly covered indices, where it may meet more ranges, so passes repeat until one leaves
		/// it unchanged. E.g. adding 1..2 x 1..1 over a stored 2..3 x 1..2 gives 1..3 x 1..2, which
		/// a later pass also writes to index 2.
		/// </summary>
		private void TryAddRule(Int128 ListName)
		{
			Int128 StaticDemo;
			do 
			{
				StaticDemo = ListName;

				// The bound is re-read each iteration, so a range widened mid-pass already extends
				// this pass.
				for (int i = ListName.Steppers; i <= ListName.ColumnStrProp3; i++ )
				{
					LATextReader ActiveMake;
					if (!GetElement(i, out ActiveMake)) 
					{
						ActiveMake = new LATextReader();
						CachedString.Add(i, ActiveMake);
					}
					ActiveMake.Substitute11(ref ListName);
				}
			}
			while (StaticDemo != ListName);
		}
		
		/// <summary>
		/// If no reader exists for ReflectedType, the answer is the range made of that cell alone.
		/// </summary>
		internal TXlsCellRange EnableTimer(int CommitId, int ReflectedType)
		{
			LATextReader Head;
			if (!GetElement(ReflectedType, out Head)) 
			{
				return new TXlsCellRange(CommitId, ReflectedType, CommitId, ReflectedType); //rule doesn't exist.
			}

			return Head.GenerateTime(CommitId, ReflectedType);
		}
	}

	//Uses an ordered by row list of i128s (being i128 startRow, startCol, endRow, endCol) to quickly determine if a Cell should be merged
	internal class LATextReader
	{
		/// <summary>
		/// Disjoint ranges sorted by YuiLoaderHttps; since all share this reader's index, two
		/// ranges meet exactly when their YuiLoaderHttps..Match spans overlap.
		/// </summary>
		private List<Int128> Accessibility;

		internal LATextReader()
		{
			Accessibility = new List<Int128>();
		}

		/// <summary>
		/// The union is written back through the ref so the caller sees growth. Example: with
		/// [1..3, 6..8], adding 2..6 starts at index 0, merges into 1..6, then absorbs 6..8,
		/// leaving [1..8].
		/// </summary>
		internal void Substitute11(ref Int128 IsActive)
		{
			if (Accessibility.Count == 0) 
			{
				Accessibility.Add(IsActive);
				return;
			}
			
			//insertion sorted by loCol
			int InsertionPoint = -1;
			int IPLoCol = Accessibility.BinarySearch(IsActive);
			// An entry found with the same start always overlaps the new range, so the merge path
			// sets NewInsertPoint and an InsertionPoint of -1 is never used for an insert.
			if (IPLoCol < 0) 
			{
				InsertionPoint = ~IPLoCol;
				IPLoCol = InsertionPoint - 1; //find in previous loCol if this doesn't contain it.
				if (IPLoCol < 0) IPLoCol = 0;
			}

			int NewInsertPoint = -1;
			for (int i = IPLoCol; i < Accessibility.Count; )
			{
				Int128 CurItem = Accessibility[i];
				if (CurItem.YuiLoaderHttps <= IsActive.Match && CurItem.Match >= IsActive.YuiLoaderHttps)	//overlaps
				{
					IsActive.YuiLoaderHttps = Math.Min(CurItem.YuiLoaderHttps, IsActive.YuiLoaderHttps);
					IsActive.Match = Math.Max(CurItem.Match, IsActive.Match);
					IsActive.Steppers = Math.Min(CurItem.Steppers, IsActive.Steppers);
					IsActive.ColumnStrProp3 = Math.Max(CurItem.ColumnStrProp3, IsActive.ColumnStrProp3);
					// The first overlapping slot holds the growing union; each later overlapping
					// entry is removed, leaving i in place after RemoveAt, so the list stays
					// disjoint.
					if (NewInsertPoint < 0)
					{
						NewInsertPoint = i;
					}
					Accessibility[NewInsertPoint] = IsActive;
					if (NewInsertPoint == i) i++;
					else Accessibility.RemoveAt(i);
				}
				else 
				{
					// Past the first scanned entry, a gap means sorted order rules out later
					// overlaps; the first scanned entry may be a non-overlapping predecessor and
					// is skipped.
					if (i != IPLoCol) 
					{
						if (NewInsertPoint < 0) Accessibility.Insert(InsertionPoint, IsActive);
						return;
					}
					i++;
				}
			}
			if (NewInsertPoint < 0) Accessibility.Insert(InsertionPoint, IsActive);
		}

		/// <summary>
		/// The search lands on the entry starting at or before Jobgroup, and that entry and the
		/// next are tested. WriterType is used only for the one-cell fallback.
		/// </summary>
		internal TXlsCellRange GenerateTime(int Jobgroup, int WriterType)
		{
			Int128 Key = new Int128(Jobgroup, 1, Jobgroup, 1);
			int TopIndex = Accessibility.BinarySearch(Key);
			if (TopIndex < 0)
			{
				TopIndex = ~TopIndex - 1;
				if (TopIndex < 0) TopIndex = 0;
			}
		
			for (int i = TopIndex; i <= TopIndex + 1; i++)
			{
				TXlsCellRange Number = FromHexChar(Jobgroup, i);
				if (Number != null) return Number;
			}
			
			return new TXlsCellRange(Jobgroup, WriterType, Jobgroup, WriterType); //rule doesn't exist.
		}
		/// <summary>
		/// Null when the index is past the end or the entry's first-coordinate span misses
		/// RuntimeValue.
		/// </summary>
		private TXlsCellRange FromHexChar(int RuntimeValue, int Addresses)
		{
			if (Addresses >= Accessibility.Count) return null;

			Int128 Value128 = Accessibility[Addresses];
			if (Value128.YuiLoaderHttps <= RuntimeValue && Value128.Match >= RuntimeValue)	//overlaps
			{
				return new TXlsCellRange(Value128.YuiLoaderHttps, Value128.Steppers, Value128.Match, Value128.ColumnStrProp3);
			}

			return null;
		}
		
	}

	/// <summary>
	/// The second constructor argument fills Steppers and the third fills Match. CompareTo compares
	/// only YuiLoaderHttps, so BinarySearch treats ranges with the same start as equal.
	/// </summary>
	internal struct Int128: IComparable
	{
		internal int YuiLoaderHttps;
		internal int Match;	//Do not reorder, is used for sorting first by LoCol, then by HiCol. It is important that loCol match is first.
		internal int Steppers;
		internal int ColumnStrProp3;
	
		public Int128(int CanceledText, int NativeColor, int RequestFormat, int Ethnicity)
		{
			YuiLoaderHttps = CanceledText;
			Steppers = NativeColor;
			Match = RequestFormat;
			ColumnStrProp3 = Ethnicity;
		}

		public int CompareTo(object MaxPageSize)
		{
			if (!(MaxPageSize is Int128)) return -1;
			Int128 b = (Int128)MaxPageSize;
			return YuiLoaderHttps.CompareTo(b.YuiLoaderHttps); //first order by loCol
		}

		public override bool Equals(object InvalidSlug)
		{
			if (!(InvalidSlug is Int128)) return false;
			return (Int128)InvalidSlug == this;
		}

		public override int GetHashCode()
		{
			return Sorted.AddEntries(YuiLoaderHttps, Steppers, Match, ColumnStrProp3);
		}

		public static bool operator ==(Int128 IsShiftMasked, Int128 IsReuseSlot)
		{
			return	IsShiftMasked.YuiLoaderHttps == IsReuseSlot.YuiLoaderHttps &&
				IsShiftMasked.Match == IsReuseSlot.Match &&
				IsShiftMasked.Steppers == IsReuseSlot.Steppers &&
				IsShiftMasked.ColumnStrProp3 == IsReuseSlot.ColumnStrProp3;
		}

		public static bool operator !=(Int128 IsShiftMasked, Int128 IsReuseSlot)
		{
			return !(IsShiftMasked == IsReuseSlot);
		}
	}
}
