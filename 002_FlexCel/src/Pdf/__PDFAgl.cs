/*
 * Reorders Khmer text cluster by cluster. ReadResolution wraps the string in a GotoRemoval, and
 * HybridGcd walks it with LongSize, a table-driven state machine that finds where each cluster
 * ends. GetIdentifier rewrites each cluster into the shared StringBuilder: a split or pre-base
 * vowel first, then a coeng pair, an optional dotted circle, and the remaining characters in
 * order. Wildcards supplies each character's type: its low 16 bits pick a column of the state
 * table, and its high bits mark position and special roles. On success two fixed Section lists are
 * also returned.
 */
using System;

namespace FlexCel.Pdf
{
	internal class EdgeSide
	{
		#region Tables

		/// <summary>
		/// Per-character class and flag values for code points from 0x1780, indexed by code point
		/// minus 0x1780.
		/// </summary>
		private static readonly CalendarSkill[] HeaderBytes = {
			CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.IdName,CalendarSkill.RecursionLimit,
			CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.IdName,CalendarSkill.RecursionLimit,
			CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.IdName,CalendarSkill.RecursionLimit,
			CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,
			CalendarSkill.IdName,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,

			CalendarSkill.IdName,CalendarSkill.Balanced,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,
			CalendarSkill.IdName,CalendarSkill.IdName,CalendarSkill.RecursionLimit,CalendarSkill.IdName,CalendarSkill.RecursionLimit,
			CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,
			CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,
			CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,
			CalendarSkill.RecursionLimit,CalendarSkill.RecursionLimit,CalendarSkill.SYNCHRONIZE,CalendarSkill.SYNCHRONIZE,CalendarSkill.SYNCHRONIZE,
			CalendarSkill.ParentAssembly,CalendarSkill.ParentAssembly,CalendarSkill.ParentAssembly,CalendarSkill.ParentAssembly,CalendarSkill.PreJitGrant,

			CalendarSkill.PreJitGrant,CalendarSkill.PreJitGrant,CalendarSkill.RemoveFirst,CalendarSkill.CancelDenied,CalendarSkill.CancelDenied,
			CalendarSkill.FromPosition,CalendarSkill.FromPosition,CalendarSkill.FromPosition,CalendarSkill.CancelDenied,CalendarSkill.CancelDenied,
			CalendarSkill.FoldingManager,CalendarSkill.Running,CalendarSkill.Running,CalendarSkill.Prepare4,CalendarSkill.Prepare4,
			CalendarSkill.FoldingManager,CalendarSkill.ProjectImports,CalendarSkill.FoldingManager,CalendarSkill.FoldingManager,CalendarSkill.FoldingManager,
			CalendarSkill.FoldingManager,CalendarSkill.FoldingManager,CalendarSkill.SWButton,CalendarSkill.FoldingManager,CalendarSkill.Linked,
			CalendarSkill.Linked,CalendarSkill.Linked,CalendarSkill.Linked,CalendarSkill.Linked,CalendarSkill.Linked,
			CalendarSkill.Linked,CalendarSkill.Linked,CalendarSkill.Linked,CalendarSkill.FoldingManager,CalendarSkill.Linked,
			CalendarSkill.Linked
		};

		/// <summary>
		/// Cluster state machine: the row is the current state, the column is the character class,
		/// and the entry is the next state, with -1 ending the cluster. Row 0 has no -1, so a
		/// cluster always takes at least its first character. Example: from state 0 a class-7
		/// character moves to state 6, where only classes 1 to 3 continue (to 7, 8 or 9); any other
		/// next character closes a one-character cluster.
		/// </summary>
		private static readonly sbyte[][] Completion = {
			new sbyte[]{1,2,2,2,1, 1,1,6,1,1, 1,2}, new sbyte[]{-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1}, new sbyte[]{-1,-1,-1,-1,3, 4,5,6,16,17, 1,-1}, new sbyte[]{-1,-1,-1,-1,-1, 4,-1,-1,16,-1, -1,-1}, new sbyte[]{-1,-1,-1,-1,15, -1,-1,6,16,17, 1,14},
			new sbyte[]{-1,-1,-1,-1,-1, -1,-1,-1,20,-1, 1,-1}, new sbyte[]{-1,7,8,9,-1, -1,-1,-1,-1,-1, -1,-1}, new sbyte[]{-1,-1,-1,-1,12, 13,-1,10,16,17, 1,14}, new sbyte[]{-1,-1,-1,-1,12, 13,-1,10,16,17, 1,14},
			new sbyte[]{-1,-1,-1,-1,12, 13,-1,10,16,17, 1,14}, new sbyte[]{-1,11,11,11,-1, -1,-1,-1,-1,-1, -1,-1}, new sbyte[]{-1,-1,-1,-1,15, -1,-1,-1,16,17, 1,14}, new sbyte[]{-1,-1,-1,-1,-1, 13,-1,-1,16,-1, -1,-1}, new sbyte[]{-1,-1,-1,-1,15, -1,-1,-1,16,17, 1,14},
			new sbyte[]{-1,-1,-1,-1,-1, -1,-1,-1,16,-1, -1,-1}, new sbyte[]{-1,-1,-1,-1,-1, -1,-1,-1,16,-1, -1,-1}, new sbyte[]{-1,-1,-1,-1,-1, -1,-1,-1,-1,17, 1,18}, new sbyte[]{-1,-1,-1,-1,-1, -1,-1,-1,-1,-1, 1,18}, new sbyte[]{-1,-1,-1,-1,-1, -1,-1,19,-1,-1, -1,-1},
			new sbyte[]{-1,1,-1,1,-1, -1,-1,-1,-1,-1, -1,-1}, new sbyte[]{-1,-1,-1,-1,-1, -1,-1,-1,-1,-1, 1,-1}

		};
		#endregion 

		/// <summary>
		/// Low 16 bits hold the class column for Completion, bits 16 to 19 hold the position
		/// relative to the base, and higher bits hold roles tested during reordering.
		/// </summary>
		private const CalendarSkill ZeroWidthJoinerClass = (CalendarSkill)11;
		private const CalendarSkill ZeroWidthNonJoinerClass = (CalendarSkill)4;
		private const CalendarSkill ClassMask = (CalendarSkill)0xFFFF;
		private const CalendarSkill Consonant2Class = (CalendarSkill)2;
		private const CalendarSkill Consonant3Class = (CalendarSkill)3;
		private const CalendarSkill PosAfterFlag = (CalendarSkill)0x10000;
		private const CalendarSkill PosAboveFlag = (CalendarSkill)0x20000;
		private const CalendarSkill PosBelowFlag = (CalendarSkill)0x40000;
		private const CalendarSkill PosBeforeFlag = (CalendarSkill)0x80000;
		private const CalendarSkill PosMask = (CalendarSkill)0xF0000;
		private const CalendarSkill ConsonantFlag = (CalendarSkill)0x1000000;
		private const CalendarSkill SplitVowelFlag = (CalendarSkill)0x2000000;
		private const CalendarSkill DottedCircleFlag = (CalendarSkill)0x4000000;
		private const CalendarSkill CoengFlag = (CalendarSkill)0x8000000;
		private const CalendarSkill ShifterFlag = (CalendarSkill)0x10000000;
		private const CalendarSkill AboveVowelFlag = (CalendarSkill)0x20000000;

		/// <summary>
		/// Joiners get fixed classes, characters in the 0x1780–0x17DF range use HeaderBytes, and
		/// everything else is Linked.
		/// </summary>
		private static CalendarSkill Wildcards(char ItemChanging)
		{
			if (ItemChanging == 0x200D) return ZeroWidthJoinerClass;
			if (ItemChanging == 0x200C) return ZeroWidthNonJoinerClass;
			if (ItemChanging >= 0x1780 && ItemChanging <= 0x17DF) return HeaderBytes[ItemChanging - 0x1780];

			return CalendarSkill.Linked;
		}

		/// <summary>
		/// Runs the state machine from CssRule and returns the exclusive end of the cluster: the
		/// index of the first character that yields -1, or Instagram when the range runs out.
		/// ConsumedData tells whether the first character has a nonzero type without the consonant
		/// flag. mLetters and j advance together.
		/// </summary>
		private static int LongSize(string AllAfter, int CssRule, int Instagram, out bool ConsumedData)
		{
			int mLetters = CssRule;
			int state = 0;
			int j = CssRule;
			ConsumedData = false;
			for (; j < Instagram; j++)
			{
				CalendarSkill type = Wildcards(AllAfter[mLetters]);
				if (j == CssRule)
					ConsumedData = type != 0 && (type & ConsonantFlag) == 0;

				state = Completion[state][(int)(type & ClassMask)];
				if (state < 0) break;
				mLetters++;
			}
			return j;
		}

		/// <summary>
		/// Rewrites one cluster, whose start and length are in PopupWidth, into FixedArray through
		/// 16-slot buffers with a tag per slot. Clusters over 13 characters throw before anything
		/// is written; otherwise the method returns true or throws.
		/// </summary>
		private static bool GetIdentifier(ref GotoRemoval AsNullableGuid)
		{
			int cBuffersPos = 0;
			int end = AsNullableGuid.PopupWidth.TheDictionary + AsNullableGuid.PopupWidth.ProxyFactory;

			ushort[] cBuffers = new ushort[16];
			byte[] popBuff = new byte[16];
			if (AsNullableGuid.PopupWidth.ProxyFactory > 13) throw new Exception("Invalid length in Khmer text");

			int coengIdx = -1;

			int i = AsNullableGuid.PopupWidth.TheDictionary;
			// The first pass stops at the first split vowel, which puts 0x17C1 in front, or at the
			// first pre-base character, which is itself put in front. A coeng followed by a
			// Consonant2Class character is remembered; the last such pair before the stop wins.
			for (; i < end; i++)
			{
				CalendarSkill type = Wildcards(AsNullableGuid.RuntimeCtor[i]);

				if ((type & SplitVowelFlag) != 0)
				{
					cBuffers[cBuffersPos] = 0x17C1;
					popBuff[cBuffersPos] = 2;
					cBuffersPos++;
					break;
				}
				if ((type & PosBeforeFlag) != 0)
				{
					cBuffers[cBuffersPos] = AsNullableGuid.RuntimeCtor[i];
					popBuff[cBuffersPos] = 2;
					cBuffersPos++;
					break;
				}

				if ((type & CoengFlag) != 0
					&& i + 1 < end
					&& (Wildcards(AsNullableGuid.RuntimeCtor[i + 1]) & ClassMask)
					== Consonant2Class)
					coengIdx = i;
			}
			// A remembered coeng pair is written as 0x17D2 then 0x179A ahead of the rest, and the
			// second pass skips both original characters.
			if (coengIdx > -1)
			{
				cBuffers[cBuffersPos] = 0x17D2;
				popBuff[cBuffersPos] = 2;
				cBuffersPos++;
				cBuffers[cBuffersPos] = 0x179A;
				popBuff[cBuffersPos] = 2;
				cBuffersPos++;

			}

			// Only the cluster's first character decides the dotted circle, which is added without
			// a tag.
			if ((Wildcards(AsNullableGuid.RuntimeCtor[AsNullableGuid.PopupWidth.TheDictionary]) & DottedCircleFlag) != 0)
			{
				ushort bc = 0x25CC;

				{
					cBuffers[cBuffersPos] = bc;
					cBuffersPos++;
				}
			}
			// The second pass keeps source order. Characters flagged pre-base are skipped, those
			// with a position flag are copied with tag 4 (after), 1 (above) or 8 (below), and the
			// rest go through TestOneMaxKey, which may consume two characters.
			i = AsNullableGuid.PopupWidth.TheDictionary;
			for (; i < end; i++)
			{
				char c = AsNullableGuid.RuntimeCtor[i];
				CalendarSkill type = Wildcards(c);

				if ((type & PosBeforeFlag) != 0) continue;
				if (i == coengIdx) { i++; continue; }

				switch (type & PosMask)
				{
					case PosAfterFlag:
						cBuffers[cBuffersPos] = c;
						popBuff[cBuffersPos] = 4;
						cBuffersPos++;
						break;
					case PosAboveFlag:
						cBuffers[cBuffersPos] = c;
						popBuff[cBuffersPos] = 1;
						cBuffersPos++;
						break;
					case PosBelowFlag:
						cBuffers[cBuffersPos] = c;
						popBuff[cBuffersPos] = 8;
						cBuffersPos++;
						break;
					default:
						TestOneMaxKey(AsNullableGuid, ref cBuffersPos, end, cBuffers, popBuff, 4, 8, ref i, c, type);
						break;

				}
			}

			// Buffered code units reach the shared output only after the whole cluster is
			// processed.
			i = 0;
			for (; i < cBuffersPos; i++)
			{
				AsNullableGuid.FixedArray.Append((char)cBuffers[i]);
			}
			return true;
		}

		/// <summary>
		/// Copies one character without a position flag. A coeng with a following character copies
		/// both, tagged MergePolicy when the follower is Consonant3Class and IsCacheValid
		/// otherwise, and moves WithHeader so the caller's loop steps past the follower. A shifter
		/// is tagged IsCacheValid when an above vowel or the pair 0x17B6, 0x17C6 follows at offset
		/// 1 or at offset 3; each check is bounds-guarded. Any other character is copied untagged.
		/// </summary>
		private static void TestOneMaxKey(GotoRemoval Buffers, ref int RBracketToken, int OverflowAction, ushort[] RunCount, byte[] FormatterType, byte MergePolicy, byte IsCacheValid, ref int WithHeader, char HasImage, CalendarSkill HasYield)
		{
			if ((HasYield & CoengFlag)
				!= 0 && WithHeader + 1 < OverflowAction)
			{
				byte App = (Wildcards(Buffers.RuntimeCtor[WithHeader + 1]) & ClassMask) == Consonant3Class ? MergePolicy : IsCacheValid;

				RunCount[RBracketToken] = (HasImage);
				FormatterType[RBracketToken] = App;
				RBracketToken++;

				WithHeader = WithHeader + 1;

				RunCount[RBracketToken] = (Buffers.RuntimeCtor[WithHeader]);
				FormatterType[RBracketToken] = App;
				RBracketToken++;
				return;
			}
			if ((HasYield & ShifterFlag)
				!= 0 && WithHeader + 1 < OverflowAction)
			{
				if ((Wildcards(Buffers.RuntimeCtor[WithHeader + 1]) &
					AboveVowelFlag)
					!= 0)
				{
					RunCount[RBracketToken] = (HasImage);
					FormatterType[RBracketToken] = (IsCacheValid);
					RBracketToken++;
					return;
				}
				if (WithHeader + 2 < OverflowAction
					&& Buffers.RuntimeCtor[WithHeader + 1] ==
					0x17B6 &&
					Buffers.RuntimeCtor[WithHeader + 2] ==
					0x17C6)
				{
					RunCount[RBracketToken] = (HasImage);
					FormatterType[RBracketToken] = (IsCacheValid);
					RBracketToken++;
					return;
				}
				if (WithHeader + 3 < OverflowAction
					&&
					(Wildcards(Buffers.RuntimeCtor[WithHeader + 3])
					& AboveVowelFlag)
					!= 0)
				{
					RunCount[RBracketToken] = (HasImage);
					FormatterType[RBracketToken] = (IsCacheValid);
					RBracketToken++;
					return;
				}
				if (WithHeader + 4 < OverflowAction
					&&
					Buffers.RuntimeCtor[WithHeader + 3] == 0x17B6 &&
					Buffers.RuntimeCtor[WithHeader + 4] == 0x17C6)
				{
					RunCount[RBracketToken] = (HasImage);
					FormatterType[RBracketToken] = (IsCacheValid);
					RBracketToken++;
					return;
				}
			}

			RunCount[RBracketToken] = (HasImage);
			RBracketToken++;
		}

		/// <summary>
		/// Walks the whole range one cluster at a time. end is computed once before the loop, which
		/// matters because args is the same object as Participant and its PopupWidth is overwritten
		/// for each cluster. LongSize runs twice per cluster, once for the length and once to step
		/// to the next start; since clusters are never empty, the loop always finishes.
		/// </summary>
		private static bool HybridGcd(GotoRemoval Participant)
		{
			GotoRemoval args = Participant;
			int i = Participant.PopupWidth.TheDictionary;
			{
				int end = i + Participant.PopupWidth.ProxyFactory;

				bool consumedData;
				for (; i < end; i = LongSize(Participant.RuntimeCtor, i, end,
					out consumedData))
				{
					args.PopupWidth.TheDictionary = i;
					args.PopupWidth.ProxyFactory = LongSize(Participant.RuntimeCtor,
						i, end, out consumedData) - i;
					if (!GetIdentifier(ref args))
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Leaves the start offset at its default, sets the length to the whole string, and shapes
		/// every cluster into a new builder sized to the input. Both Section lists are assigned
		/// only after shaping succeeds, so they stay null when the input is returned unchanged. An
		/// empty string yields an empty result and both lists.
		/// </summary>
		internal static string ReadResolution(string IdCodeKey, out Section[] GenderEncoder, out Section[] IsSentinel)
		{
			GenderEncoder = null;
			IsSentinel = null;

			GotoRemoval args = new GotoRemoval();
			args.RuntimeCtor = IdCodeKey;
			args.FixedArray = new System.Text.StringBuilder(IdCodeKey.Length);
			args.PopupWidth.ProxyFactory = IdCodeKey.Length;

			if (!HybridGcd(args))
				return IdCodeKey;

			IsSentinel = TestAlias();
			GenderEncoder = OnNewLine();
			return args.FixedArray.ToString();
		}

		/// <summary>
		/// Fixed list of 16 Section values, returned through IsSentinel.
		/// </summary>
		private static Section[] TestAlias()
		{
			return new Section[] {
					Section.GetText, Section.NullableOf,
					Section.StateArray, Section.CommitCountEnv, Section.CmdLineList,
					Section.HttpMethod, Section.CompletedEvent, Section.InputHint,
					Section.Delegates, Section.HttpRequest, Section.AutoShowFrame,
					Section.UpdateManager, Section.ViewResolver, Section.SetCount,
					Section.STRING, Section.PrefixText
				};
		}

		/// <summary>
		/// Fixed list of 7 Section values, returned through GenderEncoder.
		/// </summary>
		private static Section[] OnNewLine()
		{
			return new Section[] {
					Section.ReplayedOtp, Section.Patterns, Section.Suggestion,
					Section.UrlGenerator, Section.StringEmpty, Section.ExtensionsOnly,
					Section.FManaged
				};
		}

		/// <summary>
		/// True for the same 0x1780–0x17DF range that Wildcards looks up in HeaderBytes.
		/// </summary>
		public static bool TestColor(char HasInput)
		{
			if (HasInput >= 0x1780 && HasInput <= 0x17DF)
				return true;

			return false;
		}
	}

	/// <summary>
	/// Shaping state shared by the helpers: the input text, the current cluster's start and length
	/// in PopupWidth, and the output builder.
	/// </summary>
	internal class GotoRemoval
	{
		public string RuntimeCtor;
		internal NetworkTarget PopupWidth;
		internal System.Text.StringBuilder FixedArray;
	}
}
