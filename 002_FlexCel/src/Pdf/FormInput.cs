/*
 * Reorders a Khmer string into display order before it is drawn. UnsafeCode wraps the text in an
 * AuthDialog, and ArrayToIList walks it one cluster at a time. For each cluster, WriteElements
 * feeds every character's class through the FieldName state table to find where the cluster ends.
 * OnChanged then rewrites the cluster: it moves PositionBefore and split-vowel marks and
 * coeng-plus-class-2 pairs to the front, adds a dotted circle when flagged, and hands other
 * unplaced characters to ResetNotebook. The AuthDialog carries the source, the current span and
 * the output builder that all these steps share, and ResumeAll classifies characters from the
 * IsFatalEnabled table.
 */
using System;
using System.Text;

namespace FlexCel.Pdf
{
	internal class FormInput
	{
		#region Khmer

		/// <summary>
		/// The low 16 bits of a class value are the column index into FieldName, so every class
		/// must stay below 12, the row width; ZWNJ maps to column 4 and ZWJ to column 11.
		/// </summary>
		private const GcStats ClassMask = (GcStats)0xffff;
		private const GcStats ZeroWidthNonJoinerClass = (GcStats)4;
		private const GcStats ZeroWidthJoinerClass = (GcStats)11;
		private const GcStats Consonant2Class = (GcStats)2;
		private const GcStats Consonant3Class = (GcStats)3;

		/// <summary>
		/// Bits 16 to 19 say where a mark is placed. OnChanged switches on the value masked with
		/// PositionMask, so a value with no position bit, or more than one, falls to the default
		/// branch.
		/// </summary>
		private const GcStats PositionAfter = (GcStats)0x10000;
		private const GcStats PositionAbove = (GcStats)0x20000;
		private const GcStats PositionBelow = (GcStats)0x40000;
		private const GcStats PositionBefore = (GcStats)0x80000;
		private const GcStats PositionMask = (GcStats)0xf0000;

		/// <summary>
		/// Flags from bit 24 up select special handling: DottedCircleFlag is read only for a
		/// cluster's first character, SplitVowelFlag and CoengFlag drive reordering, and
		/// ShifterFlag and AboveVowelFlag are tested together in ResetNotebook.
		/// </summary>
		private const GcStats ConsonantFlag = (GcStats)0x1000000;
		private const GcStats SplitVowelFlag = (GcStats)0x2000000;
		private const GcStats DottedCircleFlag = (GcStats)0x4000000;
		private const GcStats CoengFlag = (GcStats)0x8000000;
		private const GcStats ShifterFlag = (GcStats)0x10000000;
		private const GcStats AboveVowelFlag = (GcStats)0x20000000;

		/// <summary>
		/// Classifies one character. The two joiners get fixed classes, anything outside
		/// 0x1780–0x17df gets GcStats.OrderId, and the rest are read from IsFatalEnabled at offset
		/// ch - 0x1780, so 0x17df reads the last of its 96 entries.
		/// </summary>
		private static GcStats ResumeAll(char ch)
		{
			if (ch == 0x200d)
				return ZeroWidthJoinerClass;
			if (ch == 0x200c)
				return ZeroWidthNonJoinerClass;
			if (ch < 0x1780 || ch > 0x17df)
				return GcStats.OrderId;
			return IsFatalEnabled[ch - 0x1780];
		}

	/// <summary>
	/// Returns the index just past the cluster that starts at IntoKeyword, never beyond SymReader.
	/// Starting from state 0, each character's class column picks the next state from FieldName,
	/// and a negative state stops before that character. Row 0 has no negative entry, so at least
	/// one character is always consumed and the caller always advances. Example with class numbers:
	/// 1 takes state 0 to 2, 8 takes 2 to 16, 9 takes 16 to 17, 10 takes 17 to 1, and any next
	/// character meets the all -1 row 1 and ends the cluster.
	/// </summary>
	private static int WriteElements(String BirthDateRaw, int IntoKeyword, int SymReader, out bool BTreeMatches)
	{
		int i = IntoKeyword;
		int sa = 0;
		int k = IntoKeyword;
		BTreeMatches = false;
		for (; k < SymReader; k++)
		{
			GcStats cl = ResumeAll(BirthDateRaw[i]);
			if (k == IntoKeyword)
			{
				// BTreeMatches is decided by the first character alone: true when its full class
				// value is nonzero and lacks ConsonantFlag.
				BTreeMatches = (cl != 0) && ((cl & ConsonantFlag) == 0);
			}
			sa = FieldName[sa][(int)(cl & ClassMask)];
			if (sa < 0)
			{
				break;
			}
			i++;
		}
		return k;
	}

	/// <summary>
	/// Rewrites the span of ChunkDirty from Watchers.Populate for Yellow characters and appends the
	/// result to DateTimeNull. It works in two passes into 16-slot buffers: the first emits what
	/// must come first, and the second copies the rest in order, skipping what was already emitted.
	/// Beside each character, tempType holds a placement code of 1, 2, 4 or 8, or 0 when unset.
	/// </summary>
	private static bool OnChanged(ref AuthDialog UserValidator)
	{
		int isol = 0;
		int to = UserValidator.Watchers.Populate + UserValidator.Watchers.Yellow;
		ushort[] tempString = new ushort[16];
		byte[] tempType = new byte[16];
		// Clusters longer than 13 characters are rejected, since the fixed 16-slot buffers must
		// also hold the few characters the passes insert.
		if (UserValidator.Watchers.Yellow > 13) throw new Exception("Invalid length in Khmer text");
		// Becomes the index of the last coeng followed by a class-2 character seen before the
		// first pass stops.
		int skip = -1;
		for (int i = UserValidator.Watchers.Populate; i < to; i++)
		{
			GcStats cl = ResumeAll(UserValidator.ChunkDirty[i]);
			// A split vowel puts code point 0x17c1 first; the vowel itself is still copied by the
			// second pass unless it also has PositionBefore. The scan stops at the first split
			// vowel or PositionBefore character, so at most one leading character is emitted here.
			if ((cl & SplitVowelFlag) != 0)
			{
				tempString[isol] = 0x17c1;
				tempType[isol] = 0x2;
				isol++;
				break;
			}
			// A PositionBefore character is moved to the front here and skipped in the second
			// pass.
			if ((cl & PositionBefore) != 0)
			{
				tempString[isol] = UserValidator.ChunkDirty[i];
				tempType[isol] = 0x2;
				isol++;
				break;
			}
			if ((cl & CoengFlag) != 0 && i + 1 < to && (ResumeAll(UserValidator.ChunkDirty[i+1]) & ClassMask) == Consonant2Class)
			{
				skip = i;
			}
		}

		// The coeng pair found above is replaced at the front by code points 0x17d2 and 0x179a,
		// and the second pass drops the original two characters.
		if (skip > -1)
		{
			tempString[isol] = 0x17d2;
			tempType[isol] = 2;
			isol++;
			tempString[isol] = 0x179a;
			tempType[isol] = 2;
			isol++;
		}

		// A dotted circle goes after any moved characters when the cluster's first character has
		// DottedCircleFlag; its type slot stays 0.
		if ((ResumeAll(UserValidator.ChunkDirty[UserValidator.Watchers.Populate]) & DottedCircleFlag) != 0)
		{
            ushort dotedCircle = '◌';
			tempString[isol] = dotedCircle;
			isol++;
		}

		for (int i = UserValidator.Watchers.Populate; i < to; i++)
		{
			char ch = UserValidator.ChunkDirty[i];
			GcStats cl = ResumeAll(ch);
			if ((cl & PositionBefore) != 0)
			{
				continue;
			}
			// Advancing i here and again in the loop header drops both the coeng and its
			// consonant, which were already replaced at the front.
			if (i == skip)
			{
				i++;
				continue;
			}
			// A single position bit selects type 4, 1 or 8. Anything else goes to ResetNotebook,
			// with 4 as the code for a following class-3 consonant and 8 for the other typed
			// cases.
			switch (cl & PositionMask)
			{
				case PositionAfter:
					tempString[isol] = ch;
					tempType[isol] = 4;
					isol++;
					break;
				case PositionAbove:
					tempString[isol] = ch;
					tempType[isol] = 1;
					isol++;
					break;
				case PositionBelow:
					tempString[isol] = ch;
					tempType[isol] = 8;
					isol++;
					break;
				default:
                    ResetNotebook(UserValidator, ref isol, to, tempString, tempType, 0x4, 0x8, ref i, ch, cl);
					break;
			}
		}
		// Only the characters are appended; the type codes go no further.
		for (int i = 0; i < isol; i++)
		{
			UserValidator.DateTimeNull.Append((char)tempString[i]);
		}
		return true;
	}

	/// <summary>
	/// Emits one unplaced character, possibly consuming the next. A coeng that has a next character
	/// emits both, typed OutputStream when the next is class 3 and MarkerBrush otherwise, and
	/// advances Plugin so the caller's loop skips the consonant. A shifter is typed MarkerBrush
	/// when an above vowel sits at offset 1 or 3, or the pair 0x17b6, 0x17c6 sits at offsets 1–2 or
	/// 3–4. Any other character is emitted with type 0. Each check at offset n first tests Plugin +
	/// n &lt; HasCoordinates, so reads stay inside the span.
	/// </summary>
	private static void ResetNotebook(AuthDialog HasLoadError, ref int IsFromFile, int HasCoordinates, ushort[] Postcode, byte[] ListStore, byte OutputStream, byte MarkerBrush, ref int Plugin, char TestStream, GcStats CurrentChar)
	{
		if ((CurrentChar & CoengFlag) != 0 && (Plugin + 1) < HasCoordinates)
		{
			byte c = (ResumeAll(HasLoadError.ChunkDirty[Plugin + 1]) & ClassMask) == Consonant3Class ? OutputStream : MarkerBrush;
			Postcode[IsFromFile] = TestStream;
			ListStore[IsFromFile] = c;
			IsFromFile++;
			Plugin++;
			Postcode[IsFromFile] = HasLoadError.ChunkDirty[Plugin];
			ListStore[IsFromFile] = c;
			IsFromFile++;
			return;
		}
		if ((CurrentChar & ShifterFlag) != 0 && (Plugin + 1) < HasCoordinates)
		{
			if ((ResumeAll(HasLoadError.ChunkDirty[Plugin + 1]) & AboveVowelFlag) != 0)
			{
				Postcode[IsFromFile] = TestStream;
				ListStore[IsFromFile] = MarkerBrush;
				IsFromFile++;
				return;
			}
			if (((Plugin + 2) < HasCoordinates) && HasLoadError.ChunkDirty[Plugin + 1] == 0x17b6 && HasLoadError.ChunkDirty[Plugin + 2] == 0x17c6)
			{
				Postcode[IsFromFile] = TestStream;
				ListStore[IsFromFile] = MarkerBrush;
				IsFromFile++;
				return;
			}
			if (((Plugin + 3) < HasCoordinates) && (ResumeAll(HasLoadError.ChunkDirty[Plugin + 3]) & AboveVowelFlag) != 0)
			{
				Postcode[IsFromFile] = TestStream;
				ListStore[IsFromFile] = MarkerBrush;
				IsFromFile++;
				return;
			}
			if (((Plugin + 4) < HasCoordinates) && HasLoadError.ChunkDirty[Plugin + 3] == 0x17b6 && HasLoadError.ChunkDirty[Plugin + 4] == 0x17c6)
			{
				Postcode[IsFromFile] = TestStream;
				ListStore[IsFromFile] = MarkerBrush;
				IsFromFile++;
				return;
			}
		}
		Postcode[IsFromFile] = TestStream;
		IsFromFile++;
	}

	/// <summary>
	/// Splits the span into clusters and reorders each in turn. arrayItem is the same object as
	/// Operands, so narrowing Watchers to each cluster overwrites the caller's span; len is taken
	/// first, so the loop still ends at the original end. Returns false only if OnChanged does.
	/// </summary>
	private static bool ArrayToIList(AuthDialog Operands)
	{
		AuthDialog arrayItem = Operands;
		int join = Operands.Watchers.Populate;
		{
			int len = join + Operands.Watchers.Yellow;
			bool bidiMatchedState;
			for (; join < len; )
			{
				int next = WriteElements(Operands.ChunkDirty, join, len, out bidiMatchedState);
				arrayItem.Watchers.Populate = join;
				arrayItem.Watchers.Yellow = next - join;

				if (!OnChanged(ref arrayItem))
					return false;

				join = next;
			}
		}
		return true;
	}


	/// <summary>
	/// Returns SingleEntry in display order and hands back two fixed feature lists. If reordering
	/// fails, it returns the input unchanged and both lists stay null. Watchers.Populate is not
	/// set, so the scan starts at its default and covers Yellow, the full length; an empty string
	/// yields an empty result with both lists set.
	/// </summary>
	internal static string UnsafeCode(String SingleEntry, out SimpleJob1[] ReadingMode, out SimpleJob1[] SkillMode)
	{
	    ReadingMode = null; 
	    SkillMode = null;

	    AuthDialog digestArgs = new AuthDialog();
	    digestArgs.ChunkDirty = SingleEntry;
	    // Capacity is only a starting size; inserted characters can make the output longer than
	    // the input.
	    digestArgs.DateTimeNull = new StringBuilder(SingleEntry.Length);
	    digestArgs.Watchers.Yellow = SingleEntry.Length;
	    if (!ArrayToIList(digestArgs))
			return SingleEntry;

	    SkillMode = CheckIndices();
		ReadingMode = CheckRecords();

		return digestArgs.DateTimeNull.ToString();
	}

	/// <summary>
	/// Builds a new 16-entry array on each call, so a caller may change it without affecting later
	/// calls.
	/// </summary>
	private static SimpleJob1[] CheckIndices()
	{
		return new SimpleJob1[] { SimpleJob1.CommandConfig, SimpleJob1.ImageFileName, SimpleJob1.FoldManager, SimpleJob1.ToTest, SimpleJob1.Default, SimpleJob1.OPERATOR, SimpleJob1.InlineElement, SimpleJob1.ReloadTimer,
															SimpleJob1.AutoHideSize, SimpleJob1.Parmcount, SimpleJob1.CancelDelegate, SimpleJob1.TextBlock, SimpleJob1.FillProperty, SimpleJob1.Pipelines, SimpleJob1.Midpoints, SimpleJob1.OnlyNancy };
	}
	/// <summary>
	/// Builds a new 7-entry array on each call.
	/// </summary>
	private static SimpleJob1[] CheckRecords()
	{
		return new SimpleJob1[] { SimpleJob1.StateChanges, SimpleJob1.Accents, SimpleJob1.Vertical, SimpleJob1.DebugTypeCache, SimpleJob1.TokenManager, SimpleJob1.MockDbCommand, SimpleJob1.TargetExt };
	}

	/// <summary>
	/// State table for WriteElements, with 21 rows indexed by state and 12 columns indexed by
	/// class. Each entry is the next state, or -1 to end the cluster; row 1 is all -1, so reaching
	/// it closes the cluster after the current character.
	/// </summary>
	private static readonly sbyte[][] FieldName = new sbyte[][] {
new sbyte[]{1,2,2,2,1,1,1,6,1,1,1,2},		 //0
new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1},		 //1
new sbyte[]{-1,-1,-1,-1,3,4,5,6,16,17,1,-1},		 //2
new sbyte[]{-1,-1,-1,-1,-1,4,-1,-1,16,-1,-1,-1},		 //3
new sbyte[]{-1,-1,-1,-1,15,-1,-1,6,16,17,1,14},		 //4
new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,20,-1,1,-1},		 //5
new sbyte[]{-1,7,8,9,-1,-1,-1,-1,-1,-1,-1,-1},		 //6
new sbyte[]{-1,-1,-1,-1,12,13,-1,10,16,17,1,14},		 //7
new sbyte[]{-1,-1,-1,-1,12,13,-1,10,16,17,1,14},		 //8
new sbyte[]{-1,-1,-1,-1,12,13,-1,10,16,17,1,14},		 //9
new sbyte[]{-1,11,11,11,-1,-1,-1,-1,-1,-1,-1,-1},		 //10
new sbyte[]{-1,-1,-1,-1,15,-1,-1,-1,16,17,1,14},		 //11
new sbyte[]{-1,-1,-1,-1,-1,13,-1,-1,16,-1,-1,-1},		 //12
new sbyte[]{-1,-1,-1,-1,15,-1,-1,-1,16,17,1,14},		 //13
new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,16,-1,-1,-1},		 //14
new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,16,-1,-1,-1},		 //15
new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,-1,17,1,18},		 //16
new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,1,18},		 //17
new sbyte[]{-1,-1,-1,-1,-1,-1,-1,19,-1,-1,-1,-1},		 //18
new sbyte[]{-1,1,-1,1,-1,-1,-1,-1,-1,-1,-1,-1},		 //19
new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,1,-1}															};
/// <summary>
/// Class of each character from 0x1780 to 0x17df, 96 entries; the comment on each row gives the
/// code point of its first entry.
/// </summary>
private static readonly GcStats[] IsFatalEnabled = new GcStats[]{
GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , GcStats.ViewResolver  , GcStats.Lookup        , //1780
GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , GcStats.ViewResolver  , GcStats.Lookup        , //1785
GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , GcStats.ViewResolver  , GcStats.Lookup        , //178A
GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , //178F
GcStats.ViewResolver  , GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , //1794
GcStats.ViewResolver  , GcStats.SenderName    , GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , //1799
GcStats.ViewResolver  , GcStats.ViewResolver  , GcStats.Lookup        , GcStats.ViewResolver  , GcStats.Lookup        , //179E
GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , //17A3
GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , //17A8
GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , GcStats.Lookup        , //17AD
GcStats.Lookup        , GcStats.Lookup        , GcStats.MachineKeyImpl, GcStats.MachineKeyImpl, GcStats.MachineKeyImpl, //17B2
GcStats.Reader1       , GcStats.Reader1       , GcStats.Reader1       , GcStats.Reader1       , GcStats.NewBsonString , //17B7
GcStats.NewBsonString , GcStats.NewBsonString , GcStats.DatabaseName  , GcStats.CommandBusMock, GcStats.CommandBusMock, //17BC
GcStats.Options       , GcStats.Options       , GcStats.Options       , GcStats.CommandBusMock, GcStats.CommandBusMock, //17C1
GcStats.Verbatim      , GcStats.DocumentLine  , GcStats.DocumentLine  , GcStats.LuisAction    , GcStats.LuisAction    , //17C6
GcStats.Verbatim      , GcStats.Permission    , GcStats.Verbatim      , GcStats.Verbatim      , GcStats.Verbatim      , //17CB
GcStats.Verbatim      , GcStats.Verbatim      , GcStats.Ovlops        , GcStats.Verbatim      , GcStats.OrderId       , //17D0
GcStats.OrderId       , GcStats.OrderId       , GcStats.OrderId       , GcStats.OrderId       , GcStats.OrderId       , //17D5
GcStats.OrderId       , GcStats.OrderId       , GcStats.OrderId       , GcStats.Verbatim      , GcStats.OrderId       , //17DA
GcStats.OrderId };                                                                                                      //17DF
		#endregion


	/// <summary>
	/// True only for 0x1780–0x17df, the range IsFatalEnabled covers; the two joiners return false
	/// even though ResumeAll classifies them.
	/// </summary>
	public static bool MovePosition(Char UserMapper)
	{
		if ((UserMapper >= 0x1780) && (UserMapper <= 0x17df))
		{
			return true;
		}
		
		return false;
	}


	}

	/// <summary>
	/// Shared state for the shaping steps: ChunkDirty is the source text, Watchers holds the
	/// current span as start Populate and length Yellow, and DateTimeNull collects the output.
	/// </summary>
	internal class AuthDialog
	{
		public string ChunkDirty;
		internal EqualValidator Watchers;
        internal System.Text.StringBuilder DateTimeNull;
	}
}
