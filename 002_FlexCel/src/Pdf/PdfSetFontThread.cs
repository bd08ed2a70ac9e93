/*
 * Provides two font writers for PDF output. SomeInput writes a Type0 font with a CIDFontType2
 * descendant, two-byte codes and a ToUnicode stream, after JobPaused has reserved the object ids.
 * It records used characters through LogWithEventID and measures text through a chain of fallback
 * fonts. IconState refers to a non-embedded standard font chosen from the font's name and style.
 * Its metrics come from fixed tables, and it records no glyphs.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UIStrings = System.Collections.Generic.Dictionary<int, System.Text.StringBuilder>;
using System.Globalization;
using FlexCel.Core;


namespace FlexCel.Pdf
{
	#region SomeInput
	internal class SomeInput :Invocation
	{
		/// <summary>
		/// Collects code-to-code-point pairs that ReadObjectId writes into the ToUnicode stream
		/// when ConferenceInfo.PositiveTab is null.
		/// </summary>
		private Int128 OverlayPrivate;
		private int Transactional;
		private int RandomGuid;
		private int HostFactories;
		private int ForceJson;
		private int XmlContent;
		private int NonDBFile;

		/// <summary>
		/// Collects each used code with its width value; CreateWithTag writes these as the DW and W
		/// entries.
		/// </summary>
		private SendMailJob IsGroupingKey;
		private bool ObjectList;

		public SomeInput(FlexCel.Core.TUIFont tUIFont, int minSize, TFontSubset fontSubSet, bool removeMZF, bool lastCellWasEmpty, 
			FakeResolver readStream, FlexCel.Core.TUIFontStyle sfntStyle, 
			TracePage isBold):
			base(tUIFont, minSize, removeMZF, lastCellWasEmpty, readStream, sfntStyle, isBold)
		{
			IsGroupingKey = new SendMailJob();
			OverlayPrivate = new Int128();
			// True only for TFontSubset.Subset; JobPaused then reserves two extra ids and
			// RotateImageCW passes the flag to QueueRebuild and Reorder.
			ObjectList = fontSubSet == TFontSubset.Subset;
		}

		private static string WinAnsiEncodingName()
		{
			return TPdfTokens.GetString(TPdfToken.IdentityHName);
		}

	

		/// <summary>
		/// Writes val big-endian, keeping only its low 16 bits: val 0x1234 puts 0x12 at bPos and
		/// 0x34 at bPos + 1.
		/// </summary>
		internal static void WriteWord(byte[] b, int bPos, int val)
		{
			b[bPos + 1] = (byte)val;
			b[bPos] = (byte)(val >> 8);
		}


		/// <summary>
		/// Emits two bytes per code. A surrogate pair consumes two chars but yields one code, so
		/// the buffer sized for two bytes per char is trimmed: "a" plus one pair gives 4 bytes, not
		/// 6.
		/// </summary>
		internal override byte[] AppendChild(string s)
		{
			byte[] b = new byte[2 * s.Length];
			int pos = 0;
			int bPos = 0;
			while (pos < s.Length)
			{
				if (BazView.TestTwoSymbols(s, pos))
				{
					int cp = BazView.Quantize(s, pos);
					int h = Writer.SimpleTest(cp, true);
					WriteWord(b, bPos, ConferenceInfo.ReadAttribulte(h, cp));

					bPos += 2;
					pos += 2;
				}
				else
				{
					int h = Writer.SimpleTest(s[pos], true);
					WriteWord(b, bPos, ConferenceInfo.ReadAttribulte(h, s[pos]));

					bPos += 2;
					pos++;
				}
			}
			if (bPos < b.Length) Array.Resize(ref b, bPos);
			return b;
		}


		/// <summary>
		/// A char for which BazView.ObjectEvents holds adds nothing. A code point that CheckVersion
		/// assigns to another font is measured by that font and added directly. Only the rest go to
		/// Writer.KeywordCompare as glyph values, with the skipped slots zeroed and flagged.
		/// </summary>
		public override double AnchorDeleted(string s)
		{
			double result = 0;
			int[] unicodeVector = new int[s.Length];
			bool[] noNeedToSubset = new bool[s.Length];
			
			for (int i = 0; i < unicodeVector.Length; i++)
			{
				if (BazView.ObjectEvents(s, i))
				{
					noNeedToSubset[i] = true;
					unicodeVector[i] = 0;
				}
				else
				{
					int cp = BazView.Quantize(s, i);
					ModuleReader sf = CheckVersion(cp, 0);
					if (sf != this && sf != null)
					{
						result += sf.AnchorDeleted(BazView.WaitForResult(cp));
						noNeedToSubset[i] = true;
						unicodeVector[i] = 0;
					}
					else
						unicodeVector[i] = Writer.SimpleTest(cp, true);
				}
			}
			return result + Writer.KeywordCompare(unicodeVector, noNeedToSubset);
		}

		#region ErrorHandling

		/// <summary>
		/// Unlike AppendChild and AnchorDeleted, this maps each char on its own, with no
		/// surrogate-pair handling.
		/// </summary>
		public override TGlyphClass[] Autofac(string s)
		{
			int[] unicodeVector = new int[s.Length];

			for (int i = 0; i < unicodeVector.Length; i++)
			{
				unicodeVector[i] = Writer.SimpleTest(s[i], false);
			}

			return Writer.Test0x0(s, unicodeVector);
		}

		/// <summary>
		/// The Transactional &lt;= 0 guard makes repeated calls keep the first ids. RotateImageCW
		/// writes references to these ids, so this must run before it.
		/// </summary>
		public override void JobPaused(OwinConstants w, BinderWrapper font)
		{
			base.JobPaused(w, font);

			if (Transactional <= 0)
			{
				Transactional = font.FileSearch();
				RandomGuid = font.FileSearch();
				HostFactories = font.FileSearch();
				ForceJson = font.FileSearch();
				if (ObjectList)
				{
					XmlContent = font.FileSearch();
					NonDBFile = font.FileSearch();
				}
			}
		}

		private void CreateWithTag(OwinConstants s)
		{
			AnyActionMatch.ClassNameTest(s, TPdfToken.DWName, IsGroupingKey.IsReachable());
			AnyActionMatch.CreateBaseName(s, TPdfToken.WName, IsGroupingKey.DiscoverAsync());
		}

		/// <summary>
		/// Writes the Type0 font at NewNode, then its CIDFontType2 descendant at RandomGuid. That
		/// descendant points to the descriptor at Transactional, which Reorder writes last together
		/// with XmlContent and NonDBFile.
		/// </summary>
		public override void RotateImageCW(OwinConstants w, BinderWrapper xref)
		{
			FooRegistry.ShowStats(xref, w, NewNode);
			AnyActionMatch.GetLocalCount(w);
			AnyActionMatch.ScanChildren(w, TPdfToken.TypeName, TPdfToken.FontName);
			AnyActionMatch.ScanChildren(w, TPdfToken.SubtypeName, TPdfToken.Type0Name);
			AnyActionMatch.CreateBaseName(w, TPdfToken.BaseFontName, QueueRebuild(true, ObjectList));
			AnyActionMatch.CreateBaseName(w, TPdfToken.EncodingName, WinAnsiEncodingName());
			AnyActionMatch.CreateBaseName(w, TPdfToken.DescendantFontsName, TPdfTokens.GetString(TPdfToken.OpenArray) + FooRegistry.BindCommand(RandomGuid) + TPdfTokens.GetString(TPdfToken.CloseArray));
			AnyActionMatch.CreateBaseName(w, TPdfToken.ToUnicodeName, FooRegistry.BindCommand(HostFactories));
			AnyActionMatch.EndObject(w);
			FooRegistry.SkipsComments(w);

			FooRegistry.ShowStats(xref, w, RandomGuid);
			AnyActionMatch.GetLocalCount(w);
			AnyActionMatch.ScanChildren(w, TPdfToken.TypeName, TPdfToken.FontName);
			AnyActionMatch.ScanChildren(w, TPdfToken.SubtypeName, TPdfToken.CIDFontType2Name);
			AnyActionMatch.CreateBaseName(w, TPdfToken.BaseFontName, QueueRebuild(true, ObjectList));
			ConcreteObject.KeySet(w, TPdfTokens.GetString(TPdfToken.CIDSystemInfo));
			ConcreteObject.KeySet(w, TPdfTokens.GetString(TPdfToken.CIDToGIDMap));
			CreateWithTag(w);
			AnyActionMatch.CreateBaseName(w, TPdfToken.FontDescriptorName, FooRegistry.BindCommand(Transactional));
			AnyActionMatch.EndObject(w);
			FooRegistry.SkipsComments(w);

			w.ReadSemantics(xref);
			NewJob(w, xref);
			Reorder(w, Transactional, XmlContent, NonDBFile, xref, true, ObjectList);

		}

		/// <summary>
		/// Writes the ToUnicode stream at HostFactories with its Length as an indirect reference to
		/// ForceJson. The length is known only after the stream body is written, so the ForceJson
		/// object comes afterwards. Example: WarningsCount 1000 before the body and 1450 after
		/// writes 450.
		/// </summary>
		private void NewJob(OwinConstants w, BinderWrapper xref)
		{
			FooRegistry.ShowStats(xref, w, HostFactories);

			JToken.OnRenamed(w, ForceJson, Navigation);
			long pos = w.WarningsCount;
			bool oldDontSubsetBool = w.BoolPrimitive;
			// BoolPrimitive is switched to Navigation only for the body; the finally block
			// restores it even if writing throws.
			try
			{
				w.BoolPrimitive = Navigation;
				ReadObjectId(w);
			}
			finally
			{
				w.BoolPrimitive = oldDontSubsetBool;
			}
			long length = w.WarningsCount;
			JToken.DrawText(w);
			FooRegistry.SkipsComments(w);

			FooRegistry.ShowStats(xref, w, ForceJson);
			ConcreteObject.KeySet(w, (length - pos).ToString(CultureInfo.InvariantCulture));
			FooRegistry.SkipsComments(w);
		}


		private void ReadObjectId(OwinConstants w)
		{
			// The carriage returns are removed from both fixed parts, so the stream only has the
			// line breaks left after that removal.
			string s = TPdfTokens.GetString(TPdfToken.ToUnicodeData).Replace("\r", string.Empty);
			ConcreteObject.KeySet(w, s);

			if (ConferenceInfo.PositiveTab == null)
			{
				ConcreteObject.KeySet(w, OverlayPrivate.GetEventProps());
			}
			else
			{
				ConcreteObject.KeySet(w, ConferenceInfo.PositiveTab.NormalCaret.GetEventProps());
			}

			s = TPdfTokens.GetString(TPdfToken.ToUnicodeData2).Replace("\r", string.Empty);
			ConcreteObject.KeySet(w, s);
		}


		/// <summary>
		/// Builds a bitmap with the first CtorParams bits set, most significant bit first. Example
		/// with CtorParams 10: lenBits = 9 / 8 + 1 = 2, the first byte is 255, restBits = 9 % 8 + 1
		/// = 2, and the last byte is (byte)(255 &lt;&lt; 6) = 0xC0. With CtorParams 8 the single
		/// byte is 255.
		/// </summary>
		public override byte[] SetNewModifier()
		{
			int lenBits = (ConferenceInfo.PositiveTab.CtorParams - 1) / 8 + 1; //We need the "ceil" of quotient.
			byte[] glyphsUsed = new byte[lenBits];



			for (int i = 0; i < glyphsUsed.Length - 1; i++)
			{
				glyphsUsed[i] = 255;
			}
			int restBits = (ConferenceInfo.PositiveTab.CtorParams - 1) % 8 + 1;
			glyphsUsed[glyphsUsed.Length - 1] = (byte)(255 << (8 - restBits));
			return glyphsUsed;
		}

		/// <summary>
		/// If this font lacks the glyph, the fallback at fallbackLevel is tried, recursing one
		/// level deeper. A fallback that accepts it ends the call with true. Otherwise the code
		/// point is still recorded here when the glyph is valid or this is the top-level font. The
		/// result is whether this font itself has the glyph.
		/// </summary>
		public override bool LogWithEventID(int codePoint, int fallbackLevel)
		{
			bool isValid = Writer.LoggerTest(codePoint);

			if (!isValid)
			{
				ModuleReader sf = BalanceLeftDel(fallbackLevel);
				if (sf != null && sf.LogWithEventID(codePoint, fallbackLevel + 1)) return true;
			}
			if (isValid || fallbackLevel == 0)
			{
				int unicode = Writer.SimpleTest(codePoint, true);
				int code = ConferenceInfo.ReadAttribulte(unicode, codePoint);

				IsGroupingKey.AddKeyAndValue((char)code, Writer.StaleQueries(unicode));
				OverlayPrivate.AddActionFor(code, codePoint);
			}
			return isValid;
		}

		/// <summary>
		/// Registers every code point of s with the top-level font, treating a surrogate pair as
		/// one code point.
		/// </summary>
		public override void IntSpecGroups(string s)
		{
			int pos = 0;
			while (pos < s.Length)
			{
				if (BazView.TestTwoSymbols(s, pos))
				{
					LogWithEventID(BazView.Quantize(s, pos), 0);
					pos += 2;
				}
				else
				{
					LogWithEventID(s[pos], 0);
					pos++;
				}
			}
		}
		#endregion
	}
	#endregion

	#region IconState
	//This class uses the built in fonts on pdf (symbol, serif, sans, "courier new")
	//This would save some space to the document, as it uses non-embedded fonts.
	internal class IconState :ModuleReader
	{
		/// <summary>
		/// Picks the family chosen in the constructor; its numeric value indexes the four static
		/// metric tables below.
		/// </summary>
		private Candidate UserStreamAcl;
		private int[] LineUp;
		private TLayoutTable ChecksumSize;

		/// <summary>
		/// Each table holds four values read by (int)UserStreamAcl in NotifyHit, MediaBubbling4,
		/// ViewEngine and AddToSetEach.
		/// </summary>
		private static readonly int[] MethodMapKey = new int[] { 683, 718, 693, 629 };
		private static readonly int[] Profiles = new int[] { 217, 207, 216, 157 };
		private static readonly int[] IsReadMode = new int[] {-100, -100, -100, -100 };
		private static readonly int[] Hashing = new int[] { 150, 150, 150, 0 };


		public IconState(FlexCel.Core.TUIFont font, int statusLine, bool copyOnWrite, TracePage bestCandidate)
			: base(font, statusLine, copyOnWrite, bestCandidate)
		{
			// Spaces are removed and the name is upper-cased, so "Courier New" becomes
			// ";COURIERNEW;". The semicolons make a match need a whole entry of a
			// semicolon-separated list, not part of a longer name. Names in no list fall back to
			// Helvetica.
			string Face = ";" + font.Name.Replace(" ", string.Empty).ToUpperInvariant() + ";";
			if (TPdfTokens.GetString(TPdfToken.StSymbolFonts).IndexOf(Face, StringComparison.Ordinal) >= 0)
			{
				IconSupported = TPdfTokens.GetString(TPdfToken.PsSymbol);
				UserStreamAcl = Candidate.Newest;
			}
			else if (TPdfTokens.GetString(TPdfToken.StSerifFonts).IndexOf(Face, StringComparison.Ordinal) >= 0)
			{
				IconSupported = TPdfTokens.GetString(TPdfToken.PsTimes);
				UserStreamAcl = Candidate.TypeResolver;
			}
			else if (TPdfTokens.GetString(TPdfToken.StFixedFonts).IndexOf(Face, StringComparison.Ordinal) >= 0)
			{
				IconSupported = TPdfTokens.GetString(TPdfToken.PsCourier);
				UserStreamAcl = Candidate.VERSION;
			}
			else
			{
				IconSupported = TPdfTokens.GetString(TPdfToken.PsHelvetica);
				UserStreamAcl = Candidate.AdditionalArgs;
			}
			LineUp = ModuleForNancy.GenConstant(UserStreamAcl, UserData);

			// ChecksumSize is set only when InvalidMinute holds; otherwise it stays null when
			// passed to the SqlQueryPager calls.
			if (InvalidMinute) ChecksumSize = ModuleForNancy.UnmapMember(UserStreamAcl, UserData);

		}


		internal override byte[] AppendChild(string s)
		{
			return BazView.EmitOperator(s);
		}


		/// <summary>
		/// The name is compared from index 1 to skip the "/". Only the serif family gets a Roman
		/// suffix when neither bold nor italic, while sans and mono then keep the bare name.
		/// Example: a bold italic serif gives "/" plus PsTimes plus PsBoldItalic.
		/// </summary>
		private string OnClose()
		{
			string result = "/" + IconSupported;

			if (string.Compare(result, 1, TPdfTokens.GetString(TPdfToken.PsTimes), 0, result.Length, StringComparison.CurrentCulture) == 0) //serif.
			{
				if ((UserData & FlexCel.Core.TUIFontStyle.Italic) != 0)
				{
					if ((UserData & FlexCel.Core.TUIFontStyle.Bold) != 0)
						result += TPdfTokens.GetString(TPdfToken.PsBoldItalic);
					else
						result += TPdfTokens.GetString(TPdfToken.PsItalic);
				}
				else
				{
					if ((UserData & FlexCel.Core.TUIFontStyle.Bold) != 0)
						result += TPdfTokens.GetString(TPdfToken.PsBold);
					else
						result += TPdfTokens.GetString(TPdfToken.PsRoman);
				}
			}
			else  //sans or mono
			{
				if ((UserData & FlexCel.Core.TUIFontStyle.Italic) != 0)
				{
					if ((UserData & FlexCel.Core.TUIFontStyle.Bold) != 0)
						result += TPdfTokens.GetString(TPdfToken.PsBoldOblique);
					else
						result += TPdfTokens.GetString(TPdfToken.PsOblique);
				}
				else
				{
					if ((UserData & FlexCel.Core.TUIFontStyle.Bold) != 0)
						result += TPdfTokens.GetString(TPdfToken.PsBold);
				}
			}
			return result;

		}

		private static string LogMessage()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}

		#region ErrorHandling

		/// <summary>
		/// Returns this font when BazView.Subsumes accepts the code point. Otherwise it walks the
		/// fallback chain one level at a time and returns null when no fallback exists.
		/// </summary>
		public override ModuleReader CheckVersion(int CorAppDomain2, int BaseCodec)
		{
			if (BazView.Subsumes(CorAppDomain2))
				return this;

			ModuleReader sf = BalanceLeftDel(BaseCodec);
			if (sf != null)
			{
				return sf.CheckVersion(CorAppDomain2, BaseCodec + 1);
			}

			return null;
		}

		public override TGlyphClass[] Autofac(string s)
		{
			//We don't subset the standard fonts.
			byte[] help = BazView.EmitOperator(s);
			int[] unicodeVector = new int[help.Length];
			for (int i = 0; i < s.Length; i++)
			{
				unicodeVector[i] = help[i];
			}


			return SqlQueryPager.CancelAll(s, unicodeVector, ChecksumSize, 1000d);
		}

		/// <summary>
		/// Every noNeedToSubset entry stays false, and 1000d is passed as the scale along with the
		/// LineUp and ChecksumSize tables.
		/// </summary>
		public override double AnchorDeleted(string s)
		{
			byte[] help = BazView.EmitOperator(s);
			int[] unicodeVector = new int[help.Length];
			bool[] noNeedToSubset = new bool[help.Length];
			for (int i = 0; i < s.Length; i++)
			{
				unicodeVector[i] = help[i];
			}
			return SqlQueryPager.FreeCachedData(unicodeVector, LineUp, ChecksumSize, 1000d, noNeedToSubset);
		}

		public override double AddToSetEach()
		{
			return Hashing[(int)UserStreamAcl];
		}

		public override double NotifyHit()
		{
			return MethodMapKey[(int)UserStreamAcl];
		}

		public override double MediaBubbling4()
		{
			return Profiles[(int)UserStreamAcl];
		}

		public override double ViewEngine()
		{
			return IsReadMode[(int)UserStreamAcl];
		}
		#endregion

		/// <summary>
		/// Writes only a Type1 font dictionary with BaseFont and Encoding, with no descriptor or
		/// font stream.
		/// </summary>
		public override void RotateImageCW(OwinConstants w, BinderWrapper xref)
		{
			FooRegistry.ShowStats(xref, w, NewNode);
			AnyActionMatch.GetLocalCount(w);
			AnyActionMatch.ScanChildren(w, TPdfToken.TypeName, TPdfToken.FontName);

			AnyActionMatch.ScanChildren(w, TPdfToken.SubtypeName, TPdfToken.Type1Name);
			AnyActionMatch.CreateBaseName(w, TPdfToken.BaseFontName, OnClose());
			AnyActionMatch.CreateBaseName(w, TPdfToken.EncodingName, LogMessage());

			AnyActionMatch.EndObject(w);
			FooRegistry.SkipsComments(w);
		}


		/// <summary>
		/// Always false and records nothing, because this font keeps no set of used glyphs.
		/// </summary>
		public override bool LogWithEventID(int codePoint, int fallbackLevel)
		{
			return false;
		}


		public override void IntSpecGroups(string s)
		{
		}
	}
	#endregion
}
