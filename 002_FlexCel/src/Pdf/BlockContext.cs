/*
 * Builds a simple-font dictionary for a TrueType font, with widths for a contiguous range of
 * single-byte codes. CreateField converts text to byte codes, widening the lowest and highest code
 * seen. When the font is both embedded and subset, it also marks each used index in a bit set.
 * MakeArrayType must run before FetchChildren, because it reserves the object numbers that
 * FetchChildren writes. FetchChildren emits the dictionary and Widths array, then hands the
 * reserved numbers to the base class, which writes the descriptor and, for embedded subsets, the
 * bit set as a stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class BlockContext : JSONHelper
	{
		/// <summary>
		/// Embed flag from the constructor; checked together with ViewportV19 to decide whether the
		/// subset prefix, the index bit set and the extra objects are needed.
		/// </summary>
		private readonly bool WidthSym;
		private readonly bool ViewportV19;
		/// <summary>
		/// Lowest byte code produced so far; -1 means none yet, and readers clamp it to 0.
		/// </summary>
		protected int DataSlot;
		/// <summary>
		/// Highest byte code produced so far. It starts at 0, so with no text the Widths range is
		/// just code 0.
		/// </summary>
		protected int OAuthPanel;
		/// <summary>
		/// Object number reserved for the font descriptor; 0 means not reserved yet.
		/// </summary>
		private int GroupIncrease;
		private int TooFarBack;
		private int BooleanUpper;
		/// <summary>
		/// Bit set, most significant bit first within each byte. The constructor's 128 marks index
		/// 0 as always used.
		/// </summary>
		private readonly List<byte> StepSize = new List<byte>();

		public BlockContext(TUIFont itemData, int fontId, bool ObjectName, TFontSubset LadingSheet,
			bool FileType, bool KeepLine, ParentSource ReadPath, TUIFontStyle NoAllowed,
			MemberAccess NumbOfEntries)
			: base(itemData, fontId, FileType, KeepLine, ReadPath, NoAllowed, NumbOfEntries)
		{
			this.WidthSym = ObjectName;
			this.ViewportV19 = LadingSheet == TFontSubset.Subset;

			DataSlot = -1;
			OAuthPanel = 0;
			
			StepSize.Add(128);
		}


		private static string OnGetCompleted()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}
		private static string Extend()
		{
			return TPdfTokens.GetString(TPdfToken.TrueTypeName);
		}


		private void SerializeEnum(Widget1 FirstChar)
		{

			// Writes one width per code from FirstChar to LastChar inclusive, matching the values
			// FetchChildren emits. For example, codes 32..34 give three entries.
			LeafEnumerate.VisitChoice(FirstChar, TPdfTokens.GetString(TPdfToken.WidthsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
			int ini = DataSlot;
			if (ini < 0) ini = 0;

			for (int i = ini; i <= OAuthPanel; i++)
			{
				int tC = PosConverter.NotOutputJson1((byte)i);
				LeafEnumerate.VisitChoice(FirstChar, LeafSkip.IfUrlContains(Math.Round(NumExecutions.TestTwoStrings(NumExecutions.CheckIsFrozen(tC, false, Intent, BaseMethod)))));
			}

			LeafEnumerate.VisitChoice(FirstChar, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		internal override LeafReal32 GetIsEnabled(SkipClause Q1, int start, int count, bool ChoiceFmt)
		{
			return NoEvents3(Q1, start, count, ChoiceFmt);
		}
		/// <summary>
		/// Returns the byte codes for start[NotIgnored .. NotIgnored+KbQuestion). The min/max
		/// updates persist across calls, so the written range covers all text ever converted.
		/// </summary>
		protected override byte[] CreateField(string start, int NotIgnored, int KbQuestion)
		{
			byte[] ret = new byte[KbQuestion];

			for (int i = NotIgnored; i < NotIgnored + KbQuestion; i++)
			{
				int tk = (int)start[i];
				byte b = PosConverter.GetBrush(tk);
				ret[i - NotIgnored] = b;
				if (DataSlot < 0 || b < DataSlot)
					DataSlot = b;

				if (b > OAuthPanel)
					OAuthPanel = b;

				if (WidthSym && ViewportV19)
				{
					int u = DispatchFn.ReleaseHandle(tk);
					ResetLastError(u);
				}
			}

			return ret;
		}
		private void ResetLastError(int TaskContent)
		{
			// Sets the bit for TaskContent, growing the list with zero bytes as needed. For
			// example, 10 lands in byte 1 with mask 1 << 5 = 0x20.
			int j = TaskContent / 8;
			for (int k = StepSize.Count; k <= j; k++)
				StepSize.Add(0);

			int i = TaskContent % 8;
			StepSize[j] = (byte)(StepSize[j] | (1 << (7 - i)));
		}

		public override double TestDBRef(SkipClause Streams, bool PasswordHash, int IndexCounters, int UniversalTime)
		{
			// fw is passed uninitialised (all false) alongside the converted values; vector holds
			// one converted value per character of the run.
			int[] vector = new int[UniversalTime];
			bool[] fw = new bool[UniversalTime];

			for (int i = 0; i < UniversalTime; i++)
				vector[i] = NumExecutions.CheckIsFrozen(Streams.IsOriginalFile[IndexCounters + i], true, Intent, BaseMethod);

			return NumExecutions.OnSave(vector, PasswordHash, fw);
		}

		public override void MakeArrayType(Widget1 stream, DifferentItem2 ftw)
		{
			base.MakeArrayType(stream, ftw);
			// Reserves object numbers only on the first call, so repeated resource references
			// reuse the same descriptor and bit-set objects.
			if (GroupIncrease <= 0)
			{
				GroupIncrease = ftw.RemapMany();
				if (this.ViewportV19 && WidthSym)
				{
					// Two more numbers: one for the bit-set stream, and one for its length object,
					// which CanDelete passes on to WriteBinary.
					TooFarBack = ftw.RemapMany();
					BooleanUpper = ftw.RemapMany();
				}
			}
		}

		public override void FetchChildren(Widget1 outStream, DifferentItem2 maxObjNum)
		{
			IconCache.GoNext(maxObjNum, outStream, RootLocations);
			OAuthChannel.UpdatePosition(outStream);
			OAuthChannel.LoadSettings(outStream, TPdfToken.TypeName, TPdfToken.FontName);
			OAuthChannel.EditSeat(outStream, TPdfToken.SubtypeName, Extend());

			OAuthChannel.EditSeat(outStream, TPdfToken.BaseFontName, FindAll(WidthSym, ViewportV19));

			// The encoding entry is left out when the font data reports ConvertToULong.
			if (!NumExecutions.ConvertToULong())
				OAuthChannel.EditSeat(outStream, TPdfToken.EncodingName, OnGetCompleted());
			
			// Same clamping as SerializeEnum, so FirstChar and the first width entry agree.
			long ini = DataSlot;
			
			if (ini < 0) ini = 0;
			
			OAuthChannel.EditSeat(outStream, TPdfToken.FirstCharName, LeafSkip.ReadSize(ini));
			
			OAuthChannel.EditSeat(outStream, TPdfToken.LastCharName, LeafSkip.ReadSize(OAuthPanel));
			
			OAuthChannel.EditSeat(outStream, TPdfToken.FontDescriptorName, IconCache.MapWithRemap2(GroupIncrease));
			SerializeEnum(outStream);
			OAuthChannel.ShiftByte(outStream);
			
			IconCache.TestFalse(outStream);

			// Closes the font dictionary object before CanDelete starts the descriptor object.
			outStream.UnDeleteFolder(maxObjNum);

			CanDelete(outStream, GroupIncrease, TooFarBack, BooleanUpper, maxObjNum, WidthSym, ViewportV19);
		}

		public override byte[] TestRound()
		{
			// Pads the bit set so it spans at least TestSort()/8 + 1 bytes, even when the high
			// indices were never used.
			int h = DispatchFn.TestSort()/8;
			for (int k = StepSize.Count; k <= h; k++)
				StepSize.Add(0);
				
			return StepSize.ToArray();
		}
	}
}
