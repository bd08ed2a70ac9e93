/*
 * Reorders Khmer text from canonical Unicode order into display order, one cluster at a time.
 * ResizeCanvas sets up an Int32JsonToken over the input and GetStatsValues walks it. Rotl32 finds
 * where each cluster ends by running a state machine over the character classes from ThenContains.
 * ActionData rebuilds each cluster, with TestLimit placing characters that need lookahead.
 * Clusters are appended in input order to one shared Successors builder, so the output is their
 * concatenation.
 */
using System;
using System.Text;
using FlexCel.Core;


namespace FlexCel.Pdf
{
	internal class WindowsNewLine
	{
		#region char types
		/// <summary>
		/// Holds the class of each character from U+1780 to U+17DF, sixteen per row, indexed by
		/// code point minus 0x1780. A class's low 16 bits select a column of cmdCreateTask; named
		/// flag values are tested with &amp;.
		/// </summary>
		private static readonly Seqable[] Details = new Seqable[] 
		{
			/* 1780 */ Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.OwnerTree, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.OwnerTree, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.OwnerTree, Seqable.TileSize, Seqable.TileSize, 
			/* 1790 */ Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.OwnerTree, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.OwnerTree, Seqable.UndoGroupDepth, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.OwnerTree, Seqable.OwnerTree, 
			/* 17A0 */ Seqable.TileSize, Seqable.OwnerTree, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, 
			/* 17B0 */ Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.TileSize, Seqable.SizeBuf, Seqable.SizeBuf, Seqable.SizeBuf, Seqable.MaxRadix, Seqable.MaxRadix, Seqable.MaxRadix, Seqable.MaxRadix, Seqable.OneTime, Seqable.OneTime, Seqable.OneTime, Seqable.RequestTokens, Seqable.LocaleEN, 
			/* 17C0 */ Seqable.LocaleEN, Seqable.ValueToString, Seqable.ValueToString, Seqable.ValueToString, Seqable.LocaleEN, Seqable.LocaleEN, Seqable.Culture, Seqable.PreviousPoint, Seqable.PreviousPoint, Seqable.RightBound, Seqable.RightBound, Seqable.Culture, Seqable.NumLineNumbers, Seqable.Culture, Seqable.Culture, Seqable.Culture, 
			/* 17D0 */ Seqable.Culture, Seqable.Culture, Seqable.NotInScriipt, Seqable.Culture, Seqable.CurrentOffset, Seqable.CurrentOffset, Seqable.CurrentOffset, Seqable.CurrentOffset, Seqable.CurrentOffset, Seqable.CurrentOffset, Seqable.CurrentOffset, Seqable.CurrentOffset, Seqable.CurrentOffset, Seqable.Culture, Seqable.CurrentOffset, Seqable.CurrentOffset
		};
		#endregion

		#region Action Table
		/// <summary>
		/// State-transition table for Rotl32. The row is the current state, the column is a
		/// character's class masked to its low 16 bits, and the entry is the next state, or -1 to
		/// end the cluster before that character. Every row has twelve columns, every non-negative
		/// entry is below the row count of 21, and row 0 has no -1, so a cluster always takes at
		/// least one character.
		/// </summary>
		private static readonly sbyte[][] cmdCreateTask = new sbyte[][]
		{
		new sbyte[] {   1,   2,   2,   2,   1,   1,   1,   6,   1,   1,   1,   2 }, //00
		new sbyte[] {  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1 }, //02
		new sbyte[] {  -1,  -1,  -1,  -1,   3,   4,   5,   6,  16,  17,   1,  -1 }, //04
		new sbyte[] {  -1,  -1,  -1,  -1,  -1,   4,  -1,  -1,  16,  -1,  -1,  -1 }, //06
		new sbyte[] {  -1,  -1,  -1,  -1,  15,  -1,  -1,   6,  16,  17,   1,  14 }, //08
		new sbyte[] {  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  20,  -1,   1,  -1 }, //10
		new sbyte[] {  -1,   7,   8,   9,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1 }, //12
		new sbyte[] {  -1,  -1,  -1,  -1,  12,  13,  -1,  10,  16,  17,   1,  14 }, //14
		new sbyte[] {  -1,  -1,  -1,  -1,  12,  13,  -1,  10,  16,  17,   1,  14 }, //16
		new sbyte[] {  -1,  -1,  -1,  -1,  12,  13,  -1,  10,  16,  17,   1,  14 }, //18
		new sbyte[] {  -1,  11,  11,  11,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1 }, //20
		new sbyte[] {  -1,  -1,  -1,  -1,  15,  -1,  -1,  -1,  16,  17,   1,  14 }, //22
		new sbyte[] {  -1,  -1,  -1,  -1,  -1,  13,  -1,  -1,  16,  -1,  -1,  -1 }, //24
		new sbyte[] {  -1,  -1,  -1,  -1,  15,  -1,  -1,  -1,  16,  17,   1,  14 }, //26
		new sbyte[] {  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  16,  -1,  -1,  -1 }, //28
		new sbyte[] {  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  16,  -1,  -1,  -1 }, //30
		new sbyte[] {  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  17,   1,  18 }, //32
		new sbyte[] {  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,   1,  18 }, //34
		new sbyte[] {  -1,  -1,  -1,  -1,  -1,  -1,  -1,  19,  -1,  -1,  -1,  -1 }, //36
		new sbyte[] {  -1,   1,  -1,   1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1 }, //38
		new sbyte[] {  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,  -1,   1,  -1 }, //40
		};
		#endregion

		#region Helpers
		private static Seqable ThenContains(char Updateable)
		{
			// Zero-width joiner and non-joiner get the fixed classes 11 and 4 even though they lie
			// outside the Khmer block. Every other character outside U+1780–U+17DF gets
			// CurrentOffset.
			if (Updateable == 0x200d) return (Seqable)11;
			if (Updateable == 0x200c) return (Seqable)4;
			if (Updateable < 0x1780 || Updateable > 0x17df) return Seqable.CurrentOffset;

			return Details[Updateable - 0x1780];
		}
		/// <summary>
		/// Runs the cmdCreateTask machine from HasSet, starting in state 0. It returns the index of
		/// the first character not in the cluster, or SuperClassMap if the cluster reaches the end.
		/// StartTime tells whether the first character's class is non-zero and lacks the FetchStmt
		/// flag.
		/// </summary>
		private static int Rotl32(string Unlucky, int HasSet, int SuperClassMap, out bool StartTime)
		{
			int HasBlankOldValue = HasSet;
			int CountJournal = 0;
			StartTime = false;
			int AliasColumn = HasSet;
			for (; AliasColumn < SuperClassMap; AliasColumn++)
			{
				Seqable NullCols = ThenContains(Unlucky[HasBlankOldValue]);
				if (AliasColumn == HasSet) StartTime = NullCols != 0 && ((NullCols & Seqable.FetchStmt) == 0);
				// Trace: a zero-width non-joiner has class 4, so state 0 goes to
				// cmdCreateTask[0][4] = 1. Row 1 is all -1, so the next character ends the cluster
				// and the non-joiner stands alone.
				CountJournal = cmdCreateTask[CountJournal][(int)(NullCols & ((Seqable)0xffff))];
				if (CountJournal < 0) break;
				HasBlankOldValue++;
			}
			return AliasColumn;
		}

		/// <summary>
		/// Rebuilds the cluster starting at Locations.XmlComment, Locations.OneMillis characters
		/// long, into ApplyStyle and appends it to Successors. It emits at most one pre-placed
		/// character first, then a Coeng plus Ro pair if one was found, then a dotted circle when
		/// the cluster opens with a DirectoryValue character, then the remaining characters in
		/// order. It returns true or throws.
		/// </summary>
		private static bool ActionData(ref Int32JsonToken Move)
		{
			int AddrOptions = 0;
			int swapNode = Move.Locations.XmlComment + Move.Locations.OneMillis;
			ushort[] ApplyStyle = new ushort[16];
			byte[] Container = new byte[16];
			// Longer clusters throw, which keeps the cluster's own characters plus the inserted
			// ones within the 16-slot buffers.
			if (Move.Locations.OneMillis > 13) throw new Exception("Invalid length in Khmer text");

			int RoPos = -1;
			for (int InCondition = Move.Locations.XmlComment; InCondition < swapNode; InCondition++)
			{
				Seqable LocalProfiles = ThenContains(Move.ClosesExprs[InCondition]);
				// The scan stops at the first CodmJoin or Trusted character, which emits 0x17C1 or
				// the character itself. Characters after that point are not checked for a Coeng
				// plus Ro pair.
				if ((LocalProfiles & Seqable.CodmJoin) != 0)
				{
					ApplyStyle[AddrOptions] = 0x17C1;
					Container[AddrOptions] = 2;
					AddrOptions++;
					break;
				}
				if ((LocalProfiles & Seqable.Trusted) != 0)
				{
					ApplyStyle[AddrOptions] = Move.ClosesExprs[InCondition];
					Container[AddrOptions] = 2;
					AddrOptions++;
					break;
				}

				if ((LocalProfiles & Seqable.Rejection) != 0)
				{
					// A Rejection character followed by one of class 2 marks a Coeng plus Ro pair.
					// If there are several, the last one before the scan stops is kept.
					if (InCondition + 1 < swapNode && (ThenContains(Move.ClosesExprs[InCondition + 1]) & (Seqable)0xffff) == (Seqable)2)
					{ //Ro
						RoPos = InCondition;
					}
				}
			}

			if (RoPos > -1)//Ro detected
			{//Coeng + Ro
				ApplyStyle[AddrOptions] = 0x17D2;
				Container[AddrOptions] = 2;
				AddrOptions++;

				ApplyStyle[AddrOptions] = 0x179A;
				Container[AddrOptions] = 2;
				AddrOptions++;
			}

			//----/ Start of Khmer /-----//
			if ((ThenContains(Move.ClosesExprs[Move.Locations.XmlComment]) & Seqable.DirectoryValue) != 0)
			{
				ushort DataFilters = (ushort)0x25CC; //Dotted Circle for non full independent characters.
				ApplyStyle[AddrOptions] = DataFilters;
				AddrOptions++;
			}

			//----/ Iterate all characters /------//
			for (int MaxBytes = Move.Locations.XmlComment; MaxBytes < swapNode; MaxBytes++)
			{
				char Snippet = Move.ClosesExprs[MaxBytes];
				Seqable ShouldSearch = ThenContains(Snippet);
				if ((ShouldSearch & Seqable.Trusted) != 0)
				{// Already added.
					//Do Nothing.
				}
				else if (MaxBytes == RoPos)
				{
					MaxBytes++; //Skip this coeng and the next Ro, as they were already added.
				}
				else
				{
					// The IsFluid bits choose placement: Detailed gets code 4, OpenTransaction 1
					// and Ignorable 8, each taking one slot. Anything else goes through TestLimit.
					Seqable ShouldCleanup = ShouldSearch & Seqable.IsFluid;
					if (ShouldCleanup == Seqable.Detailed)
					{//Left
						ApplyStyle[AddrOptions] = Snippet;
						Container[AddrOptions] = 4; //Left
						AddrOptions++;
						continue;
					}
					if (ShouldCleanup == Seqable.OpenTransaction)
					{
						ApplyStyle[AddrOptions] = Snippet;
						Container[AddrOptions] = 1;
						AddrOptions++;
						continue;
					}
					if (ShouldCleanup == Seqable.Ignorable)
					{
						ApplyStyle[AddrOptions] = Snippet;
						Container[AddrOptions] = 8;
						AddrOptions++;
						continue;
					}

					// 4 and 8 are the left and right codes TestLimit uses. It may advance MaxBytes
					// past a character it consumes as part of a pair.
					TestLimit(Move, ref AddrOptions, swapNode, ApplyStyle, Container, 4 /*Left*/, 8 /*Right*/, ref MaxBytes, Snippet, ShouldSearch);
				}
			}

			//------/ Store Result /------//
			for (int RawCommands = 0; RawCommands < AddrOptions; RawCommands++)
			{
				// Each cluster appends to the same Successors builder, so clusters come out in
				// input order.
				Move.Successors.Append((char)ApplyStyle[RawCommands]);
			}
			return true;
		}
		#region Helper functions
		/// <summary>
		/// Places one character, or a pair, into ByteColumn and Positions at index OldValue and
		/// advances OldValue. NewRecord is the character's index and boundType is the cluster end.
		/// A ClearRows character followed by a class-3 character takes Window for both characters,
		/// otherwise ServerIds, and consumes the follower. A HeaderOnly character takes ServerIds
		/// when one of the lookahead patterns below matches.
		/// </summary>
		private static void TestLimit(Int32JsonToken Segment, ref int OldValue, int boundType, ushort[] ByteColumn, byte[] Positions, byte Window, byte ServerIds, ref int NewRecord, char GroupVars, Seqable BelCodes)
		{
			// The NewRecord + 1 < boundType check keeps lookahead inside the cluster, so the last
			// character of a cluster always falls through to the default path.
			if ((BelCodes & Seqable.ClearRows) != 0 && NewRecord + 1 < boundType)
			{
				byte AppliedInheritance = ((ThenContains(Segment.ClosesExprs[NewRecord + 1]) & (Seqable)0xffff) == (Seqable)3) ? Window : ServerIds; //Create a completely left or completely right group. 
				ByteColumn[OldValue] = GroupVars;
				Positions[OldValue] = AppliedInheritance;
				OldValue++;
				NewRecord++; //Ignore next char,
				ByteColumn[OldValue] = Segment.ClosesExprs[NewRecord];
				Positions[OldValue] = AppliedInheritance;
				OldValue++;
				return;
			}
			
			#region Above
			else if ((BelCodes & Seqable.HeaderOnly) != 0 && NewRecord + 1 < boundType)
			{
				//ri
				if ((ThenContains(Segment.ClosesExprs[NewRecord + 1]) & Seqable.Attic) != 0)
				{
					ByteColumn[OldValue] = GroupVars;
					Positions[OldValue] = ServerIds;
					OldValue++;
					return;
				}

				//rr
				if (NewRecord + 2 < boundType && Segment.ClosesExprs[NewRecord + 1] == 0x179A && Segment.ClosesExprs[NewRecord + 2] == 0x17B6)
				{
					// Reached when the next two characters are U+179A then U+17B6.
					ByteColumn[OldValue] = GroupVars;
					Positions[OldValue] = ServerIds;
					OldValue++;
					return;
				}

				//ryy
				if (NewRecord + 3 < boundType && (ThenContains(Segment.ClosesExprs[NewRecord + 3]) & Seqable.Attic) != 0)
				{
					ByteColumn[OldValue] = GroupVars;
					Positions[OldValue] = ServerIds;
					OldValue++;
					return;
				}

				//rryy
				if (NewRecord + 4 < boundType && Segment.ClosesExprs[NewRecord + 3] == 0x179A && Segment.ClosesExprs[NewRecord + 4] == 0x17B6)
				{
					ByteColumn[OldValue] = GroupVars;
					Positions[OldValue] = ServerIds;
					OldValue++;
					return;
				}
			}
			#endregion

			//All other cases. Use default.
			ByteColumn[OldValue] = GroupVars;
			// The default path writes no position code, so this slot keeps the 0 of the fresh
			// Positions buffer.
			OldValue++;
		}
		#endregion

		/// <summary>
		///   Reorders each Khmer cluster of the text.
		/// </summary>
		/// <param name="CurrentPerson">Unicode text with Khmer characters in canonical order.</param>
		/// <returns>True if the text could be reordered.</returns>
		private static bool GetStatsValues(Int32JsonToken CurrentPerson)
		{
			Int32JsonToken Indenting = CurrentPerson;
			int GoBack = CurrentPerson.Locations.XmlComment;
			int ShowWarnings = CurrentPerson.Locations.XmlComment + CurrentPerson.Locations.OneMillis;
			bool AppMinutes; 
			// Splits the range into clusters with Rotl32 and hands each one to ActionData by
			// narrowing Indenting's Locations to that cluster. Rotl32 always takes at least one
			// character, so GoBack grows on every pass and the loop ends.
			while (GoBack < ShowWarnings) 
			{					
				int InsertPos = Rotl32(CurrentPerson.ClosesExprs, GoBack, ShowWarnings, out AppMinutes);
				Indenting.Locations.XmlComment = GoBack;
				Indenting.Locations.OneMillis = InsertPos - GoBack;
				if (!ActionData(ref Indenting)) return false;
				GoBack = InsertPos;
			}
			return true;
		}
		
		/// <summary>
		///   Converts Khmer text in canonical order to the order used for display.
		/// </summary>
		/// <param name="NewInfoPrompt">Unicode text with Khmer characters in canonical order.</param>
		/// <returns>Reordered Unicode text.</returns>
		internal static string ResizeCanvas(string NewInfoPrompt, out WeirdType[] OriginalName, out  WeirdType[] Reviews)
		{
			// Both outs start null and stay null when reordering fails, in which case the input is
			// returned unchanged.
			OriginalName = null;
			Reviews = null;


			Int32JsonToken CurrentPerson = new Int32JsonToken();
			CurrentPerson.ClosesExprs = NewInfoPrompt;
			CurrentPerson.Successors = new StringBuilder(NewInfoPrompt.Length);
			CurrentPerson.Locations.OneMillis = NewInfoPrompt.Length;

			if (!GetStatsValues(CurrentPerson))  return NewInfoPrompt;

			// On success, both outs receive new arrays of fixed lists, 16 and 7 entries long.
			Reviews = GetConverter();
			OriginalName = GetExtent1();

			return CurrentPerson.Successors.ToString();
		}

		private static WeirdType[] GetConverter()
		{
			return new WeirdType[]
				   {
					   WeirdType.NoAttributes,
					   WeirdType.Button2,
					   WeirdType.Connection,
					   WeirdType.ColumnBucket,
					   WeirdType.SafeSettlement,
					   WeirdType.ProjectWrite,
					   WeirdType.UsingString,
					   WeirdType.Methods,
					   WeirdType.NoAuth,
					   WeirdType.Signed,
					   WeirdType.TimezoneEvent,
					   WeirdType.CursorIds,
					   WeirdType.IsAspxSource,
					   WeirdType.WordStart,
					   WeirdType.NeverVertical,
					   WeirdType.Agent
				   };
		}

		private static WeirdType[] GetExtent1()
		{
		
				return new WeirdType[]
				   {
					   WeirdType.Attempt2,
					   WeirdType.RepeatPattern,
					   WeirdType.NamespaceName,
					   WeirdType.HourOfDay,
					   WeirdType.Fileid,
					   WeirdType.Controls,
					   WeirdType.WhereClause,
				   };
		}
		/// <summary>
		/// Returns true if Char is a Khmer Character.
		/// </summary>
		public static bool ResizeImage(char SmallInteger)
		{
			// This is the same U+1780–U+17DF range, 96 code points, that Details covers.
			if (SmallInteger >= 0x1780 && SmallInteger <= 0x17df) return true;
			return false;
		}

		#endregion


	}
}
