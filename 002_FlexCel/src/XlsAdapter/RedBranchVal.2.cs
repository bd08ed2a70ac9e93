/*
 * Stores sparse per-position values as a list of T ranges, each covering MetadataName through
 * SelectedFont inclusive and sorted by start, so lookups can binary-search. CombinePath writes a
 * range, cutting into neighbours or merging with them when AppendLabel returns true. CreateLabel
 * and RecordHandled delete or insert positions and shift later ranges, FireChanged clears a span
 * in place, and UnRead walks a span through a callback. ParseFalse is their shared helper for
 * cutting a span out of one range.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Implements an array of maximum range to be used by a sheet, so flags are only stored when needed.
	/// This will reduce a lot the memory usage when saving.
	/// An array can have any range between 0..n, even if there are some cols/rows in between that are not modified.
	/// </summary>
	internal class RedBranchVal<T> where T: BoundKind, new()
	{
        List<T> Input;
        int RequestContext;

		/// <summary>
		/// Creates a new FlagsMaxRange
		/// </summary>
		/// <param name="IsUserDefined">(0-based) Maximum range of the array</param>
        public RedBranchVal(int IsUserDefined)
		{
            RequestContext = IsUserDefined;
			Input = new List<T>();
		}

		/// <summary>
		/// Returns the index of an exact start match, or -(insertion point + 1), which equals
		/// ~insertion point. With starts 2 and 9, key 4 ends with Low 1 and returns -2.
		/// </summary>
		private int ComputeWidth(int OldProxy)
		{
			//We only need to binary search a maximum of ln(n)/ln(2) items. (because worstCase is n, then n/2, then n/4,...,1)
			int Low = 0;
			int High = Input.Count -1;



			while (Low <= High)
			{
				int Medium = (Low + High) / 2;
				int RG = Input[Medium].MetadataName;
				if (RG < OldProxy)
				{
					Low = Medium + 1;
				}
				else if (RG > OldProxy)
				{
					High = Medium - 1;
				}
				else
				{
					return Medium;
				}
			}

			return -(Low + 1);
		}

		internal T TakeShouldTake(int IsShiftMasked, out int IntRange)
		{
			IntRange = 0;
            if (IsShiftMasked < 0 || IsShiftMasked > RequestContext) return null;

            IntRange = ComputeWidth(IsShiftMasked);
            if (IntRange >= 0) return Input[IntRange];

            // ~IntRange - 1 is the last range starting before the key. For ranges 2..5 and 9..12,
            // key 4 returns 2..5, key 7 returns null with IntRange 0, and key 1 returns null with
            // IntRange -1. Callers use this index as an insertion anchor even when nothing covers
            // the key.
            IntRange = ~IntRange - 1;

            if (IntRange >= 0 && IntRange < Input.Count && Input[IntRange].MetadataName <= IsShiftMasked && Input[IntRange].SelectedFont >= IsShiftMasked)
            {
                return Input[IntRange];
            }
			return null;
		}

		internal void CombinePath(T LocalFileName)
		{
            if (LocalFileName.MetadataName < 0) LocalFileName.MetadataName = 0;
            if (LocalFileName.SelectedFont > RequestContext) LocalFileName.SelectedFont = RequestContext;
            int Index;
            T Left = TakeShouldTake(LocalFileName.MetadataName, out Index);

            // Index is the range covering the new start or the one just before it. If that range
            // ends right before the new start, it may absorb the new range.
            if (Index >= 0 && Input[Index].SelectedFont == LocalFileName.MetadataName - 1)
            {
                if (Input[Index].AppendLabel(LocalFileName)) Left = Input[Index];
            }

            if (Index >= 1 && Input[Index - 1].SelectedFont == LocalFileName.MetadataName - 1)
            {
                if (Input[Index - 1].AppendLabel(LocalFileName))
                {
                    Index--;
                    Left = Input[Index];
                }
            }

            // When AppendLabel accepts Left, Left is widened and becomes the working range.
            // Otherwise the overlapped part of Left is cut away and the new range is inserted
            // after it; with Index -1 the insert goes to position 0.
            if (LocalFileName.AppendLabel(Left))
            {
                Left.SelectedFont = Math.Max(Left.SelectedFont, LocalFileName.SelectedFont);
                LocalFileName = Left;
            }
            else
            {
                if (Left != null) this.ParseFalse(Left, ref Index, LocalFileName.MetadataName, LocalFileName.SelectedFont);

                Index++;
                Input.Insert(Index, LocalFileName);
            }

            // Following ranges that end inside the new one are dropped. The first one that reaches
            // past it is either merged, when it touches or overlaps and AppendLabel agrees, or has
            // its start moved past the new end, and it is dropped if that leaves it empty.
            int NextIndex = Index + 1;
            while (NextIndex < Input.Count)
            {
                if (Input[NextIndex].SelectedFont <= LocalFileName.SelectedFont)
                {
                    Input.RemoveAt(NextIndex);
                }
                else
                {
                    if (Input[NextIndex].MetadataName <= LocalFileName.SelectedFont + 1)
                    {
                        if (Input[NextIndex].AppendLabel(LocalFileName))
                        {
                            LocalFileName.SelectedFont = Input[NextIndex].SelectedFont;
                            Input.RemoveAt(NextIndex);
                        }
                        else
                        {
                            Input[NextIndex].MetadataName = LocalFileName.SelectedFont + 1;
                            if (Input[NextIndex].SelectedFont < Input[NextIndex].MetadataName) Input.RemoveAt(NextIndex);
                        }
                    }
                    break;
                }
            }

		}


		/// <summary>
		/// Gets the format infomation for a given row or column.
		/// If it is not found (because it has the format of the column or row), it returns null.
		/// </summary>
		internal T EqualKey(int RequestLimit)
		{
			int temp;
			return TakeShouldTake(RequestLimit, out temp);
		}

        internal T MediaBubbling1(int ImageSize)
        {
            return Input[ImageSize];
        }

        /// <summary>
        /// Deletes OuterSelector positions starting at CurrentLocale and pulls later ranges back.
        /// With ranges 2..3, 6..8 and 10..12, deleting 3 positions at 5 turns 6..8 into 5..5 and
        /// 10..12 into 7..9.
        /// </summary>
        internal void CreateLabel(int CurrentLocale, int OuterSelector)
		{
			int Max = CurrentLocale + OuterSelector - 1;

			int LowEntry;
			T LowRecord = TakeShouldTake(CurrentLocale, out LowEntry);

			if (LowRecord != null)
			{
				ParseFalse(LowRecord, ref LowEntry, CurrentLocale, Max);
			}

			int JobMetadata = 0;
			for (int I = LowEntry + 1; I < Input.Count; I++)
			{
                if (Input[I].SelectedFont <= Max)
				{
                    JobMetadata++;
				}
				else
				{
                    // The clamp makes a range that began inside the deleted span resume at
                    // CurrentLocale; ends at RequestContext - 1 or beyond are not shifted.
                    if (Input[I].MetadataName <= RequestContext) Input[I].MetadataName -= OuterSelector;
                    if (Input[I].MetadataName < CurrentLocale) Input[I].MetadataName = CurrentLocale;
                    if (Input[I].SelectedFont < RequestContext - 1) Input[I].SelectedFont -= OuterSelector;
				}
			}

			if (JobMetadata > 0)
			{
				Input.RemoveRange(LowEntry + 1, JobMetadata);
			}

            if (LowEntry >= 0 && LowEntry + 1 < Input.Count && Input[LowEntry].SelectedFont + 1 == Input[LowEntry + 1].MetadataName)
            {
                if (Input[LowEntry].AppendLabel(Input[LowEntry + 1]))
                {
                    Input[LowEntry].SelectedFont = Input[LowEntry + 1].SelectedFont;
                    Input.RemoveAt(LowEntry + 1);
                }
            }
			
		}

		/// <summary>
		/// Inserts ObjectsToParse positions at HttpConflict, splitting a range that straddles that
		/// point: 3..8 with 2 inserted at 5 becomes 3..4 and 7..10. A range that starts exactly at
		/// the point moves as a whole, because PositionEntry is stepped back.
		/// </summary>
		internal void RecordHandled(int HttpConflict, int ObjectsToParse)
		{
			int PositionEntry;
			T LowRecord = TakeShouldTake(HttpConflict, out PositionEntry);
			
			if (LowRecord != null)
			{
				if (LowRecord.MetadataName < HttpConflict)
				{
					T Left = (T)LowRecord.KeyToKeyInput();
					Left.MetadataName = HttpConflict;
					Input.Insert(PositionEntry + 1, Left);
					LowRecord.SelectedFont = HttpConflict -1;					
				}
				else
				{
					PositionEntry--;
				}
			}			

			for (int I = Input.Count - 1; I > PositionEntry; I--)
			{
				Input[I].MetadataName += ObjectsToParse;
                Input[I].SelectedFont += ObjectsToParse;
			}
		}

		internal int TargetFolder
		{
			get
			{
				return Input.Count;
			}
		}

		internal void StartWebHost(RedBranchVal<T> BaseType)
		{
			for (int I = 0; I < BaseType.TargetFolder; I++)
			{
				Input.Add((T)BaseType.MediaBubbling1(I).KeyToKeyInput());
			}
		}
		
		/// <summary>
		/// Visits Cur from RawImage to CorAppDomain2 piece by piece. A gap is filled by the range
		/// StartYear returns, which reaches to the next start or the end, and a stored range is
		/// replaced by its KeyToKeyInput result clipped to the request. Each non-null piece goes
		/// through Values6 and then CombinePath, while a null from StartYear leaves its gap empty.
		/// </summary>
		internal void UnRead(int RawImage, int CorAppDomain2, Action<T> Values6, Func<int, int, T> StartYear)
		{
			int LowEntry;
			T LowRecord = TakeShouldTake(RawImage, out LowEntry);

			int Cur = RawImage;
			while (Cur <= CorAppDomain2)
			{
				int LastRow;
				T firstRowRec;

				if (LowRecord == null)
				{
					if (LowEntry + 1 < TargetFolder)
					{
						LastRow = Math.Min(Input[LowEntry + 1].MetadataName - 1, CorAppDomain2);
					}
					else
					{
						LastRow = CorAppDomain2;
					}

					firstRowRec = StartYear(Cur, LastRow);
				}
				else
				{
					LastRow = Math.Min(LowRecord.SelectedFont, CorAppDomain2);
					firstRowRec = (T)LowRecord.KeyToKeyInput();
					firstRowRec.MetadataName = Cur;
					firstRowRec.SelectedFont = LastRow;
				}

				if (firstRowRec != null)
				{
					Values6(firstRowRec);
					CombinePath(firstRowRec);
					if (LowEntry >= Input.Count) LowEntry = Input.Count - 1;
					// CombinePath may insert, merge or remove entries, so LowEntry is re-synced to
					// the last range starting at or before Cur.
					for(; LowEntry > 0 && Input[LowEntry].MetadataName > Cur; LowEntry--)
					{ //Cur may actually be moved by calling add.
					}
					for(; LowEntry + 1 < Input.Count && Input[LowEntry + 1].MetadataName <= Cur; LowEntry++)
					{
					}
				}
				

				// The loop continues with the next stored range only if it starts exactly at Cur;
				// otherwise the next piece is treated as a gap.
				Cur = LastRow + 1;
				if (LowEntry + 1 >= Input.Count || Cur < Input[LowEntry + 1].MetadataName)
				{
					LowRecord  = null;
				}
				else
				{
					LowEntry++;
					LowRecord = Input[LowEntry];
				}
			}
		}

        /// <summary>
        /// Clears Usings..RawOptions without shifting anything. The covering range is cut, ranges
        /// lying wholly inside are removed, and an overlapping next range has its start moved past
        /// RawOptions.
        /// </summary>
        internal void FireChanged(int Usings, int RawOptions)
		{
			int LowEntry;
            T LowRecord = TakeShouldTake(Usings, out LowEntry);

			if (LowRecord != null)
			{
                ParseFalse(LowRecord, ref LowEntry, Usings, RawOptions);
			}

			LowEntry++;
			int JobMetadata = 0;
			for (int I = LowEntry; I < Input.Count; I++)
			{
                if (Input[I].SelectedFont <= RawOptions)
				{
					JobMetadata ++;
				}
				else
				{
					break;
				}
			}

			if (JobMetadata > 0)
			{
				Input.RemoveRange(LowEntry, JobMetadata);
			}

			if (LowEntry >= Input.Count) return;
			LowRecord = Input[LowEntry];
            if (LowRecord.MetadataName < RawOptions + 1)
			{
                LowRecord.MetadataName = RawOptions + 1;
			}
		}

		/// <summary>
		/// Removes BirthYear..ActualName from TargetForm: cutting 5..7 from 3..10 leaves 3..4 and
		/// inserts 8..10 after it. The upper part is taken from KeyToKeyInput before SelectedFont
		/// is cut back, and only its start is set. When TargetForm starts inside the span,
		/// RogueProperty drops by one so that a later insert at RogueProperty + 1 lands in the
		/// right place.
		/// </summary>
		private void ParseFalse(T TargetForm, ref int RogueProperty, int BirthYear, int ActualName)
		{			

			if (TargetForm.MetadataName < BirthYear)
			{
				if (TargetForm.SelectedFont > ActualName)
				{
					T Left = (T)TargetForm.KeyToKeyInput();
					Left.MetadataName = ActualName + 1;
					Input.Insert(RogueProperty + 1, Left);
				}
                TargetForm.SelectedFont = BirthYear - 1;
			}
			else
			{

                if (TargetForm.SelectedFont > ActualName)
				{
                    TargetForm.MetadataName = ActualName + 1;
				}
				else
				{
					Input.RemoveAt(RogueProperty);
				}

				RogueProperty = RogueProperty - 1;
			}
		}

		/// <summary>
		/// Copies the range found at HasOutput onto the single position CursorID, or clears
		/// CursorID when nothing is stored there; a CursorID outside 0..RequestContext is ignored.
		/// </summary>
		internal void IsSame(int HasOutput, int CursorID)
		{
			T LowRecord = EqualKey(HasOutput);
			if (CursorID >= 0 && CursorID <= RequestContext)
			{
				if (LowRecord != null)
				{
					T Left = (T)LowRecord.KeyToKeyInput();
					Left.MetadataName = CursorID;
					Left.SelectedFont = CursorID;
					CombinePath(Left);
				}
				else
				{					
					FireChanged(CursorID, CursorID);
				}
			}
		}
	}
}
