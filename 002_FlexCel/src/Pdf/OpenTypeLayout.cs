/*
 * Applies OpenType glyph substitution and positioning lookups to a glyph run. TGsubTable and
 * TGposTable take each feature tag the run asks for, find that feature's lookup indexes in their
 * feature list, and walk the run applying each lookup's subtables. At each position, the first
 * subtable that reports a match ends the work there. Subtables pick the current glyph through
 * coverage tables or class definitions and compare preceding and following glyphs, stepping over
 * those the GDEF table filters for the lookup flag. Contextual subtables recurse into further
 * lookups up to a fixed depth. The containers are sized by their count methods and then filled by
 * index, so every filling call must come after the matching size call.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Holds the lists that substitution and positioning both work from; derived tables read
	/// Features and Lookups.
	/// </summary>
	internal abstract class TLayoutTable
	{
		/// <summary>
		/// Script entries; GetTeam must size this before it is indexed.
		/// </summary>
		public ErrorDialog Scripts = new ErrorDialog();
		public TFeatureList Features = new TFeatureList();
		/// <summary>
		/// Addressed by the indexes stored in each feature; nested contextual lookups index the
		/// same list.
		/// </summary>
		public TLookupList Lookups = new TLookupList();	
	}

	internal class TGsubTable: TLayoutTable
	{

		/// <summary>
		/// Walks the run once for each lookup of each requested GSUB feature, taking features in
		/// listed order and then each feature's indexes in order, so each lookup sees the output of
		/// the earlier ones. A null or empty feature list leaves the run untouched.
		/// </summary>
		internal void Substitute(TGlyphRun HoistedThis, TGdefTable RBracketToken)
		{
			TFeatureTag[] Exists = HoistedThis.GsubFeatures;
			if (Exists == null || Exists.Length == 0) return;

			for (int i = 0; i < Exists.Length; i++)
			{
				// A tag that no feature in the list carries yields null and is skipped.
				ushort[] Instance = Features.GetLookups(Exists[i]);
				if (Instance == null) continue;
				for (int j = 0; j < Instance.Length; j++)
				{
					TLookup Current = Lookups[Instance[j]];
					// IsReverse is true only for lookup type 8, which is walked from the last
					// glyph to the first; every other type goes forward.
					if (Current.IsReverse(true))
					{
						HoistedThis.MoveLast();
						while (HoistedThis.NotBeforeStart())
						{

							for (int k = 0; k < Current.Subtables.Length; k++)
							{
								TLookupSubtable Matcher = Current.Subtables[k];
								if (Matcher == null) continue;
								// The first subtable that applies at this position ends the
								// search, so later subtables of the same lookup are not tried
								// there; nesting depth starts at 0.
								if (Matcher.ApplySubstitution(HoistedThis, Lookups, 0, RBracketToken, Current.LookupFlag)) break;
							}

							// Steps back one position whether or not a substitution happened.
							HoistedThis.MovePrevious();
						}
					}
					else
					{
						HoistedThis.MoveFirst();
						while (HoistedThis.NotAtEnd())
						{
							for (int k = 0; k < Current.Subtables.Length; k++)
							{
								TLookupSubtable Matcher = Current.Subtables[k];
								if (Matcher == null) continue;
								if (Matcher.ApplySubstitution(HoistedThis, Lookups, 0, RBracketToken, Current.LookupFlag)) break;
							}

							// Called once per position whatever the subtable changed, so how far
							// the cursor moves after a ligature or multiple substitution depends
							// on the run itself.
							HoistedThis.MoveNext();
						}

					}
				}
			}
		}
	}

	internal class TGposTable: TLayoutTable
	{

		/// <summary>
		/// Same walk as Substitute but only forward, since no positioning lookup is treated as
		/// reverse here; CanvasSize, MaximumValue and PropInt go to every subtable unchanged.
		/// </summary>
		internal void Position(TGlyphRun DialogName, int[] CanvasSize, int MaximumValue, TGdefTable PropInt)
		{
			TFeatureTag[] Exists = DialogName.GposFeatures;
			if (Exists == null || Exists.Length == 0) return;

			for (int i = 0; i < Exists.Length; i++)
			{
				ushort[] Instance = Features.GetLookups(Exists[i]);
				if (Instance == null) continue;
				for (int j = 0; j < Instance.Length; j++)
				{
					DialogName.MoveFirst();
					while (DialogName.NotAtEnd())
					{

						// Fetched again at each position, though it is the same object for a given
						// j.
						TLookup Current = Lookups[Instance[j]];
						for (int k = 0; k < Current.Subtables.Length; k++)
						{
							TLookupSubtable Matcher = Current.Subtables[k];
							if (Matcher == null) continue;
							if (Matcher.ApplyPositioning(DialogName, Lookups, 0, CanvasSize, MaximumValue, PropInt, Current.LookupFlag)) break;
						}

						DialogName.MoveNext();
					}

				}
			}
		}
	}

	/// <summary>
	/// Fixed-size array of TScript entries; GetTeam replaces any earlier contents with new empty
	/// objects.
	/// </summary>
	internal class ErrorDialog
	{
		TScript[] DockBarLeft;

		internal void GetTeam(int NeedLocation)
		{
			DockBarLeft = new TScript[NeedLocation];
			for (int i = 0; i < DockBarLeft.Length; i++)
				DockBarLeft[i] = new TScript();
		}

		/// <summary>
		/// Plain array indexing: an index outside the count set by GetTeam throws, and so does any
		/// call made before GetTeam.
		/// </summary>
		public TScript this[int IsDefType]
		{
			get
			{
				return DockBarLeft[IsDefType];
			}
		}

	}

	internal class TScript
	{
		/// <summary>
		/// Keeps the array reference as given; the array itself is not copied.
		/// </summary>
		internal void CreateLogger(ushort[] Libexec)
		{
			IsIndented = Libexec;
		}

		public uint NewParameter;
		internal ushort TheArguments;
		ushort[] IsIndented;

	}

	internal class TFeatureList
	{
		TFeature[] Features;

		/// <summary>
		/// Creates every TFeature up front, so the indexer returns a non-null object for each index
		/// below ReceiveCalls.
		/// </summary>
		internal void SetCount(int ReceiveCalls)
		{
			Features = new TFeature[ReceiveCalls];
			for (int i = 0; i < ReceiveCalls; i++)
				Features[i] = new TFeature();
		}

		/// <summary>
		/// Reports 0 before SetCount, which lets GetLookups run on a list that was never sized.
		/// </summary>
		public int Count
		{
			get
			{
				if (Features == null)
					return 0;
				return Features.Length;
			}
		}

		public TFeature this[int IsEverAssigned]
		{
			get
			{
				return Features[IsEverAssigned];
			}
		}

		/// <summary>
		/// Linear search comparing the tag's numeric value with each Tag. With duplicate tags the
		/// first feature wins, and a missing tag gives null rather than an empty array.
		/// </summary>
		public ushort[] GetLookups(TFeatureTag BaseDeleteTask)
		{
			for (int i = 0; i < Count; i++)
			{
				if (Features[i].Tag == (uint)BaseDeleteTask) return Features[i].LookupIndexes;
			}
			return null;
		}
	}

	internal class TFeature
	{

		internal void SetLookupIndexes(ushort[] CommitCalled)
		{
			LookupIndexes = CommitCalled;
		}

		internal uint Tag;
		internal ushort[] LookupIndexes;

	}

	internal class TLookupList
	{

		/// <summary>
		/// Every slot gets a new TLookup, so callers need only keep the index below Count.
		/// </summary>
		public void SetCount(int SpaPackage1)
		{
			Lookups = new TLookup[SpaPackage1];
			for (int i = 0; i < SpaPackage1; i++)
				Lookups[i] = new TLookup();
		}

		public int Count
		{
			get
			{
				if (Lookups == null)
					return 0;
				return Lookups.Length;
			}
		}

		public TLookup this[int ListItemValue]
		{
			get
			{
				return Lookups[ListItemValue];
			}
		}

		TLookup[] Lookups;
	}

	internal class TLookup
	{
		/// <summary>
		/// Slots start null and stay so until SetSubtable fills them; the apply loops pass over
		/// null entries.
		/// </summary>
		public void SetSubtableCount(int RegisterValue)
		{
			Subtables = new TLookupSubtable[RegisterValue];
		}

		public void SetSubtable(int Adjustments, TLookupSubtable ShowLines)
		{
			Subtables[Adjustments] = ShowLines;
		}

		/// <summary>
		/// True only when HandlerName is true and LookupType is 8; the GSUB caller passes true, so
		/// there the result depends on the type alone.
		/// </summary>
		public bool IsReverse(bool HandlerName)
		{
			return HandlerName && LookupType == 8;
		}

		internal ushort LookupType;
		/// <summary>
		/// Flag bits handed to TGdefTable.SkipsGlyph to ignore glyphs of certain classes while
		/// matching.
		/// </summary>
		internal ushort LookupFlag;
		internal TLookupSubtable[] Subtables;
	}

	internal abstract class TLookupSubtable
	{

		/// <summary>
		/// The base versions report no match, so a subtable that lacks an operation is passed over
		/// and the next subtable is tried.
		/// </summary>
		public virtual bool ApplySubstitution(TGlyphRun Evening, TLookupList Orientation, int Resident, TGdefTable RemoveAccessor, ushort BlockStack)
		{
			return false;
		}

		public virtual bool ApplyPositioning(TGlyphRun AddressLine, TLookupList AreaUrl, int CurrentSize, int[] TypeParsers, int IsNonVariant, TGdefTable HasEquals, ushort WhatsNearby)
		{
			return false;
		}

		/// <summary>
		/// Nesting level above which contextual subtables throw instead of applying more nested
		/// lookups.
		/// </summary>
		public const int MaxNesting = 100;
	}

	internal abstract class TCoverageSubtable : TLookupSubtable
	{
		/// <summary>
		/// Coverage of the glyphs accepted at the current position; a negative GetCoverageIndex
		/// result means the glyph is not covered.
		/// </summary>
		internal TCoverage Terminal;
	}

	internal class TSingleSubstFormat1 : TCoverageSubtable
	{

		/// <summary>
		/// Adds a fixed delta to the current glyph when it is covered. The sum is cast to ushort
		/// and wraps, so glyph 65535 with delta 2 becomes 1, while a negative delta lowers the id.
		/// </summary>
		public override bool ApplySubstitution(TGlyphRun BottomFrames, TLookupList RankCodeKey, int Distinct, TGdefTable IsDeferred, ushort HasCookies)
		{
			if (Terminal.GetCoverageIndex(BottomFrames.GetGlyph(0)) < 0) return false;
			BottomFrames.SetGlyph(0, (ushort)(BottomFrames.GetGlyph(0) + AllowedSchemes));
			return true;
		}

		public int AllowedSchemes;

	}

	internal class TSingleSubstFormat2 : TCoverageSubtable
	{
		int[] BuildRequest;

		/// <summary>
		/// Must run before RunEncodeTest; the array length limits which coverage indexes can match.
		/// </summary>
		internal void ShowLineMargin(int ShowMinButton)
		{
			BuildRequest = new int[ShowMinButton];
		}

		internal void RunEncodeTest(int MeetingLink, short ButtonWidget)
		{
			BuildRequest[MeetingLink] = ButtonWidget;
		}

		/// <summary>
		/// Uses the coverage index directly as the index of the replacement. An index past the
		/// array fails instead of throwing, and a negative short stored by RunEncodeTest turns into
		/// a large id through the ushort cast, so -1 gives 65535.
		/// </summary>
		public override bool ApplySubstitution(TGlyphRun MessageId, TLookupList CanInvoke, int Hotels, TGdefTable VerifyMD5, ushort ViewState)
		{
			int Coverage = Terminal.GetCoverageIndex(MessageId.GetGlyph(0));
			if (Coverage < 0 || Coverage >= BuildRequest.Length) return false;

			MessageId.SetGlyph(0, (ushort)BuildRequest[Coverage]);
			return true;
		}
	}

	internal class TMultipleSubst : TCoverageSubtable
	{
		ushort[][] Placeholder;

		internal void HasKeys(int UnsafeToken)
		{
			Placeholder = new ushort[UnsafeToken][];
		}

		internal void ParseRule(int IdentityInsert, ushort[] TestStreamName)
		{
			Placeholder[IdentityInsert] = TestStreamName;
		}

		/// <summary>
		/// Replaces the current glyph with the sequence stored for its coverage index, handing
		/// ReplaceGlyph the stored array itself.
		/// </summary>
		public override bool ApplySubstitution(TGlyphRun KindName, TLookupList SymbolStream, int EmailContent, TGdefTable UncheckedToken, ushort RuntimeValue)
		{
			int Coverage = Terminal.GetCoverageIndex(KindName.GetGlyph(0));
			if (Coverage < 0 || Coverage >= Placeholder.Length) return false;

			KindName.ReplaceGlyph(0, Placeholder[Coverage]);
			return true;
		}
	}

	/// <summary>
	/// One ligature candidate: IndexSize is the glyph that replaces the match, and TrampType lists
	/// the components expected after the first glyph.
	/// </summary>
	internal struct TLigature
	{
		public TLigature(ushort[] TokenValidator, ushort SpaWaxing)
		{
			IndexSize = SpaWaxing;
			TrampType = TokenValidator;
		}

		public ushort IndexSize;
		public ushort[] TrampType;

		/// <summary>
		/// Matches TrampType from offset Magenta onward, stepping over glyphs that AsBsonDateTime
		/// skips for the flag, and reports the span from the current glyph to the last matched one.
		/// The early IsOutside test rejects runs too short even without any skipping. Example:
		/// Magenta 1, two components and one skipped mark between them end with Start 3, so
		/// WhiteSpaceText is 3 - 1 + 2 = 4.
		/// </summary>
		internal bool SetPrinter(TGlyphRun ImageName, int Magenta, TGdefTable AsBsonDateTime, ushort OptionValue, out int WhiteSpaceText)
		{
			WhiteSpaceText = 0;
			if (ImageName.IsOutside(Magenta + TrampType.Length - 1))
				return false;
			int Matched = 0;
			int Start = Magenta - 1;
			while (Matched < TrampType.Length)
			{
				Start++;
				if (ImageName.IsOutside(Start))
					return false;

				ushort DirectoryOffset = ImageName.GetGlyph(Start);
				if (!AsBsonDateTime.SkipsGlyph(DirectoryOffset, OptionValue))
				{
					if (TrampType[Matched] != DirectoryOffset)
						return false;
					Matched++;
				}
			}

			// With Magenta 1 this counts the positions from the current glyph through Start,
			// skipped glyphs included.
			WhiteSpaceText = Start - Magenta + 2;
			return true;
		}
	}

	internal class TLigatureSubst : TCoverageSubtable
	{
		/// <summary>
		/// One array of candidate ligatures per coverage index, tried in stored order, so the first
		/// that matches wins.
		/// </summary>
		TLigature[][] ParamArray;

		internal void CreateStream(int IsProbingOnly)
		{
			ParamArray = new TLigature[IsProbingOnly][];
		}

		/// <summary>
		/// Each inner array must be sized here before CalculateSize fills its entries.
		/// </summary>
		internal void GetPermissions(int Prototype, int Responses)
		{
			ParamArray[Prototype] = new TLigature[Responses];
		}

		internal void CalculateSize(int NameList, int NumberReturned, ushort[] HotelTypes, ushort TimeMillis)
		{
			ParamArray[NameList][NumberReturned] = new TLigature(HotelTypes, TimeMillis);
		}

		public override bool ApplySubstitution(TGlyphRun Initializer, TLookupList Changing, int HasMarshalInfo, TGdefTable ApiVersion, ushort ToolToolBar)
		{
			int Coverage = Terminal.GetCoverageIndex(Initializer.GetGlyph(0));
			if (Coverage < 0 || Coverage >= ParamArray.Length) return false;
			TLigature[] Candidates = ParamArray[Coverage];

			for (int i = 0; i < Candidates.Length; i++)
			{
				int WSText;
				// Offset 1, because the covered first glyph is already matched and TrampType holds
				// only the remaining components.
				if (Candidates[i].SetPrinter(Initializer, 1, ApiVersion, ToolToolBar, out WSText))
				{
					// Passes the matched span, the component count including the first glyph, and
					// the ligature glyph; when glyphs were skipped, the span is larger than the
					// component count.
					Initializer.Ligate(0, WSText, Candidates[i].TrampType.Length + 1, Candidates[i].IndexSize, ApiVersion, ToolToolBar);
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// One chained context rule: DarkCyan is the input sequence after the first glyph, Completion
	/// the backtrack sequence read nearest first, Tests the lookahead, and JsonEncoded the lookups
	/// to run on a match.
	/// </summary>
	internal class UserCast
	{
		public ushort[] Completion;
		public ushort[] DarkCyan;
		public ushort[] Tests;
		public TLookupRecord[] JsonEncoded;

		/// <summary>
		/// Input matching runs forward from AllRules. Backtrack runs backward from AllRules - 2,
		/// which is the glyph before the current one when AllRules is 1, and lookahead continues
		/// after the last input glyph. Glyphs skipped for FirstSegment are stepped over in all
		/// three parts. With Markdown true, each glyph is turned into its class through that part's
		/// class definition before the comparison, and a missing definition fails the match.
		/// </summary>
		internal bool EmitOperator(TGlyphRun ArrayProperty, int AllRules, TClassDef Iterations, TClassDef VisualLineMode, TClassDef PersistIfNull, bool Markdown, TGdefTable AddedItems, ushort FirstSegment, out int BooleanValue)
		{

			BooleanValue = 0;
			if (ArrayProperty.IsOutside(AllRules + DarkCyan.Length - 1))
				return false;
			int Matched = 0;
			int Start = AllRules - 1;
			while (Matched < DarkCyan.Length)
			{
				Start++;
				if (ArrayProperty.IsOutside(Start))
					return false;

				ushort DirectoryOffset = ArrayProperty.GetGlyph(Start);

				if (!AddedItems.SkipsGlyph(DirectoryOffset, FirstSegment))
				{
					if (Markdown)
					{
						if (VisualLineMode == null) return false;
						DirectoryOffset = VisualLineMode.GetClass(DirectoryOffset);
					}

					if (DarkCyan[Matched] != DirectoryOffset)
						return false;
					Matched++;
				}
			}

			// A null backtrack array means no backtrack condition, and an empty one matches at
			// once.
			if (Completion != null)
			{
				Matched = 0;
				int BackPos = AllRules - 1;
				while (Matched < Completion.Length)
				{
					BackPos--;
					if (ArrayProperty.IsOutside(BackPos))
						return false;

					ushort DirectoryOffset = ArrayProperty.GetGlyph(BackPos);
					if (!AddedItems.SkipsGlyph(DirectoryOffset, FirstSegment))
					{
						if (Markdown)
						{
							if (Iterations == null) return false;
							DirectoryOffset = Iterations.GetClass(DirectoryOffset);
						}

						if (Completion[Matched] != DirectoryOffset)
							return false;
						Matched++;
					}
				}
			}

			if (Tests != null)
			{
				// Quick reject before the walk: the run must reach at least as far as the
				// lookahead would need with no skipping.
				int ContinueTagPos = AllRules + DarkCyan.Length + Tests.Length - 1;
				if (ArrayProperty.IsOutside(ContinueTagPos)) return false;

				// Lookahead starts right after the last matched input position, so glyphs skipped
				// inside the input are not read again.
				int StepCount = Start;
				Matched = 0;
				while (Matched < Tests.Length)
				{
					StepCount++;
					if (ArrayProperty.IsOutside(StepCount)) return false;

					ushort DirectoryOffset = ArrayProperty.GetGlyph(StepCount);
					if (!AddedItems.SkipsGlyph(DirectoryOffset, FirstSegment))
					{
						if (Markdown)
						{
							if (PersistIfNull == null) return false;
							DirectoryOffset = PersistIfNull.GetClass(DirectoryOffset);
						}

						if (Tests[Matched] != DirectoryOffset)
							return false;
						Matched++;
					}
				}
			}

			// Same span rule as ligatures: with AllRules 1, two input glyphs and no skips, Start
			// is 2 and the result is 3, covering the first glyph and both inputs. Backtrack and
			// lookahead glyphs are not counted.
			BooleanValue = Start - AllRules + 2;
			return true;
		}

	}

	/// <summary>
	/// Maps a glyph id to a class number; both formats return 0 for glyphs they do not list.
	/// </summary>
	internal abstract class TClassDef
	{
		internal abstract ushort GetClass(ushort JobDataMap);
	}

	internal class TClassDefFormat1 : TClassDef
	{
		internal ushort StartGlyph;
		internal ushort[] Classes;

		internal void SetGlyphCount(int FindCoffeeShop)
		{
			Classes = new ushort[FindCoffeeShop];
		}

		internal void SetClass(int Durable, ushort ExtraElements)
		{
			Classes[Durable] = ExtraElements;
		}

		internal override ushort GetClass(ushort Matchers)
		{
			// Glyphs below StartGlyph or past the array get class 0. Example: StartGlyph 10 with
			// three classes covers glyphs 10 to 12; glyph 12 reads Classes[2], while glyphs 9 and
			// 13 give 0.
			if (Matchers < StartGlyph || (Matchers - StartGlyph) >= Classes.Length)
				return 0;
			return Classes[Matchers - StartGlyph];
		}

	}

	internal struct TClassRange
	{
		public TClassRange(ushort StrokeShape, ushort SeatInfoId, ushort Decimal1)
		{
			StartGlyph = StrokeShape;
			EndGlyph = SeatInfoId;
			GlyphClass = Decimal1;
		}
		public ushort StartGlyph;
		public ushort EndGlyph;
		public ushort GlyphClass;

	}

	internal class TClassRangeComparer : IComparer<TClassRange>
	{
		public static TClassRangeComparer Instance = new TClassRangeComparer();

		/// <summary>
		/// Overlapping ranges compare as equal, so a one-glyph key matches the range that contains
		/// it. Binary search with this comparer needs Ranges sorted by glyph and free of overlaps.
		/// </summary>
		public int Compare(TClassRange IsEndOfStream, TClassRange TomorrowLower)
		{
			if (IsEndOfStream.EndGlyph < TomorrowLower.StartGlyph) return -1;
			if (TomorrowLower.EndGlyph < IsEndOfStream.StartGlyph) return 1;
			return 0;
		}
	}

	internal class TClassDefFormat2 : TClassDef
	{
		TClassRange[] Ranges;

		internal void SetRangeCount(int IsAutoClass)
		{
			Ranges = new TClassRange[IsAutoClass];
		}

		internal void SetRange(int StartDate, ushort DifferentProp, ushort Issuer, ushort StartDateTime)
		{
			Ranges[StartDate] = new TClassRange(DifferentProp, Issuer, StartDateTime);
		}

		/// <summary>
		/// Builds a one-glyph range and binary searches for the range holding it. Example: with
		/// ranges 5-9 and 20-30, glyph 25 finds index 1 and returns its class, while glyph 12 gives
		/// a negative index and class 0.
		/// </summary>
		internal override ushort GetClass(ushort SerializedType)
		{
			TClassRange Key = new TClassRange(SerializedType, SerializedType, 0);
			int Index = Array.BinarySearch<TClassRange>(Ranges, Key, TClassRangeComparer.Instance);
			if (Index < 0) return 0;

			return Ranges[Index].GlyphClass;
		}
	}

	internal class TContextSubtable : TCoverageSubtable
	{
		/// <summary>
		/// Runs each lookup record's lookup through ApplySubstitution at nesting level IsSharedKey
		/// + 1, after checking the level against MaxNesting. Records that point past the lookup
		/// list are ignored, and for each record only the first subtable that applies counts.
		/// </summary>
		protected void SetAlgorithmId(TLookupRecord[] RangeValidator, TGlyphRun NewRangeStop, TLookupList Column1, int IsSharedKey, int DefaultLocator, TGdefTable MetadataType)
		{
			// Stops runaway recursion once nested lookups go deeper than MaxNesting levels.
			if (IsSharedKey > TLookupSubtable.MaxNesting)
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);

			for (int i = 0; i < RangeValidator.Length; i++)
			{
				TLookupRecord Posible = RangeValidator[i];
				if (Posible.Recieved >= Column1.Count) continue;
				TLookup Commands = Column1[Posible.Recieved];

				for (int k = 0; k < Commands.Subtables.Length; k++)
				{
					TLookupSubtable Matcher = Commands.Subtables[k];
					if (Matcher == null) continue;
					// Recursion depth grows by one at each nested lookup, so it reaches the
					// MaxNesting check on the next call.
					if (Matcher.ApplySubstitution(NewRangeStop, Column1, IsSharedKey + 1, MetadataType, Commands.LookupFlag)) break;
				}
			}
		}

		/// <summary>
		/// Positioning counterpart of SetAlgorithmId; after the nested lookups it calls FindView on
		/// the run with CurrentExtents, the matched length.
		/// </summary>
		protected void AssertData
		(
									TLookupRecord[] MenuIcon, TGlyphRun ResizeWithGrip,
									TLookupList Devices, int MinimumValue,
									int CurrentExtents, int[] Deployments,
									int FinallyToken, TGdefTable AsGuid
		)
		{
			if (MinimumValue > TLookupSubtable.MaxNesting)
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);

			for (int i = 0; i < MenuIcon.Length; i++)
			{
				TLookupRecord Posible = MenuIcon[i];
				if (Posible.Recieved >= Devices.Count) continue;
				TLookup Commands = Devices[Posible.Recieved];

				for (int k = 0; k < Commands.Subtables.Length; k++)
				{
					TLookupSubtable Matcher = Commands.Subtables[k];
					if (Matcher == null) continue;
					if (Matcher.ApplyPositioning(ResizeWithGrip, Devices, MinimumValue + 1, Deployments, FinallyToken, AsGuid, Commands.LookupFlag)) break;
				}
			}

			// Runs once after all records, whether or not any nested lookup applied.
			ResizeWithGrip.FindView(CurrentExtents);
		}
	}

	internal class TContextRules : TContextSubtable
	{
		/// <summary>
		/// When true, rules compare glyph classes instead of glyph ids.
		/// </summary>
		readonly bool Aggregate;

		public TContextRules(bool ImExplicit)
		{
			Aggregate = ImExplicit;
		}

		/// <summary>
		/// Class definition for backtrack glyphs; the next two setters hold the input and lookahead
		/// definitions, in the order EmitOperator takes them.
		/// </summary>
		internal void PagingStep(TClassDef RegistrantName)
		{
			Localizer = RegistrantName;
		}

		internal void WrapperRefTest(TClassDef LastExpr)
		{
			HitCount = LastExpr;
		}

		internal void EnumProcesses(TClassDef NullableDate)
		{
			GuardFail = NullableDate;
		}

		/// <summary>
		/// Sizes the array of rule sets; Because then sizes each set and CollapseText fills each
		/// rule, in that order.
		/// </summary>
		internal void TestClose(int NewAction)
		{
			Participants = new UserCast[NewAction][];
		}

		internal void Because(int OutputCache, int DisplayFlags)
		{
			Participants[OutputCache] = new UserCast[DisplayFlags];
		}

		internal void CollapseText(int AllSchedulers, int PreviousPage, ushort[] RouteParam, ushort[] IntProperty3, ushort[] RuleType, TLookupRecord[] SelectLambda)
		{
			Participants[AllSchedulers][PreviousPage] = new UserCast();
			Participants[AllSchedulers][PreviousPage].Completion = RouteParam;
			Participants[AllSchedulers][PreviousPage].DarkCyan = IntProperty3;
			Participants[AllSchedulers][PreviousPage].Tests = RuleType;
			Participants[AllSchedulers][PreviousPage].JsonEncoded = SelectLambda;
		}

		/// <summary>
		/// Picks the rule set for the current glyph and tries its rules in order; on the first
		/// match it runs that rule's lookups and passes the matched span on to SetAlgorithmId.
		/// </summary>
		public override bool ApplySubstitution(TGlyphRun OnlyFor, TLookupList Ordered, int OffLabel, TGdefTable TestMember, ushort LoginCommand)
		{
			int i;
			if (!FullDelegate(OnlyFor, out i)) return false;
			UserCast[] Candidates = Participants[i];

			for (int j = 0; j < Candidates.Length; j++)
			{
				int BalanceWS;
				if (Candidates[j].EmitOperator(OnlyFor, 1, Localizer, HitCount, GuardFail, Aggregate, TestMember, LoginCommand, out BalanceWS))
				{
					SetAlgorithmId(Candidates[j].JsonEncoded, OnlyFor, Ordered, OffLabel, BalanceWS, TestMember);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same rule selection as ApplySubstitution, with AssertData running the positioning
		/// lookups.
		/// </summary>
		public override bool ApplyPositioning(TGlyphRun Postal, TLookupList OtherValue, int ColumnName, int[] CollectionType, int FolderSize, TGdefTable IsXrds, ushort Forward)
		{
			int Index;
			if (!FullDelegate(Postal, out Index)) return false;
			UserCast[] Candidates = Participants[Index];

			for (int i = 0; i < Candidates.Length; i++)
			{
				int BalanceWhiteSpace;

				if (Candidates[i].EmitOperator(Postal, 1, Localizer, HitCount, GuardFail, Aggregate, IsXrds, Forward, out BalanceWhiteSpace))
				{
					AssertData(Candidates[i].JsonEncoded, Postal,
									OtherValue, ColumnName,
									BalanceWhiteSpace, CollectionType,
									FolderSize, IsXrds);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The glyph must be covered. When HitCount is set, the index becomes the glyph's class
		/// rather than its coverage index, so class 0 picks the first rule set. Any result not
		/// below Participants.Length fails.
		/// </summary>
		private bool FullDelegate(TGlyphRun NoInlining, out int Object2)
		{
			Object2 = Terminal.GetCoverageIndex(NoInlining.GetGlyph(0));
			if (Object2 < 0) return false;

			if (HitCount != null)
				Object2 = HitCount.GetClass(NoInlining.GetGlyph(0));

			if (Object2 < 0 || Object2 >= Participants.Length) return false;
			return true;
		}

		TClassDef Localizer;
		TClassDef HitCount;
		TClassDef GuardFail;
		UserCast[][] Participants;

	}

	internal class TCoverageContextRule : TContextSubtable
	{
		/// <summary>
		/// One coverage per backtrack glyph, nearest first; Hseparator2 holds the input coverages
		/// starting with the current glyph, and FileSearch the lookahead.
		/// </summary>
		TCoverage[] Commit;
		TCoverage[] Hseparator2;
		TCoverage[] FileSearch;
		TLookupRecord[] CurrentResult;

		internal void TerminatePacks(int ExplicitWidth)
		{
			Commit = new TCoverage[ExplicitWidth];
		}

		internal void DoTiming(int ValueAsInt)
		{
			Hseparator2 = new TCoverage[ValueAsInt];
		}

		internal void IsEmpty(int DataWorkQ)
		{
			FileSearch = new TCoverage[DataWorkQ];
		}

		internal void AssertMentions(int OpenIdChannel, TCoverage Briefcase)
		{
			Commit[OpenIdChannel] = Briefcase;
		}

		internal void Acquire(int BirthDay, TCoverage CanonicalID)
		{
			Hseparator2[BirthDay] = CanonicalID;
		}

		internal void NestedLambda2(int IsPaused, TCoverage HasOperators)
		{
			FileSearch[IsPaused] = HasOperators;
		}

		internal void AddActionFor(int IsDefaultPort)
		{
			CurrentResult = new TLookupRecord[IsDefaultPort];
		}

		internal void OnInlineType(int AsDouble, TLookupRecord Median)
		{
			CurrentResult[AsDouble] = Median;
		}

		/// <summary>
		/// This format never consults Terminal; the first input coverage tests the current glyph
		/// instead. LastPos + 1 is the matched length, so two inputs with no skips give LastPos 1
		/// and length 2.
		/// </summary>
		public override bool ApplySubstitution(TGlyphRun LocalInfo, TLookupList Int32Value, int SystemTitle, TGdefTable Fullscreen, ushort MemberContext)
		{
			int LastPos;
			if (!UnclosedString(LocalInfo, Fullscreen, MemberContext, out LastPos)) return false;
			SetAlgorithmId(CurrentResult, LocalInfo, Int32Value, SystemTitle, LastPos + 1, Fullscreen);
			return true;
		}

		public override bool ApplyPositioning(TGlyphRun Locals, TLookupList IsEnum, int ResultPath, int[] HistorySize, int IsListening, TGdefTable ShouldBeMapped, ushort ColumnTemplate)
		{
			int LastPos;
			if (!UnclosedString(Locals, ShouldBeMapped, ColumnTemplate, out LastPos)) return false;
			AssertData(CurrentResult, Locals, IsEnum, ResultPath, LastPos + 1, HistorySize, IsListening, ShouldBeMapped);
			return true;
		}

		/// <summary>
		/// BrokerID ends at the last matched input position, or stays -1 when there are no input
		/// coverages. Backtrack reads positions -1, -2 and so on, and lookahead continues after
		/// BrokerID. Glyphs skipped for CanUndo are stepped over, and even the glyph at position 0
		/// can be skipped.
		/// </summary>
		bool UnclosedString(TGlyphRun AppDomains, TGdefTable OperationState, ushort CanUndo, out int BrokerID)
		{
			BrokerID = -1;

			int Matched = 0;
			while (Matched < Hseparator2.Length)
			{
				BrokerID++;
				if (AppDomains.IsOutside(BrokerID))
					return false;

				ushort Glyph = AppDomains.GetGlyph(BrokerID);
				if (!OperationState.SkipsGlyph(Glyph, CanUndo))
				{
					if (Hseparator2[Matched].GetCoverageIndex(Glyph) < 0)
						return false;
					Matched++;
				}
			}

			if (Commit != null)
			{
				int IndP = 0;
				Matched = 0;
				while (Matched < Commit.Length)
				{
					IndP--;
					if (AppDomains.IsOutside(IndP))
						return false;

					ushort Glyph = AppDomains.GetGlyph(IndP);
					if (!OperationState.SkipsGlyph(Glyph, CanUndo))
					{
						if (Commit[Matched].GetCoverageIndex(Glyph) < 0)
							return false;
						Matched++;
					}
				}
			}

			if (FileSearch != null)
			{
				int Start = BrokerID;
				Matched = 0;
				while (Matched < FileSearch.Length)
				{
					Start++;
					if (AppDomains.IsOutside(Start))
						return false;

					ushort Glyph = AppDomains.GetGlyph(Start);
					if (!OperationState.SkipsGlyph(Glyph, CanUndo))
					{
						if (FileSearch[Matched].GetCoverageIndex(Glyph) < 0)
							return false;
						Matched++;
					}
				}
			}

			return true;
		}


	}

	/// <summary>
	/// Reverse chaining single substitution: the current glyph must be covered, and the backtrack
	/// and lookahead coverages must match around it; then it is replaced by the glyph stored for
	/// its coverage index.
	/// </summary>
	internal class TReverseChainSubst : TCoverageSubtable
	{
		TCoverage[] Signaler;
		TCoverage[] StringInequal;
		ushort[] NewProxy;

		internal void HasChanges(int Severity)
		{
			Signaler = new TCoverage[Severity];
		}

		internal void RequestRestart(int OtherSub)
		{
			StringInequal = new TCoverage[OtherSub];
		}

		internal void EvaluateAs(int IsBoundary, TCoverage SerializeJson)
		{
			Signaler[IsBoundary] = SerializeJson;
		}

		internal void ShowLocalFile(int CartSuppliers, TCoverage QuotedName)
		{
			StringInequal[CartSuppliers] = QuotedName;
		}

		internal void Ruleset(int HasVariables)
		{
			NewProxy = new ushort[HasVariables];
		}

		internal void GroupContains(int SomeValuefff, ushort StateUrl)
		{
			NewProxy[SomeValuefff] = StateUrl;
		}

		public override bool ApplySubstitution(TGlyphRun ToDoSynonym, TLookupList RequestID, int FastDecode, TGdefTable KeysPerIndex, ushort PropertyKeys)
		{
			int Coverage = Terminal.GetCoverageIndex(ToDoSynonym.GetGlyph(0));
			// A coverage index past the substitute array fails rather than throwing.
			if (Coverage < 0 || Coverage >= NewProxy.Length) return false;
			if (!Except(ToDoSynonym, KeysPerIndex, PropertyKeys)) return false;

			ushort Substitute = NewProxy[Coverage];
			ToDoSynonym.SetGlyph(0, Substitute);
			return true;
		}

		/// <summary>
		/// Backtrack reads positions -1, -2 and so on, and lookahead reads positions 1, 2 and so
		/// on, stepping over glyphs skipped for IsLast; a null array means no condition.
		/// </summary>
		private bool Except(TGlyphRun FavoriteSites, TGdefTable FontWeight, ushort IsLast)
		{

			if (Signaler != null)
			{
				int indP = 0;
				int Matched = 0;
				while (Matched < Signaler.Length)
				{
					indP--;
					if (FavoriteSites.IsOutside(indP))
						return false;

					ushort Glyph = FavoriteSites.GetGlyph(indP);
					if (!FontWeight.SkipsGlyph(Glyph, IsLast))
					{
						if (Signaler[Matched].GetCoverageIndex(Glyph) < 0)
							return false;
						Matched++;
					}
				}
			}

			if (StringInequal != null)
			{
				int Start = 0;
				int Matched = 0;
				while (Matched < StringInequal.Length)
				{
					Start++;
					if (FavoriteSites.IsOutside(Start))
						return false;

					ushort Glyph = FavoriteSites.GetGlyph(Start);
					if (!FontWeight.SkipsGlyph(Glyph, IsLast))
					{
						if (StringInequal[Matched].GetCoverageIndex(Glyph) < 0)
							return false;
						Matched++;
					}
				}
			}

			return true;
		}
	}

	/// <summary>
	/// Adjustments gathered per glyph; the Has properties tell whether any offset or advance is
	/// nonzero.
	/// </summary>
	internal struct TGlyphPosition
	{
		internal double XOffset;
		internal double YOffset;

		internal double XAdvance;
		internal double YAdvance;

		public bool HasOffset { get { return XOffset != 0d || YOffset != 0d; } }
		public bool HasAdvance { get { return XAdvance != 0d || YAdvance != 0d; } }
	}

	internal struct TValueRecord
	{
		internal TValueFormat Format;
		internal short XPlacement;
		internal short YPlacement;
		internal short XAdvance;
		internal short YAdvance;

		public bool HasXPlacement { get { return (Format & TValueFormat.XPlacement) != 0; } }
		public bool HasYPlacement { get { return (Format & TValueFormat.YPlacement) != 0; } }
		public bool HasXAdvance { get { return (Format & TValueFormat.XAdvance) != 0; } }
		public bool HasYAdvance { get { return (Format & TValueFormat.YAdvance) != 0; } }

		/// <summary>
		/// Two bytes for each flag set among the low eight bits. Example: a format with bits 0 and
		/// 2 set has size 4.
		/// </summary>
		internal static int GetSize(TValueFormat DownloadPath)
		{
			int Result = 0;
			uint indP = 1;
			for (int i = 0; i < 8; i++)
			{
				if ((DownloadPath & (TValueFormat)indP) != 0)
					Result += 2;
				indP <<= 1;
			}
			return Result;
		}

		/// <summary>
		/// TGlyphPosition is a struct, so the copy from GetPosition must be written back with
		/// SetPosition; an empty format returns before writing anything. Each field present in
		/// Format is added to whatever earlier lookups left there.
		/// </summary>
		internal void ApplyTo(TGlyphRun ShowBaseTypes, int Modifiers)
		{
			TGlyphPosition Point = ShowBaseTypes.GetPosition(Modifiers);

			if ((int)Format == 0) return;
			if (HasXPlacement) Point.XOffset += XPlacement;
			if (HasYPlacement) Point.YOffset += YPlacement;
			if (HasXAdvance) Point.XAdvance += XAdvance;
			if (HasYAdvance) Point.YAdvance += YAdvance;
			ShowBaseTypes.SetPosition(Modifiers, Point);
		}

	}
}
