using System;

namespace FlexCel.Pdf
{
	//*****************************************************************************************************/
	internal class TGlyphRun 
	{
		#region Variables and Properties
		/// <summary>
		/// Offset of the current position into Glyphs; every indexed accessor adds its
		/// argument to this, so callers pass positions relative to it.
		/// </summary>
		private int Current = 0;
		private TRunGlyph[] Glyphs;
		private readonly TFeatureTag[] GsubFeatureTags; //Author 
		private readonly TFeatureTag[] GposFeatureTags; //LastAccessDate

		private int NextCurrent= 1; //we call TGlyphRun recursively many times. We need to be able to inherit this value.

		public TGlyphRun(TRunGlyph[] Indexed, TFeatureTag[] Author, TFeatureTag[] LastAccessDate)
		{
			Glyphs = Indexed;
			GsubFeatureTags = Author;
			GposFeatureTags = LastAccessDate;
		}

		public bool NotAtEnd()
		{
			return Current < Count;
		}

		public bool NotBeforeStart()
		{
			return Current >= 0;
		}

		internal void MoveNext()
		{
			Current = NextCurrent;
			NextCurrent++;
		}

		internal void MovePrevious()
		{
			Current = NextCurrent;
			NextCurrent--;
		}

		internal void MoveFirst()
		{
			Current = 0;
			NextCurrent = 1;
		}

		internal void MoveLast()
		{
			// Positions on the last entry, with NextCurrent one before it so MovePrevious walks
			// backwards from there.
			Current = Glyphs.Length - 1;
			NextCurrent = Current - 1;
		}

		internal void Configure()
		{
			Current = Glyphs.Length;
		}

		/// <summary>
		/// Only raises NextCurrent, so after an insertion the next step skips the entries that were
		/// just added instead of revisiting them.
		/// </summary>
		internal void FindView(int Amount)
		{
			int NewStart = Current + Amount;
			if (NewStart > NextCurrent)
				NextCurrent = NewStart;
		}

		public TFeatureTag[] GsubFeatures
		{
			get {return GsubFeatureTags;}
		}

		public TFeatureTag[] GposFeatures
		{
			get {return GposFeatureTags;}
		}

		public LeafList TestJoinConfig(int CanGet)
		{
			return ModeRaw == null || CanGet < 0 || Current + CanGet >= ModeRaw.Length ? default(LeafList) : ModeRaw[Current + CanGet];
		}

		public int Count
		{
			get {return Glyphs.Length;}
		}

		/// <summary>
		/// Returns true when the relative position falls outside the array, which callers treat as
		/// "ran off the run".
		/// </summary>
		internal bool IsOutside(int RequestId)
		{
			int ActualPos = Current + RequestId;
			return (ActualPos < 0 || (ActualPos >= Count));
		}

		internal ushort GetGlyph(int OrderReference)
		{
			return Glyphs[Current + OrderReference].Glyph;
		}

		internal TCodePoints AppendFormat(int IsMacro)
		{
			return Glyphs[Current + IsMacro].Chars;
		}


		internal void SetGlyph(int Region, ushort Pixels)
		{
			Glyphs[Current + Region].Glyph = Pixels;
		}

		internal void ReplaceGlyph(int CanSet, ushort[] ForeignKeysSql)
		{
			//Inserts one Glyph in the Font. As if we had Font T. Font = T[0] T[1] ....T[Pos] T[Pos] T[Pos + 1].....Font.Length-1] ; Font[Pos+1] = new Value;
			//now we have to fix the lengths and remove the added one from there too.

			FindView(ForeignKeysSql.Length);
			TRunGlyph[] ValidationurlNew = new TRunGlyph[Glyphs.Length  + ForeignKeysSql.Length - 1];
			Array.Copy(Glyphs, 0, ValidationurlNew, 0, Current + CanSet);

			// The old line-break data is split across the new entries only when its count matches
			// the number of replacements; otherwise each new entry gets an empty break.
			bool useNewBreak = Glyphs[Current + CanSet].Chars.Count == ForeignKeysSql.Length;

			for (int i = 0; i < ForeignKeysSql.Length ; i++)
			{
				if (useNewBreak)
					ValidationurlNew[Current + CanSet + i] = new TRunGlyph(ForeignKeysSql[i], Glyphs[Current + CanSet].Chars.Get(i));
				else
					ValidationurlNew[Current + CanSet + i] = new TRunGlyph(ForeignKeysSql[i], 0);
			}
			Array.Copy(Glyphs, Current + CanSet + 1, ValidationurlNew, Current+CanSet + ForeignKeysSql.Length, Glyphs.Length - (Current + CanSet) - 1);
			Glyphs = ValidationurlNew;

			// Tags are kept parallel to Glyphs, so each replacement inherits the tag of the
			// entry it replaced.
			if (ModeRaw != null)
			{
				LeafList[] NewCustomRange = new LeafList[ModeRaw.Length  + ForeignKeysSql.Length - 1];
				Array.Copy(ModeRaw, 0, NewCustomRange, 0, Current + CanSet);
				for (int i = 0; i < ForeignKeysSql.Length ; i++)
				{
					NewCustomRange[Current + CanSet + i] =  ModeRaw[Current+CanSet];
				}
				Array.Copy(ModeRaw, Current + CanSet + 1, NewCustomRange, Current+CanSet + ForeignKeysSql.Length, ModeRaw.Length - (Current + CanSet) - 1);
				ModeRaw = NewCustomRange;
			}

		}

		/// <summary>
		/// Merges IsTableEntity entries into one new entry; the new array shrinks by IsTableEntity
		/// - 1. When CurrentResult exceeds IsTableEntity, the entries that pass SkipsGlyph are
		/// kept after the merged one.
		/// </summary>
		internal void Ligate(int LChevronToken, int CurrentResult, int IsTableEntity, ushort OriginalString, TGdefTable Contact, ushort MethodName)
		{
			TRunGlyph[] ValidationurlNew = new TRunGlyph[Glyphs.Length - IsTableEntity + 1];
			int InsPos = Current + LChevronToken;
			Array.Copy(Glyphs, 0, ValidationurlNew, 0, InsPos);
			// Break data for the merged entry joins the breaks of every consumed entry that fails
			// SkipsGlyph.
			ValidationurlNew[InsPos] = new TRunGlyph(OriginalString, TestIPv4(Glyphs, InsPos, CurrentResult, Contact, MethodName));
			int NewAddPos = 1; 

			int CurrentFontCount = 0;
			ushort LastFont = Glyphs[InsPos].Glyph;
			if (CurrentResult > IsTableEntity)
			{
				for (int i = 1; i < CurrentResult; i++) //first space is already added
				{
					ushort LastFont2 = Glyphs[InsPos + i].Glyph;
					if (!Contact.SkipsGlyph(LastFont2, MethodName))
					{
						CurrentFontCount++;
						LastFont = LastFont2;
					}
					else
					{
						ValidationurlNew[InsPos + NewAddPos]= Glyphs[InsPos + i];
						ParseUGate(CurrentResult, IsTableEntity, Contact, ValidationurlNew, InsPos, NewAddPos, CurrentFontCount, LastFont, LastFont2);
						NewAddPos++;
					}
				}
				if (ModeRaw != null)
					CreateTagSpan(InsPos, ValidationurlNew.Length, CurrentResult, IsTableEntity);
			}
			else
			{
				//Insert Pos = Append.
				if (InsPos + CurrentResult < Glyphs.Length)
				{
					ushort NextFont = Glyphs[InsPos + CurrentResult].Glyph;
					ParseUGate(CurrentResult, IsTableEntity, Contact, ValidationurlNew, InsPos, 1, IsTableEntity - 1, LastFont, NextFont);
				}

				if (ModeRaw != null)
					CreateTagSpan(InsPos, ValidationurlNew.Length, CurrentResult, IsTableEntity);
			}

			// Copies the tail after the CurrentResult consumed entries; must come after the loop
			// because NewAddPos is only final there.
			Array.Copy(Glyphs, InsPos + CurrentResult, ValidationurlNew, InsPos + NewAddPos, Glyphs.Length - InsPos - CurrentResult);
			Glyphs = ValidationurlNew;
		}

		private void ParseUGate(int ContentFormat, int RotationX, TGdefTable ClientPassword, TRunGlyph[] TextConvert, int Comments, int TokenNotFound, int ExitKind, ushort SharedSet, ushort ScheduledAt)
		{
			if (ClientPassword.IsMark(ScheduledAt))
			{
				// The tag array is created lazily on the first tag; later tags first resize it so
				// it stays parallel to the new array.
				if (ModeRaw == null)
					ModeRaw = new LeafList[TextConvert.Length];
				else
					CreateTagSpan(Comments, TextConvert.Length, ContentFormat, RotationX);

				ModeRaw[Comments + TokenNotFound] =  new LeafList(ExitKind, SharedSet);
			}
		}

		private void CreateTagSpan(int CopyState, int IsPartialOnly, int AdjustSubject, int CanonicalName)
		{
			// Already resized for this array length, so repeated calls for the same insertion do
			// nothing.
			if (ModeRaw.Length == IsPartialOnly)
				return;

			//should be insert.
			LeafList[] NewCustomRange = new LeafList[IsPartialOnly];
			Array.Copy(ModeRaw, 0, NewCustomRange, 0, CopyState);
			// The tail after the AdjustSubject consumed entries moves behind the merged entry and
			// the AdjustSubject - CanonicalName entries kept with it.
			int Remaining = ModeRaw.Length - (CopyState + AdjustSubject);
			if (Remaining > 0)
				Array.Copy(ModeRaw, CopyState + AdjustSubject, NewCustomRange, CopyState + AdjustSubject - CanonicalName + 1, Remaining);

			ModeRaw = NewCustomRange;
		}

		private static TCodePoints TestIPv4(TRunGlyph[] UndoPrimitives, int ReadCallCount, int Cached, TGdefTable IsGetter, ushort Probability)
		{
			int Length = 0;
			for (int i = 0; i < Cached ; i++)
				if (!IsGetter.SkipsGlyph(UndoPrimitives[ReadCallCount + i].Glyph,  Probability))
					Length += UndoPrimitives[ReadCallCount + i].Chars.Count;

			// One less slot because the first entry's First becomes the main value of the
			// result, not part of the break list.
			int[] NewBreaks = new int[Length - 1]; //the first index we don't need
			int Cnt = 0;
			for (int i = 0; i < Cached ; i++)
				if (!IsGetter.SkipsGlyph(UndoPrimitives[ReadCallCount + i].Glyph,  Probability))
				{
					if (i > 0)
					{
						NewBreaks[Cnt] = UndoPrimitives[ReadCallCount + i].Chars.First;
						Cnt++;
					}

					int[] U = UndoPrimitives[ReadCallCount + i].Chars.Extra;
					if (U != null)
						for (int j = 0; j < U.Length; j++)
						{
							NewBreaks[Cnt] = U[j];
							Cnt++;
						}
				}

			return new TCodePoints(UndoPrimitives[ReadCallCount].Chars.First, NewBreaks);

		}

		internal void OnStepComplete()
		{
			// Must run before GetPosition or SetPosition, which index this array; it is sized to the
			// current Glyphs, so a later insertion leaves it stale.
			TheObject = new TGlyphPosition[Glyphs.Length];
		}

		internal TGlyphPosition GetPosition(int DownVotes)
		{
			return TheObject[Current + DownVotes];
		}

		internal void SetPosition(int IsGenericTask, TGlyphPosition Decorator)
		{
			TheObject[Current + IsGenericTask] = Decorator;
		}

		/// <summary>
		/// Walks backwards until an entry fails SkipsGlyph; returns false if the start of the
		/// run is reached first. IfMatchETag ends as the negative offset of that entry.
		/// </summary>
		public bool FindPrevious(TGdefTable Tokens, ushort Categories, out int IfMatchETag)
		{
			IfMatchETag = 0;
			do
			{
				IfMatchETag--;
				if (IsOutside(IfMatchETag))
					return false;
			}
			while (Tokens.SkipsGlyph(GetGlyph(IfMatchETag), Categories));

			return true;
		}

		/// <summary>
		/// Forward counterpart of FindPrevious; SomeBoolean ends as the positive offset of the first
		/// entry failing SkipsGlyph.
		/// </summary>
		public bool FindNext(TGdefTable Authors, ushort Dropped, out int SomeBoolean)
		{
			SomeBoolean = 0;
			do
			{
				SomeBoolean++;
				if (IsOutside(SomeBoolean))
					return false;
			}
			while (Authors.SkipsGlyph(GetGlyph(SomeBoolean), Dropped));

			return true;
		}
		#endregion

		private TGlyphPosition[] TheObject;

		private LeafList[] ModeRaw = null;
	}
}
