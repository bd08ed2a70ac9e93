using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// State machine that splits Khmer text into syllables and reorders them.
	/// </summary>
	internal class SessionTypes
	{
		#region Constants
		/// <summary>
		/// Each character property packs several parts. The low 16 bits (ClassMask) are the state
		/// table column. PositionMask covers bits 16 to 19, which hold the three position groups
		/// and PreBaseFlag. Single flag bits start at bit 24.
		/// </summary>
		private const ParserContext ZwjClass = (ParserContext)0x0B;
		private const ParserContext ZwnjClass = (ParserContext)0x04;
		private const ParserContext ClassMask = (ParserContext)0xFFFF;
		private const ParserContext CoengClass = (ParserContext)0x02;
		private const ParserContext TrmClass = (ParserContext)0x03;
		private const ParserContext PositionMask = (ParserContext)0x000F0000;
		private const ParserContext PositionGroup1 = (ParserContext)0x00010000;
		private const ParserContext PositionGroup2 = (ParserContext)0x00020000;
		private const ParserContext PositionGroup3 = (ParserContext)0x00040000;
		private const ParserContext PreBaseFlag = (ParserContext)0x00080000;
		private const ParserContext ShifterFlag = (ParserContext)0x01000000;
		private const ParserContext SplitVowelFlag = (ParserContext)0x02000000;
		private const ParserContext PreShiftFlag = (ParserContext)0x04000000;
		private const ParserContext RoFlag = (ParserContext)0x08000000;
		private const ParserContext SignFlag = (ParserContext)0x10000000;
		private const ParserContext RobatFlag = (ParserContext)0x20000000;
		#endregion

		#region Tables
		/// <summary>
		/// There is one entry for each code point from 0x1780 to 0x17DF, 96 in all, indexed by ch -
		/// 0x1780.
		/// </summary>
		private static readonly ParserContext[] CryptoSetup = new ParserContext[] //Khmer chars
		{
			/* 1780 */ ParserContext.GpmodiSize,
			/* 1781 */ ParserContext.GpmodiSize,
			/* 1782 */ ParserContext.GpmodiSize,
			/* 1783 */ ParserContext.TooFarForward,
			/* 1784 */ ParserContext.GpmodiSize,
			/* 1785 */ ParserContext.GpmodiSize,
			/* 1786 */ ParserContext.GpmodiSize,
			/* 1787 */ ParserContext.GpmodiSize,
			/* 1788 */ ParserContext.TooFarForward,
			/* 1789 */ ParserContext.GpmodiSize,
			/* 178A */ ParserContext.GpmodiSize,
			/* 178B */ ParserContext.GpmodiSize,
			/* 178C */ ParserContext.GpmodiSize,
			/* 178D */ ParserContext.TooFarForward,
			/* 178E */ ParserContext.GpmodiSize,
			/* 178F */ ParserContext.GpmodiSize,
			/* 1790 */ ParserContext.GpmodiSize,
			/* 1791 */ ParserContext.GpmodiSize,
			/* 1792 */ ParserContext.GpmodiSize,
			/* 1793 */ ParserContext.GpmodiSize,
			/* 1794 */ ParserContext.TooFarForward,
			/* 1795 */ ParserContext.GpmodiSize,
			/* 1796 */ ParserContext.GpmodiSize,
			/* 1797 */ ParserContext.GpmodiSize,
			/* 1798 */ ParserContext.GpmodiSize,
			/* 1799 */ ParserContext.TooFarForward,
			/* 179A */ ParserContext.Framer,
			/* 179B */ ParserContext.GpmodiSize,
			/* 179C */ ParserContext.GpmodiSize,
			/* 179D */ ParserContext.GpmodiSize,
			/* 179E */ ParserContext.TooFarForward,
			/* 179F */ ParserContext.TooFarForward,
			/* 17A0 */ ParserContext.GpmodiSize,
			/* 17A1 */ ParserContext.TooFarForward,
			/* 17A2 */ ParserContext.GpmodiSize,
			/* 17A3 */ ParserContext.GpmodiSize,
			/* 17A4 */ ParserContext.GpmodiSize,
			/* 17A5 */ ParserContext.GpmodiSize,
			/* 17A6 */ ParserContext.GpmodiSize,
			/* 17A7 */ ParserContext.GpmodiSize,
			/* 17A8 */ ParserContext.GpmodiSize,
			/* 17A9 */ ParserContext.GpmodiSize,
			/* 17AA */ ParserContext.GpmodiSize,
			/* 17AB */ ParserContext.GpmodiSize,
			/* 17AC */ ParserContext.GpmodiSize,
			/* 17AD */ ParserContext.GpmodiSize,
			/* 17AE */ ParserContext.GpmodiSize,
			/* 17AF */ ParserContext.GpmodiSize,
			/* 17B0 */ ParserContext.GpmodiSize,
			/* 17B1 */ ParserContext.GpmodiSize,
			/* 17B2 */ ParserContext.GpmodiSize,
			/* 17B3 */ ParserContext.GpmodiSize,
			/* 17B4 */ ParserContext.DisabledState,
			/* 17B5 */ ParserContext.DisabledState,
			/* 17B6 */ ParserContext.DisabledState,
			/* 17B7 */ ParserContext.PipelineHooks,
			/* 17B8 */ ParserContext.PipelineHooks,
			/* 17B9 */ ParserContext.PipelineHooks,
			/* 17BA */ ParserContext.PipelineHooks,
			/* 17BB */ ParserContext.YuiLoaderHttp,
			/* 17BC */ ParserContext.YuiLoaderHttp,
			/* 17BD */ ParserContext.YuiLoaderHttp,
			/* 17BE */ ParserContext.EXPLICIT,
			/* 17BF */ ParserContext.ShowHelpCmd,
			/* 17C0 */ ParserContext.ShowHelpCmd,
			/* 17C1 */ ParserContext.LongPrimitiveN,
			/* 17C2 */ ParserContext.LongPrimitiveN,
			/* 17C3 */ ParserContext.LongPrimitiveN,
			/* 17C4 */ ParserContext.ShowHelpCmd,
			/* 17C5 */ ParserContext.ShowHelpCmd,
			/* 17C6 */ ParserContext.MasterColumns,
			/* 17C7 */ ParserContext.SizeArguments,
			/* 17C8 */ ParserContext.SizeArguments,
			/* 17C9 */ ParserContext.Repositories,
			/* 17CA */ ParserContext.Repositories,
			/* 17CB */ ParserContext.MasterColumns,
			/* 17CC */ ParserContext.NegativeOne,
			/* 17CD */ ParserContext.MasterColumns,
			/* 17CE */ ParserContext.MasterColumns,
			/* 17CF */ ParserContext.MasterColumns,
			/* 17D0 */ ParserContext.MasterColumns,
			/* 17D1 */ ParserContext.MasterColumns,
			/* 17D2 */ ParserContext.StringField,
			/* 17D3 */ ParserContext.MasterColumns,
			/* 17D4 */ ParserContext.CommentRegex,
			/* 17D5 */ ParserContext.CommentRegex,
			/* 17D6 */ ParserContext.CommentRegex,
			/* 17D7 */ ParserContext.CommentRegex,
			/* 17D8 */ ParserContext.CommentRegex,
			/* 17D9 */ ParserContext.CommentRegex,
			/* 17DA */ ParserContext.CommentRegex,
			/* 17DB */ ParserContext.CommentRegex,
			/* 17DC */ ParserContext.CommentRegex,
			/* 17DD */ ParserContext.MasterColumns,
			/* 17DE */ ParserContext.CommentRegex,
			/* 17DF */ ParserContext.CommentRegex
		};

		#endregion

		#region State Tables

		/*
		 * Array indexed by [STATE][COLUMN]. A negative state means the syllable ends.
		 */
		private static readonly sbyte[][] SpacesRegex = new sbyte[][]
			{
			/* 0	*/	new sbyte[]{ 1,  2,  2,  2,   1,  1,  1,  6,   1,  1,  1,  2}, /* Beginning state */
			/* 1	*/	new sbyte[]{-1, -1, -1, -1,  -1, -1, -1, -1,  -1, -1, -1, -1},
			/* 2	*/	new sbyte[]{-1, -1, -1, -1,   3,  4,  5,  6,  16, 17,  1, -1},
			/* 3	*/	new sbyte[]{-1, -1, -1, -1,  -1,  4, -1, -1,  16, -1, -1, -1},
			/* 4	*/	new sbyte[]{-1, -1, -1, -1,  15, -1, -1,  6,  16, 17,  1, 14},
			/* 5	*/	new sbyte[]{-1, -1, -1, -1,  -1, -1, -1, -1,  20, -1,  1, -1},
			/* 6	*/	new sbyte[]{-1,  7,  8,  9,  -1, -1, -1, -1,  -1, -1, -1, -1},
			/* 7	*/	new sbyte[]{-1, -1, -1, -1,  12, 13, -1, 10,  16, 17,  1, 14},
			/* 8	*/	new sbyte[]{-1, -1, -1, -1,  12, 13, -1, 10,  16, 17,  1, 14},
			/* 9	*/	new sbyte[]{-1, -1, -1, -1,  12, 13, -1, 10,  16, 17,  1, 14},
			/* 10	*/	new sbyte[]{-1, 11, 11, 11,  -1, -1, -1, -1,  -1, -1, -1, -1},
			/* 11	*/	new sbyte[]{-1, -1, -1, -1,  15, -1, -1, -1,  16, 17,  1, 14},
			/* 12	*/	new sbyte[]{-1, -1, -1, -1,  -1, 13, -1, -1,  16, -1, -1, -1},
			/* 13	*/	new sbyte[]{-1, -1, -1, -1,  15, -1, -1, -1,  16, 17,  1, 14},
			/* 14	*/	new sbyte[]{-1, -1, -1, -1,  -1, -1, -1, -1,  16, -1, -1, -1},
			/* 15	*/	new sbyte[]{-1, -1, -1, -1,  -1, -1, -1, -1,  16, -1, -1, -1},
			/* 16	*/	new sbyte[]{-1, -1, -1, -1,  -1, -1, -1, -1,  -1, 17,  1, 18},
			/* 17	*/	new sbyte[]{-1, -1, -1, -1,  -1, -1, -1, -1,  -1, -1,  1, 18},
			/* 18	*/	new sbyte[]{-1, -1, -1, -1,  -1, -1, -1, 19,  -1, -1, -1, -1},
			/* 19	*/	new sbyte[]{-1,  1, -1,  1,  -1, -1, -1, -1,  -1, -1, -1, -1},
			/* 20	*/	new sbyte[]{-1, -1, -1, -1,  -1, -1, -1, -1,  -1, -1,  1, -1}
			};
		#endregion

		#region Public Functions
		/// <summary>
		/// Returns true if ch is a Khmer character.
		/// </summary>
		public static bool TestBsonInt32(char ch)
		{
			// This is the same inclusive range CryptoSetup covers, so a character passing this
			// test has a table entry.
			if (ch >= 0x1780 && ch <= 0x17DF)/* KHMER */
				return true;

			return false;
		}
		#endregion

		#region Private Functions

		/// <summary>
		/// Returns the character classification of ch
		/// </summary>
		private static ParserContext ClearInternal(char ch)
		{
			//Pre-processing before the KHmer processing machine!
			if (ch == '\u200d')//Instruction to the preprocessor -- ZWJ
				return ZwjClass;

			if (ch == '\u200c')//Instruction to the pre-processor -- ZWNJ
				return ZwnjClass;

			if (ch >= 0x1780 && ch <= 0x17DF)
				return CryptoSetup[ch - 0x1780];

			// Every character outside the Khmer block, apart from ZWJ and ZWNJ, gets this one
			// class.
			return ParserContext.CommentRegex;
		}

		/// <summary>
		/// Returns the index just past the syllable that starts at from, never past to. Row 0 of
		/// the table has no negative entry, so the first character is always taken, and when from
		/// &lt; to the result is at least from + 1.
		/// </summary>
		private static int Close3(string s, int from, int to, out bool PrevisPrec)
		{
			int pos = from;
			int state = 0;

			int retval = from;

			PrevisPrec = false;
			for (; retval < to; retval++)
			{
				// pos and retval always move together, so this is the character at retval.
				ParserContext cp = ClearInternal(s[pos]); 

				// PrevisPrec is set only from the first character: it is true when that class is
				// positive and has no ShifterFlag.
				if (retval == from)
					PrevisPrec = (cp > 0 && ((cp & ShifterFlag) == 0));

				// The low 16 bits select one of the 12 columns, so every class used must be from 0
				// to 11. For example, ZWJ is column 11: from state 0 it goes to state 2.
				state = SpacesRegex[state][((ushort)cp) & 0xFFFF];

				// A negative next state ends the syllable before the current character, which then
				// starts the next syllable.
				if (state < 0)
					break;

				pos++;
			}
			return retval;
		}

		private static bool ChooseNextTest(ref ConstSpec wx)
		{
			int j = 0;
			// The syllable is the range from Ptrmode up to, but not including, end, with MetaInfo
			// characters.
			int end = wx.DecimalCtorInt.Ptrmode + wx.DecimalCtorInt.MetaInfo;

			// There are 16 output slots: up to 13 syllable characters plus the characters inserted
			// in front.
			ushort[] Features = new ushort[16];
			byte[] Sensors = new byte[16];

			if (wx.DecimalCtorInt.MetaInfo > 13)
				return false;

			//Pre Parse
			int RoPos = -1;
			for (int i = wx.DecimalCtorInt.Ptrmode; i < end; i++)
			{
				ParserContext cp = ClearInternal(wx.Implementation[i]);

				// This loop stops at the first split vowel or pre-base character, so at most one
				// of them is moved to the front.
				if ((cp & SplitVowelFlag) != 0)
				{
					// A split vowel puts U+17C1 in front, and the vowel itself is still written
					// later in its place. For example, an unflagged consonant followed by a split
					// vowel becomes U+17C1, consonant, split vowel.
					Features[j] = 0x17C1;
					Sensors[j] = 2;
					j++;
					break;
				}

				if ((cp & PreBaseFlag) != 0)
				{
					Features[j] = wx.Implementation[i];
					Sensors[j] = 2;
					j++;
					break;
				}

				//A ro before a coeng
				if ((cp & RoFlag) != 0 && i + 1 < end)
				{
					// RoPos keeps the last ro followed by a CoengClass character found before the
					// loop stops.
					if ((ClearInternal(wx.Implementation[i + 1]) & ClassMask) == CoengClass)
						RoPos = i;
				}
			
			}
			
			if (RoPos > -1)
			{
				// The ro and coeng pair is written at the front as U+17D2 then U+179A, and the
				// original pair is skipped below.
				Features[j] = 0x17D2;
				Sensors[j] = 2;
				j++;
				Features[j] = 0x179A;
				Sensors[j] = 2;
				j++;
			}

			//Pre shift
			if ((ClearInternal(wx.Implementation[wx.DecimalCtorInt.Ptrmode]) & PreShiftFlag) != 0)
			{
				// When the first character has PreShiftFlag, U+25CC comes before everything that
				// follows.
				ushort ch = 0x25CC;
				Features[j] = ch;
				j++;
			}

			//normal processing
			for (int i = wx.DecimalCtorInt.Ptrmode; i < end; i++)
			{
				char ch = wx.Implementation[i];
				ParserContext cp = ClearInternal(ch);

				// Pre-base characters are never written in this pass. Any that were moved are
				// already in front from the first pass.
				if ((cp & PreBaseFlag) != 0) 
					continue;

				if (i == RoPos) //Remove the ro, instead it will come below the complete consonant.
				{
					// This skips both the ro and the CoengClass character after it, since the pair
					// was already written at the front.
					i++;
					continue;
				}

				byte sensor;
				// Only a single position group bit matches a case; no group, PreBaseFlag, or a mix
				// of bits goes to TestFile.
				switch (cp & PositionMask)
				{
					case PositionGroup1:
						sensor = 4;
						break;
					case PositionGroup2:
						sensor = 1;
						break;
					case PositionGroup3:
						sensor = 8;
						break;

					default:
						TestFile(wx, ref j, end, Features, Sensors,
							4, 8, ref i, ch, cp);
						continue;
				}
				Features[j] = ch;
				Sensors[j] = sensor;
				j++;
			}

			//Post Parse
			for (int i = 0; i < j; i++)
				wx.TooBusy.Append((char)Features[i]);
			// Features holds j entries, and only those are appended; the Sensors values are not
			// copied to the output.
			return true;
		}

		private static void TestFile(ConstSpec wx, ref int j, int end, ushort[] Features, byte[] Sensors,
			byte PrevAddressistrmPosB, byte GroupByAlias, ref int i, char ch, ParserContext cp)
		{
			// A ro with a next character writes both characters and skips the second one. Its
			// value is 4 when the next character is TrmClass, and 8 otherwise.
			if ((cp & RoFlag) != 0 && i + 1 < end)
			{
				byte TrmPos = (ClearInternal(wx.Implementation[i + 1]) & ClassMask) == TrmClass ?
					PrevAddressistrmPosB : GroupByAlias;

				Features[j] = ch;
				Sensors[j] = TrmPos;
				j++;
				i++;

				Features[j] = wx.Implementation[i];
				Sensors[j] = TrmPos;
				j++;
				return;
			}
			
			// For a sign there are four look-ahead patterns: a robat next, U+17B6 then U+17C6
			// next, a robat three ahead, or U+17B6 then U+17C6 three ahead. They differ from the
			// plain path only in the Sensors value they set.
			if ((cp & SignFlag) != 0 && i + 1 < end)
			{
				if ((ClearInternal(wx.Implementation[i + 1]) & RobatFlag) != 0)
				{
					Features[j] = ch;
					Sensors[j] = GroupByAlias;
					j++;
					return;
				}

				if (i + 2 < end && wx.Implementation[i + 1] == '\u17B6' && wx.Implementation[i + 2] == '\u17C6') 
				{
					Features[j] = ch;
					Sensors[j] = GroupByAlias;
					j++;
					return;
				}

				if (i + 3 < end && (ClearInternal(wx.Implementation[i + 3]) & RobatFlag) != 0) 
				{
					Features[j] = ch;
					Sensors[j] = GroupByAlias;
					j++;
					return;
				}

				if (i + 4 < end && wx.Implementation[i + 3] == '\u17B6' && wx.Implementation[i + 4] == '\u17C6') 
				{
					Features[j] = ch;
					Sensors[j] = GroupByAlias;
					j++;
					return;
				}
			}

			// The plain path writes the character and leaves its Sensors slot at 0.
			Features[j] = ch;
			j++;
		}

		private static bool DecompileType(ConstSpec bc) 
		{
			// ConstSpec is a class, so tmp and bc are the same object, and setting the range here
			// changes bc's range too.
			ConstSpec tmp = bc;  
			bool PrevsC;
			// Close3 is called twice for each syllable with the same arguments, once for the
			// length and once to step forward. It always moves at least one character, so the loop
			// ends.
			for (int i = bc.DecimalCtorInt.Ptrmode, end = bc.DecimalCtorInt.Ptrmode + bc.DecimalCtorInt.MetaInfo; i < end; i = Close3(bc.Implementation, i, end, out PrevsC))
			{
				tmp.DecimalCtorInt.Ptrmode = i;
				tmp.DecimalCtorInt.MetaInfo = Close3(bc.Implementation, i, end, out PrevsC) - i;

				// The first syllable that fails stops the loop; anything already in TooBusy is
				// dropped by NoStream.
				if (!ChooseNextTest(ref tmp))
					return false;
			}

			return true;
		}

		private static LeafVBClass[] NormalizeUri()
		{
			return new LeafVBClass[]{LeafVBClass.Dario, LeafVBClass.EqualityRole, LeafVBClass.ResetSubCount, LeafVBClass.Groups, LeafVBClass.GetterCache, LeafVBClass.IpDefault, LeafVBClass.Ordered, LeafVBClass.FnMode, LeafVBClass.ReceivingLock, LeafVBClass.OnCompleted, LeafVBClass.DeltaLineEnd, LeafVBClass.Indirect, LeafVBClass.VarsVar, LeafVBClass.AttributeInfo, LeafVBClass.NoCode, LeafVBClass.MergeFile};
		}

		private static LeafVBClass[] GenerateCode()
		{
			return new LeafVBClass[]{LeafVBClass.EventName, LeafVBClass.Visited, LeafVBClass.Faults, LeafVBClass.Category, LeafVBClass.PointerRole, LeafVBClass.NonAjax, LeafVBClass.HttpPath};
		}

		#endregion  

		#region Reordering

		/// <summary>
		/// Reorders a string of Khmer text
		/// </summary>
		internal static string NoStream(string WriteCount, out LeafVBClass[] BusyToolTip, out LeafVBClass[] TotalBytesSent)
		{
			BusyToolTip = null;
			TotalBytesSent = null;
			// The builder starts with the input's length as capacity, since insertions usually add
			// only a few characters.
			ConstSpec bc = new ConstSpec(WriteCount, new System.Text.StringBuilder(WriteCount.Length));
			// An empty string gives length 0, so no syllable is processed, the result is an empty
			// string, and both arrays are still set.
			bc.DecimalCtorInt.MetaInfo = WriteCount.Length;

			if (!DecompileType(bc))
				return WriteCount;

			// Both feature lists are set only on success; on failure both stay null.
			TotalBytesSent = NormalizeUri(); //Always.
			BusyToolTip = GenerateCode();

			return bc.TooBusy.ToString();
		}
		#endregion
	}
}
