/*
 * Tracks the characters and glyphs used with a font and writes the font dictionary. ForeachLine
 * and MapWithRemap4 record the lowest and highest character codes. When subsetting is enabled,
 * they also set a glyph bitmap, and characters this font lacks are passed to a fallback font.
 * ForEvent assigns object numbers once. DoEscapeTest then writes the dictionary with FirstChar,
 * LastChar, Widths and a descriptor reference, and hands those numbers to IsWordBorder. PostCommit
 * returns the bitmap padded to cover the glyph count.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
	internal class MvxBundle : DirtyFlagMap
	{		
		private bool IgnoreEvent;
		/// <summary>
		/// Glyph bitmap, most significant bit first. Its first byte starts as 128, which is the bit
		/// for glyph 0, so glyph 0 is always marked.
		/// </summary>
		private readonly List<byte>DynTypeProperty = new List<byte>();
		private bool SubsetFont;
		/// <summary>
		/// -1 means no character has been recorded yet. InvokeAccessor holds the highest code seen
		/// and starts at 0.
		/// </summary>
		protected int DockBarItem = -1;
		protected int InvokeAccessor;
		private int IsPartitionFile;
		private int IsLastFile;
		private int SettingsMap;

		public MvxBundle(TUIFont LogFile, int ElementMethod, bool LogOnMode, TFontSubset SourceProjects, bool IsCancelled, bool IssueMarker, CV_CFL_FPKG IsEmbeded, TUIFontStyle PresetBorder, OpenIdTextBox ExitFlag)
			: base(LogFile, ElementMethod, IsCancelled, IssueMarker, IsEmbeded, PresetBorder, ExitFlag)
		{
			IgnoreEvent = LogOnMode;
			SubsetFont = SourceProjects == TFontSubset.Subset;
			InvokeAccessor = 0;
			DynTypeProperty.Add(128);
		}

		private static string GetEncodingName()
		{
			return FnMode.IsModule(TPdfToken.WinAnsiEncodingName);
		}

		private static string GetSubtypeName()
		{
			return FnMode.IsModule(TPdfToken.TrueTypeName);
		}

		private void WriteWidths(TraceTarget DataStream)
		{
			BaseObject.InfoFormat(DataStream, FnMode.IsModule(TPdfToken.WidthsName) + " " + FnMode.IsModule(TPdfToken.OpenArray));
			// Writes one width per code from First through InvokeAccessor inclusive, matching the
			// FirstChar and LastChar entries. With nothing recorded, this is a single entry for
			// code 0.
			var First = DockBarItem;
			if (First < 0) First = 0;
			for (var I = First; I <= InvokeAccessor; I++)
			{
				var CharIndex = ArrayNode.ValidateCopier((byte)I);
				BaseObject.InfoFormat(DataStream, ValueParser.RecoverJobs(Math.Round(Dynamic.OffsetToString(Dynamic.AssertSingle(CharIndex, false)))));
			}
			BaseObject.InfoFormat(DataStream, FnMode.IsModule(TPdfToken.CloseArray));
		}

		internal override byte[] AlterChain(string Locale)
		{
			return ArrayNode.InsertAt(Locale);
		}

		public override double HasAssembly(string RangeValidator)
		{
			double Result = 0;
			var Glyphs = new int[RangeValidator.Length];
			var FromFallback = new bool[RangeValidator.Length];
			for (var I = 0; I < RangeValidator.Length; I++)
			{
				// A character that a fallback font handles is measured by that font. It is flagged
				// here, and its glyph slot is set to 0 for the combined call below.
				MyBinding Fallback = ShiftRightTest(RangeValidator[I], 0);
				if (!ReferenceEquals(Fallback, this) && Fallback != null)
				{
					Result += Fallback.HasAssembly(new string(RangeValidator[I], 1));
					FromFallback[I] = true;
					Glyphs[I] = 0;
				}
				else
					Glyphs[I] = Dynamic.AssertSingle(RangeValidator[I], true);
			}
			return Result + Dynamic.RepeatTest3(Glyphs, FromFallback);
		}

		public override BaseToken[] InsertMany(string WordNavigator)
		{
			var Glyphs = new int[WordNavigator.Length];
			for (var I = 0; I < WordNavigator.Length; I++)
				Glyphs[I] = Dynamic.AssertSingle(WordNavigator[I], false);
			return Dynamic.FindWord3(WordNavigator, Glyphs);
		}

		public override void ForEvent(TraceTarget DefaultTag, StringsFixture ContextFactory)
		{
			base.ForEvent(DefaultTag, ContextFactory);
			// Object numbers are assigned only on the first call. The two extra numbers are taken
			// only when subsetting with IgnoreEvent set.
			if (IsPartitionFile <= 0)
			{
				IsPartitionFile = ContextFactory.TestQtz259();
				if (SubsetFont && IgnoreEvent)
				{
					IsLastFile = ContextFactory.TestQtz259();
					SettingsMap = ContextFactory.TestQtz259();
				}
			}
		}

		public override void DoEscapeTest(TraceTarget Uppercase, StringsFixture IsStaticCall)
		{
			KeyMapping.OnCodeChanged(IsStaticCall, Uppercase, TableCount);
			TypeNameList.AnalyzeLambda(Uppercase);
			TypeNameList.RemoveMapFor(Uppercase, TPdfToken.TypeName, TPdfToken.FontName);
			TypeNameList.HandleInvite(Uppercase, TPdfToken.SubtypeName, GetSubtypeName());
			TypeNameList.HandleInvite(Uppercase, TPdfToken.BaseFontName, FormatJson(IgnoreEvent, SubsetFont));
			// The Encoding entry is written only when Dynamic.DrawText() returns false.
			if (!Dynamic.DrawText())
				TypeNameList.HandleInvite(Uppercase, TPdfToken.EncodingName, GetEncodingName());

			long First = DockBarItem;
			if (First < 0) First = 0;
			TypeNameList.HandleInvite(Uppercase, TPdfToken.FirstCharName, ValueParser.IsTopHorz(First));
			TypeNameList.HandleInvite(Uppercase, TPdfToken.LastCharName, ValueParser.IsTopHorz(InvokeAccessor));
			TypeNameList.HandleInvite(Uppercase, TPdfToken.FontDescriptorName, KeyMapping.LookupAll(IsPartitionFile));
			WriteWidths(Uppercase);
			TypeNameList.AddType(Uppercase);
			KeyMapping.GetDialogUrl(Uppercase);
			// IsWordBorder runs after the font dictionary is closed. It receives the object
			// numbers that were assigned in ForEvent.
			Uppercase.GoBack(IsStaticCall);
			IsWordBorder(Uppercase, IsPartitionFile, IsLastFile, SettingsMap, IsStaticCall, IgnoreEvent, SubsetFont);
		}

		public override byte[] PostCommit()
		{
			// Pads the bitmap so that it has at least TestSpecDivide()/8 + 1 bytes. For example, a
			// value of 20 gives a minimum of 3 bytes.
			var LastByte = RetryCount.TestSpecDivide() / 8;
			for (var I = DynTypeProperty.Count; I <= LastByte; I++)
				DynTypeProperty.Add(0);
			return DynTypeProperty.ToArray();
		}

		public override bool ForeachLine(int Overwrite, int ExprClassName)
		{
			var Found = Dynamic.OnCaretEvent(Overwrite);
			if (!Found)
			{
				// If this font lacks the character, the next fallback level is tried. A success
				// there returns true without recording anything in this font.
				MyBinding Fallback = MatchAny(ExprClassName);
				if (Fallback != null && Fallback.ForeachLine(Overwrite, ExprClassName + 1))
					return true;
			}

			// At level 0 the character is recorded even when it is missing, so the top-level
			// font's range and bitmap still cover it. The method still returns false in that case.
			if (Found || ExprClassName == 0)
			{
				var CharCode = ArrayNode.ShouldBeTrue(Overwrite);
				if (DockBarItem < 0 || CharCode < DockBarItem) DockBarItem = CharCode;
				if (CharCode > InvokeAccessor) InvokeAccessor = CharCode;
				if (IgnoreEvent && SubsetFont)
				{
					var Glyph = RetryCount.NoRulesTest(Overwrite);
					MarkGlyph(Glyph);
				}
			}
			return Found;
		}

		private void MarkGlyph(int Glyph)
		{
			// For example, glyph 10 gives byte 1, bit 2 and mask 1<<5 = 0x20. The list grows as
			// needed to reach that byte.
			var ByteIndex = Glyph / 8;
			for (var I = DynTypeProperty.Count; I <= ByteIndex; I++)
				DynTypeProperty.Add(0);
			var Bit = Glyph % 8;
			DynTypeProperty[ByteIndex] |= (byte)(1 << (7 - Bit));
		}

		public override void MapWithRemap4(string AllVariables)
		{
			for (var I = 0; I < AllVariables.Length; I++)
			{
				int Ch = AllVariables[I];
				ForeachLine(Ch, 0);
			}
		}
	}
}
