/*
 * Tracks which single-byte codes and glyphs a TrueType font uses while text is converted, then
 * writes the font dictionary, its widths and, through LeafDerived.Resize, the descriptor and
 * subset data. ClearPageImpl maps each character to a byte code, widening the Contrast..First
 * range and, for embedded subsets, setting the glyph's bit in TaggerFactory. Test1x1x1 reserves
 * the descriptor object number and, for embedded subsets, two more. It must therefore run before
 * SaveToDisk, which refers to them. The range and bit set only grow, so SaveToDisk covers every
 * code seen so far.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Handles information about a TrueType font, which
	/// will be included in the pdf.
	/// </summary>
	class GsaslSession : LeafDerived
	{
		/// <summary>
		/// Bit set of used glyph ids, most significant bit first: byte n holds ids 8n to 8n+7.
		/// </summary>
		readonly List<byte> TaggerFactory = new List<byte>();
        

		/// <summary>
		/// Glyph tracking and the extra subset streams need both Fexpr (embed) and NewKeywordRole
		/// (subset).
		/// </summary>
		private readonly bool Fexpr;
		private readonly bool NewKeywordRole;

		protected int Contrast; //min used
		protected int First; //max used
		private int CommandVersion; //This are the rest of the streams that must be created.
		/// <summary>
		/// FdStatic and CredUi32 are the object numbers for the CIDSet stream and its length, which
		/// are passed to Resize.
		/// </summary>
		private int FdStatic;//used only in subsetting
		private int CredUi32;//used only in subsetting

		public GsaslSession(TUIFont TypeFormat, int TimeFormatDays, bool Mapped1, TFontSubset Param1, bool WhileToken, bool TokenValue, 
            AjaxError BoolNull, TUIFontStyle RoutePrefixUrl, ContextStrings Filepath)
			: base(TypeFormat, TimeFormatDays, WhileToken, TokenValue, BoolNull, RoutePrefixUrl, Filepath)
		{
			Fexpr = Mapped1;
			NewKeywordRole = Param1 == TFontSubset.Subset;
			// -1 means no code has been used yet; SetScope and SaveToDisk clamp it to 0.
			Contrast = -1;
			First = 0;
			TaggerFactory.Add(128);//not a character, this bit is always set.
		}


		private static string ButtonClick() { return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName); }

		private static string SetUiManager() { return TPdfTokens.GetString(TPdfToken.TrueTypeName); }

        private void SetScope(PortFinder ItemsAdded)
		{
			_FILETIME.FromExpression(ItemsAdded, TPdfTokens.GetString(TPdfToken.WidthsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));

			int min = Contrast;
			if (min < 0) min = 0;

			// Writes one width per code from Contrast to First inclusive, so a range of 32 to 34
			// writes three rounded widths.
			for (int i = min; i <= First; i = checked(i + 1))
			{
				// Each byte code is mapped back to its character, because widths are looked up per
				// glyph.
				int ch = Installation.GetDoubleSign(checked((byte)i));
				_FILETIME.FromExpression(ItemsAdded, ParameterData.ToBsonDocument(System.Math.Round(Serializer.OutlineParams(Serializer.TestHelp(ch, false, BorderColour, StreamMetadata)))));
			}

			_FILETIME.FromExpression(ItemsAdded, TPdfTokens.GetString(TPdfToken.CloseArray));
		}



		internal override TPlacedGlyphsList LoadWordList(LaunchpadBase MockTaskItems, int LargeImage, int DocType, bool Millisecond)
		{
			return FindSeatType(MockTaskItems, LargeImage, DocType, Millisecond);
		}

		protected override byte[] ClearPageImpl(string ArchiveEvery, int MyCookie, int PaintBrushes)
		{
			byte[] result = new byte[PaintBrushes];
			for (int i = MyCookie; i < checked(MyCookie + PaintBrushes); i = checked(i + 1))
			{
				int ch = ArchiveEvery[i];
				byte uch = Installation.TestMySql65(ch);

				result[checked(i - MyCookie)] = uch;
				// The Contrast < 0 test makes the first converted code become the minimum.
				if (Contrast < 0 || uch < Contrast) Contrast = uch;
				if (uch > First) First = uch;

				// Glyph bits are recorded only for an embedded subset, where they feed the CIDSet.
				if (Fexpr && NewKeywordRole)
				{
					int gid = TabPage1.UnscaleScalar(ch);
					WriteLiteral(gid);
				}
			}

			return result;
		}

		private void WriteLiteral(int PathInfo)
		{
			// For glyph 10 this gives byte 1 and bit 2, so mask 1 << 5 = 0x20; the list is first
			// padded with zero bytes up to byte1.
			int byte1 = PathInfo / 8;
			for (int i = TaggerFactory.Count; i <= byte1; i = checked(i + 1))
			{
				TaggerFactory.Add(0);
			}

			int bit = PathInfo % 8;
			TaggerFactory[byte1] |= checked((byte)(1 << (7 - bit)));
		}

		public override double TestDecimal(LaunchpadBase LineTrackers, bool LogMessages, 
            int Channel, int MinLevel)
		{
			// flags stays all false; only the glyph ids vary.
			int[] glyphs = new int[MinLevel];
			bool[] flags = new bool[MinLevel];
			for (int i = 0; i < MinLevel; i = checked(i + 1))
			{
				glyphs[i] = Serializer.TestHelp(LineTrackers.Minimize[checked(Channel + i)], true, BorderColour, StreamMetadata);
			}

			return Serializer.EventEntry(glyphs, LogMessages, flags);
		}

		public override void Test1x1x1(PortFinder LastListType, SimpleMessage AllowDropOrder)
		{
			base.Test1x1x1(LastListType, AllowDropOrder);
			// The numbers are reserved once, and later calls keep the first ones.
			if (CommandVersion <= 0)
			{
				CommandVersion = AllowDropOrder.GitLocalConfig();
				if (NewKeywordRole && Fexpr)
				{
					FdStatic = AllowDropOrder.GitLocalConfig();
					CredUi32 = AllowDropOrder.GitLocalConfig();
				}
			}
		}

		public override void SaveToDisk(PortFinder ListDatabases, SimpleMessage AfterRequest)
		{
			ZoomTool.CreateAsync(AfterRequest, ListDatabases, LineItems);

			CaseStatement.ResumeJob(ListDatabases);
			CaseStatement.JsonInput3(ListDatabases, TPdfToken.TypeName, TPdfToken.FontName);
			CaseStatement.EnumTest(ListDatabases, TPdfToken.SubtypeName, SetUiManager());
			CaseStatement.EnumTest(ListDatabases, TPdfToken.BaseFontName, TokenizeNumber(Fexpr, NewKeywordRole));
			// The Encoding entry is left out when Serializer.CreateEval() is true.
			if (!Serializer.CreateEval()) CaseStatement.EnumTest(ListDatabases, TPdfToken.EncodingName, ButtonClick());

			// An unused font, with Contrast still -1, writes FirstChar 0.
			long min = Contrast;
			if (min < 0) min = 0;

			CaseStatement.EnumTest(ListDatabases, TPdfToken.FirstCharName, ParameterData.LoadModules(min));
			CaseStatement.EnumTest(ListDatabases, TPdfToken.LastCharName, ParameterData.LoadModules(First));
			CaseStatement.EnumTest(ListDatabases, TPdfToken.FontDescriptorName, ZoomTool.TriggerFired(CommandVersion));
			SetScope(ListDatabases);

			CaseStatement.ChooseNextTest(ListDatabases);
			ZoomTool.TestFindModulo(ListDatabases);

			ListDatabases.GoForward(AfterRequest);

			// The descriptor referenced above as CommandVersion is written here as its own object.
			Resize(ListDatabases, CommandVersion, FdStatic, CredUi32, AfterRequest, Fexpr, NewKeywordRole);
		}

        

        
		public override byte[] ClickHandler()
		{
			// Pads the bit set to at least SetStatus()/8 + 1 bytes (a value of 300 gives 38 bytes)
			// and returns a copy.
			for (int i = TabPage1.SetStatus() / 8, j = TaggerFactory.Count; j <= i; j = checked(j + 1))
			{
				TaggerFactory.Add(0);
			}
			return TaggerFactory.ToArray();
		}
	}
}
