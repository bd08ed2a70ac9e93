/*
 * Writes a font as a Type0 font with two-byte codes. Text becomes two-byte codes, each code used
 * is recorded in UrlSuffix and Timeoutable, and widths come from shaping through OpenIdLogin when
 * SpinOrbitals data is present. GetAppDomain must run before GetHeapSizes, since it reserves the
 * numbers GetHeapSizes writes: top dictionary, descendant font, ToUnicode stream, its length, and
 * two more for subsets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class NancyOwinHost: MethodTreeNode
	{
        /// <summary>
        /// Code-to-source mappings filled by EnsureNoHoles and written out by HandleWhere.
        /// </summary>
        readonly DisposableLazy UrlSuffix;

        /// <summary>
        /// Numbers stay 0 until GetAppDomain reserves them; the last two are reserved only when
        /// EndElement is set.
        /// </summary>
        int AclMetaRead = 0;
		int Users = 0;
		int DarkGray = 0;
		int Interactivity = 0;
		int CurrentForm = 0;
		int HttpHeader = 0;

		readonly ModifierEntity Timeoutable;
		readonly bool EndElement;

		public NancyOwinHost(TUIFont font, int ansiCodepage, TFontSubset subset, bool includeToUnicode, bool isVerticalFont, IntervalUnit fontSubsets, TUIFontStyle name, ConventionBase infoStorage):
			base (font, ansiCodepage, includeToUnicode, isVerticalFont, fontSubsets, name, infoStorage)
		{
			Timeoutable = new ModifierEntity();
			UrlSuffix = new DisposableLazy();
			EndElement = (subset == TFontSubset.Subset);
		}

		private static string SetLastResort()
		{
			return SizeOf.CreateMiniNode(TPdfToken.IdentityHName);
		}

		/// <summary>
		/// Stores the low 16 bits of value big-endian, so 0x1234 puts 0x12 at start and 0x34 at
		/// start+1; higher bits are dropped.
		/// </summary>
		internal static void ParseHexNumber(byte[] buf, int start, int value)
		{
			buf[start+1] = unchecked ((byte) value);
			buf[start] = unchecked ((byte)(value >> 8));
		}

		internal override Invocation ReadByName(InputTarget value, int length, int start, bool writeCMap)
		{
			// Falls back to FindFiles when there is no SpinOrbitals data or
			// DateOnlyString.AwaitResult is false; otherwise the characters are converted and
			// shaped.
			if (value.SpinOrbitals == null  || value.SpinOrbitals.Length == 0 || !DateOnlyString.AwaitResult()) return FindFiles(value, length, start, writeCMap);
			
			PrepareInfo[] chs = TestInnerEnum(value.LineInput, length, start);
			return ColorLiterals(chs, value.SpinOrbitals, value.TheTag);
		}

		/// <summary>
		/// Splits the shaped codes into runs, starting a new one when FindCandidates reports a
		/// change or the previous position has PrepareRecord set. Each run carries its first
		/// position's two scaled values, the summed ExecuteLine widths, and the McNamespace and
		/// CurrentIndex sums. All are scaled by 1000 over Placement, so with Placement 2048 a value
		/// of 1024 counts as 500.
		/// </summary>
		private Invocation ColorLiterals(PrepareInfo[] baseChars, PromptTextBox[] baseMachine1, PromptTextBox[] baseMachine2)
		{
			OpenIdLogin info = Replace1(baseChars, baseMachine1, baseMachine2);
			info.FormatTypeName();
			TrySetIndex(info);
			info.OnLostFocus();

			byte[] buf = new byte[2*info.Conversation];
			Invocation result = new Invocation();

			int i = 0;
			double width = 0;
			double scaleLines = 0;
			double scaleKernpairs = 0;
			double bfPlace = 0;
			double bfCount = 0;
			for (int g = 0; g < info.Conversation; g++)
			{
				int ch = info.LookupAlias(g);
				EnsureNoHoles(buf, g*2, info.DoMaxima(g), ch);
				if (FindCandidates(info, g) || g > 0 && info.ReadAcl(g - 1).PrepareRecord)
				{
					// A boundary at g 0 emits nothing because i equals g; the values reset here
					// belong to the run starting at g.
					if (i < g) result.Summary.Add(new GoogleClient(WithSym32.Test2x2x1(buf, false, i * 2, (g - i) * 2), width, scaleLines, scaleKernpairs, bfPlace, 0, bfCount));
                    width = info.ReadAcl(g).AnyString * 1000.0 / DateOnlyString.Placement;
                    scaleLines = info.ReadAcl(g).LatestElement * 1000.0 / DateOnlyString.Placement;
					scaleKernpairs = 0;
					bfPlace = 0;
					bfCount = 0;
					i = g;
				}

				scaleKernpairs += DateOnlyString.ExecuteLine(ch);

				bfPlace += info.ReadAcl(g).McNamespace * 1000.0 / (double)DateOnlyString.Placement;
				bfCount += info.ReadAcl(g).CurrentIndex * 1000.0 / (double)DateOnlyString.Placement;
			}
			// Emits the final run; with no codes the result stays empty.
			if (i < info.Conversation) result.Summary.Add(new GoogleClient(WithSym32.Test2x2x1(buf, false, i * 2, (info.Conversation - i) * 2), width, scaleLines, scaleKernpairs, bfPlace, 0, bfCount));

			return result;

		}

		/// <summary>
		/// Position 0 starts a run when ToplevelTypes is set; later positions start one when
		/// AnyString or LatestElement differs from the previous position.
		/// </summary>
		public static bool FindCandidates(OpenIdLogin f, int Index)
		{
			BaseAuto stringInfo = f.ReadAcl(Index);
			if (Index == 0) return stringInfo.ToplevelTypes;

			BaseAuto previousStringInfo = f.ReadAcl(Index - 1);
			return (stringInfo.AnyString != previousStringInfo.AnyString || stringInfo.LatestElement != previousStringInfo.LatestElement);
		}

		private  OpenIdLogin Replace1(PrepareInfo[] iCharacters, PromptTextBox[] baseMachine, PromptTextBox[] baseMachine2)
		{
			DateOnlyString.FakePeople();

			OpenIdLogin result = new OpenIdLogin(iCharacters, baseMachine, baseMachine2);
			DateOnlyString.ForceSpace(result);

			return result;
		}

		/// <summary>
		/// Allocates two bytes per character and trims afterwards, because two characters accepted
		/// by BuildRoutes give one code. Three characters with one accepted pair fill 4 of 6 bytes,
		/// and the buffer is resized to 4.
		/// </summary>
		protected override byte[] RetrieveData(string s, int start, int length)
		{
			byte[] buf = new byte[2*length];
			int i = start;
			int g = 0;
			while (i < start + length)
			{
				if (InsertedBlock.BuildRoutes(s, i)) 
				{
					int key = InsertedBlock.ProcessEnum(s, i);
					int ch = DateOnlyString.GetKeyword(key, true, Handler1Mock, MainGrid);
					EnsureNoHoles(buf, g, new ColorPoint(key), ch);
					g += 2;
					i += 2;
				}
				else
				{
					int ch = DateOnlyString.GetKeyword(s[i], true, Handler1Mock, MainGrid);
					EnsureNoHoles(buf, g, new ColorPoint(s[i]), ch);
					g += 2;
					i += 1;
				}
			}
			if (g < buf.Length) Array.Resize(ref buf, g);

			return buf;
		}

		/// <summary>
		/// Maps ch through EventAction.RegisterSkills, writes the result as two bytes at start, and
		/// records it with its source in UrlSuffix. It is also recorded, cut to ushort, with its
		/// ExecuteLine width in Timeoutable.
		/// </summary>
		void EnsureNoHoles(byte[] buffer, int start, ColorPoint index, int ch)
		{
			int gsub = EventAction.RegisterSkills(ch, index);
			ParseHexNumber(buffer, start, gsub);
			UrlSuffix.TestNoArgs(gsub,index);
			Timeoutable.ClearValues((ushort)gsub, DateOnlyString.ExecuteLine(ch));
		}

		/// <summary>
		/// Like RetrieveData but yields one PrepareInfo per code; the oversized array is trimmed to
		/// the count filled.
		/// </summary>
		PrepareInfo[] TestInnerEnum(string s, int start, int length)
		{
			PrepareInfo[] chs = new PrepareInfo[2*length];
			int i = start;
			int g = 0;
			while (i < start + length)
			{
				if (InsertedBlock.BuildRoutes(s, i))
				{
					int key = InsertedBlock.ProcessEnum(s, i);
					int ch = DateOnlyString.GetKeyword(key, true, Handler1Mock, MainGrid);
					chs[g] = new PrepareInfo((ushort)ch, key);
					g += 1;
					i += 2;
				}
				else
				{
					int ch = DateOnlyString.GetKeyword(s[i], true, Handler1Mock, MainGrid);
					chs[g] = new PrepareInfo((ushort)ch, s[i]);
					g += 1;
					i += 1;
				}
			}
			if (g < chs.Length) Array.Resize(ref chs, g);

			return chs;
		}

		void TrySetIndex(OpenIdLogin Streamable)
		{
			DateOnlyString.AsReadOnly(Streamable);
		}

		/// <summary>
		/// With SpinOrbitals data, the positions where PutBuffer is false are converted and shaped,
		/// and their advances are summed before their codes go to ParsePaths. Otherwise each
		/// position gets its mapped code, or 0 with its eIsCorrectOne flag set when PutBuffer is
		/// true.
		/// </summary>
		public override double  SetCheckSum(InputTarget ClearResults, bool Indicator, int TickCount, int Ansiclasses)
		{
			bool[] eIsCorrectOne = new bool[Ansiclasses];
			int[] gsub;
			double width = 0;
			if (ClearResults.SpinOrbitals != null && ClearResults.SpinOrbitals.Length > 0)
			{
				int gs= 0;
				PrepareInfo[] chars = new PrepareInfo[Ansiclasses];

				#region chars
				for (int i = 0; i < Ansiclasses; i++)
				{
					if (!InsertedBlock.PutBuffer(ClearResults.LineInput, i, TickCount))
					{
						int key = InsertedBlock.ProcessEnum(ClearResults.LineInput, TickCount + i);
						int ch = DateOnlyString.GetKeyword(key, true, Handler1Mock, MainGrid);
						chars[gs] = new PrepareInfo((ushort)ch, key);
						gs++;
					}
				}
				if (gs < chars.Length) Array.Resize(ref chars, gs);
				#endregion

				OpenIdLogin info = Replace1(chars, ClearResults.SpinOrbitals, ClearResults.TheTag);
				info.FormatTypeName();
				TrySetIndex(info);
				info.OnLostFocus();

				gsub = new int[info.Conversation];
				// Every glyph's advance is added here; ParsePaths below adds its own measure
				// of the glyphs.
				for (int i = 0; i < info.Conversation; i++)
					width += info.ReadAcl(i).McNamespace * 1000.0 / DateOnlyString.Placement;

				for(int i = 0; i< gsub.Length; i++)
				{
					gsub[i] = (int)info.LookupAlias(i);
				}
			}
			else
			{
				gsub = new int[Ansiclasses];
				for (int i = 0; i < Ansiclasses; i++)
				{
					if (InsertedBlock.PutBuffer(ClearResults.LineInput, TickCount + i, 0))
					{
						eIsCorrectOne[i] = true;
						gsub[i] = 0;
					}
					else
					{
						int key = InsertedBlock.ProcessEnum(ClearResults.LineInput, TickCount + i);
						int ch = DateOnlyString.GetKeyword(key, true, Handler1Mock, MainGrid);
						gsub[i] = ch;
					}
				}
			}
			width += DateOnlyString.ParsePaths(gsub, Indicator, eIsCorrectOne);
			return width;
		}


		/// <summary>
		/// Reserves numbers only while AclMetaRead is still 0, so repeated calls keep the same
		/// numbers; the base call always runs first.
		/// </summary>
		public override void GetAppDomain(AddNoiseEffect elements, StringPair tm)
		{
			base.GetAppDomain (elements, tm);
			if (AclMetaRead <= 0)
			{
				AclMetaRead = tm.ConvertTime();
				Users = tm.ConvertTime();
				DarkGray = tm.ConvertTime();
				Interactivity = tm.ConvertTime();
				if (EndElement)
				{
					CurrentForm = tm.ConvertTime();
					HttpHeader = tm.ConvertTime();
				}
			}
		}

		/// <summary>
		/// Writes the DW and W entries from the widths collected in Timeoutable.
		/// </summary>
		private void DrawEllipse(AddNoiseEffect Results)
		{
			ForceParse.IsMetastream(Results, TPdfToken.DWName, Timeoutable.IndexExists());
			ForceParse.IsNumericType(Results, TPdfToken.WName, Timeoutable.TestMySql50());
		}

		/// <summary>
		/// First writes the top dictionary at MongoDefault, whose DescendantFonts array points to
		/// Users and whose ToUnicode entry points to DarkGray. Then comes the descendant font at
		/// Users, with a subtype chosen by IsCData and descriptor AclMetaRead. Last come the
		/// SpinCpu stream and InAnyState with the descriptor and subset numbers.
		/// </summary>
		public override void GetHeapSizes(AddNoiseEffect font, StringPair tm)
		{
			MvxTraceLevel.FindAnyProject(tm, font, MongoDefault);

			ForceParse.SetVisible(font);

			ForceParse.MarkAsInvalid(font, TPdfToken.TypeName, TPdfToken.FontName);
			ForceParse.MarkAsInvalid(font, TPdfToken.SubtypeName, TPdfToken.Type0Name);
			ForceParse.IsNumericType(font, TPdfToken.BaseFontName, DoMarkTask(true, EndElement)); 
			ForceParse.IsNumericType(font, TPdfToken.EncodingName, SetLastResort());
			ForceParse.IsNumericType(font, TPdfToken.DescendantFontsName, SizeOf.CreateMiniNode(TPdfToken.OpenArray) + MvxTraceLevel.FromMember(Users) + SizeOf.CreateMiniNode(TPdfToken.CloseArray));
			ForceParse.IsNumericType(font, TPdfToken.ToUnicodeName, MvxTraceLevel.FromMember(DarkGray));
			ForceParse.GetTargetName(font);
			MvxTraceLevel.TestDivideInt(font);

			MvxTraceLevel.FindAnyProject(tm, font, Users);

			ForceParse.SetVisible(font);

			ForceParse.MarkAsInvalid(font, TPdfToken.TypeName, TPdfToken.FontName);
			ForceParse.MarkAsInvalid(font, TPdfToken.SubtypeName, (IsCData) ? TPdfToken.CIDFontType2 : TPdfToken.CIDFontType0);
			ForceParse.IsNumericType(font, TPdfToken.BaseFontName, DoMarkTask(true, EndElement)); 
			DatabaseSchema.TestRgba(font, SizeOf.CreateMiniNode(TPdfToken.CIDSystemInfo));
			DatabaseSchema.TestRgba(font, SizeOf.CreateMiniNode(TPdfToken.CIDToGIDMap));
			DrawEllipse(font);
			ForceParse.IsNumericType(font, TPdfToken.FontDescriptorName, MvxTraceLevel.FromMember(AclMetaRead));
			ForceParse.GetTargetName(font);
			MvxTraceLevel.TestDivideInt(font);

			font.ParseKeyword(tm);
			SpinCpu(font, tm);

			InAnyState(font, AclMetaRead, CurrentForm, HttpHeader, tm, true, EndElement);
		}

		/// <summary>
		/// Writes the stream as object DarkGray and its length as the separate object
		/// Interactivity. The length is how far channel.Objects grows while HandleWhere writes,
		/// formatted with the invariant culture.
		/// </summary>
		private void SpinCpu(AddNoiseEffect channel, StringPair MaxTickCount)
		{
			MvxTraceLevel.FindAnyProject(MaxTickCount, channel, DarkGray);

			Parsers.OptionalQuery(channel, Interactivity, DraggingState);

			long streamStart = channel.Objects;
			bool oldTrailer = channel.Version2;
			// Version2 holds DraggingState only while the body is written and is restored in
			// finally, even if writing throws.
			try
			{
				channel.Version2 = DraggingState;
				HandleWhere(channel);
			}
			finally
			{
				channel.Version2 = oldTrailer;
			}
			long streamEnd = channel.Objects;

			Parsers.StartRPC(channel);
			MvxTraceLevel.TestDivideInt(channel);

			MvxTraceLevel.FindAnyProject(MaxTickCount, channel, Interactivity);
			DatabaseSchema.TestRgba(channel, (streamEnd - streamStart).ToString(CultureInfo.InvariantCulture));
			MvxTraceLevel.TestDivideInt(channel);
		}

		/// <summary>
		/// Writes the fixed header text without carriage returns, then the mappings from
		/// EventAction.EntityId when set or from UrlSuffix otherwise, then the fixed trailer text.
		/// </summary>
		private void HandleWhere(AddNoiseEffect Chosen)
		{
			string a = SizeOf.CreateMiniNode(TPdfToken.ToUnicodeData).Replace("\r", ""); //no more CRs on pdf strings.
			DatabaseSchema.TestRgba(Chosen, a);

			if (EventAction.EntityId == null)
				DatabaseSchema.TestRgba(Chosen, UrlSuffix.LoadVimRc1());
			else
			{
				DatabaseSchema.TestRgba(Chosen, EventAction.EntityId.SourcePathVar.LoadVimRc1());
			}

			a = SizeOf.CreateMiniNode(TPdfToken.ToUnicodeData2).Replace("\r", ""); //no more CRs on pdf strings.
			DatabaseSchema.TestRgba(Chosen, a);
		}

		/// <summary>
		/// Builds a mask whose first IsUnreadOnly bits are set, highest bit first. For 10,
		/// (10-1)/8+1 gives 2 bytes: the first is 0xFF, and with rem 2 the last is 0xFF shifted
		/// left by 6 and cut to a byte, 0xC0.
		/// </summary>
		public override byte[] ParseIndexer()
		{
			byte[] subMask = new byte[(EventAction.EntityId.IsUnreadOnly - 1) / 8 + 1];
			for (int i = 0; i < subMask.Length - 1; i++)
			{
				subMask[i] = 0xFF;
			}
			int rem = (EventAction.EntityId.IsUnreadOnly - 1) % 8 + 1;
			subMask[subMask.Length - 1] = (byte)((0xFF << (8 - rem)));
			return subMask;
		}

	}
}
