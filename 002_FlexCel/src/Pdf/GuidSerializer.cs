/*
 * Writes single-byte TrueType fonts into a PDF. SudoOption holds the shared font data and writes
 * the font descriptor, the optional glyph bitmap stream and the scaled metrics. GuidSerializer
 * adds the font dictionary with its encoding, character range and widths. Text reaches
 * GuidSerializer through PreviousErrors, which turns characters into one-byte codes, records the
 * lowest and highest code, and marks each glyph used in embedded subsets. MiLightPurple reserves
 * object ids once; GetFieldSetter later writes the dictionary and then the descriptor, so all text
 * must be encoded first for the range and bitmap to be complete.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region ae7ded019de84a09aa5892b203a24cc0
	internal abstract class SudoOption : HomeInput
	#endregion ae7ded019de84a09aa5892b203a24cc0
	{
		#region 698463fd9dca4a5cbc661915da4c56cc
		/// <summary>
		/// Font tables read by every metric getter and glyph lookup; the constructor copies them
		/// from fontData.
		/// </summary>
		[Borrower] protected Assigner RpAssociations;
		[Borrower] protected HashSet<int> HttpHeader;
		[Borrower] protected RouteAttribute PtMaxSize;
		/// <summary>
		/// Copied from the constructor's embed argument and used as the stream flag while MinusKey2
		/// writes the bitmap; GuidSerializer passes its forceModern argument here.
		/// </summary>
		protected bool ClassLayouts;
		#endregion 698463fd9dca4a5cbc661915da4c56cc

		#region e9b05c07c6ea4c62a0862b2a2f819c9f
		/// <summary>
		/// Returns the bytes that MinusKey2 writes as the glyph bitmap stream.
		/// </summary>
		public abstract byte[] BookmarkAdded();
		#endregion e9b05c07c6ea4c62a0862b2a2f819c9f

		/// <summary>
		/// Encodes count characters of text, starting at start, into the bytes written for a text
		/// run.
		/// </summary>
		protected abstract byte[] PreviousErrors(string text, int start, int count);

		protected SudoOption(TUIFont baseFont, int glidePref, bool embed, bool makeSymbol, RouteAttribute fontData, TUIFontStyle clockMode, MvxStorePage cmap)
			:base(baseFont, glidePref, makeSymbol, cmap)
		{
			ClassLayouts = embed;
			PtMaxSize = fontData;

			RpAssociations = fontData.ErrorList;
			HttpHeader = fontData.RuleName;
			NodeContent = fontData.LoadFileSymbol;
			TokenString = clockMode;
		}

		#region f84d276938964774acd318aa41b6b3c0
		protected TUIFontStyle TokenString;
		#endregion f84d276938964774acd318aa41b6b3c0

		#region e70ba6ae8a17405fa194f52bdc32baf8
		protected override TUIFontStyle StartPost { get { return TokenString; }}
		#endregion e70ba6ae8a17405fa194f52bdc32baf8

		#region d3b300a20aab48558a53db643f53e50a
		/// <summary>
		/// True only when font data is present and its OpWithDelay flag is set; ToHexString needs
		/// this or DListSize to be true.
		/// </summary>
		public bool ArCJKFont
		{
			get
			{
				return RpAssociations != null  && RpAssociations.OpWithDelay;
			}
		}
		#endregion d3b300a20aab48558a53db643f53e50a

		#region 2f4f4ad0f04c467e89806d9c9f564c28
		public bool DListSize
		{
			get
			{
				return RpAssociations != null  && RpAssociations.DictBooleanDict;
			}
		}
		#endregion 2f4f4ad0f04c467e89806d9c9f564c28

		#region bffa83045d8f40c3802b968507fe3260
		/// <summary>
		/// Builds the PDF name of the font: a slash, then a subset tag ending in a plus sign only
		/// when the font is both embedded and subset, then the font name. An embedded bold subset
		/// of font X gives "/ABGVAB+X".
		/// </summary>
		protected string Route4(bool embed, bool makeSymbol)
		{
			string pdfFontName = "/";
			if(makeSymbol && embed)
			{
				pdfFontName += ThisExplicit();
			}
			pdfFontName += SparkleConfig.TestWrite(RpAssociations.DbInfo);
			return pdfFontName;
		}
		#endregion bffa83045d8f40c3802b968507fe3260

		#region 34cc863a1c3b425b978cbd69a3cb5d56
		/// <summary>
		/// Picks the tag from the bold and italic bits so each style variant of one font gets its
		/// own name: bold italic, italic, bold and plain each map to a different string.
		/// </summary>
		private string ThisExplicit()
		{
			if ((TokenString & TUIFontStyle.Italic) != 0)
			{
				if ((TokenString & TUIFontStyle.Bold) != 0)
					return "ABGVBI+";
				return "ABGVAI+";
			}

			if ((TokenString & TUIFontStyle.Bold) != 0)
				return "ABGVAB+";

			return "ABGVAA+";
		}
		#endregion 34cc863a1c3b425b978cbd69a3cb5d56

		#region ccebdf6a322c407f8dfead348fbdbd96
		/// <summary>
		/// Each metric getter multiplies a raw value from the font tables by 1000 and divides it by
		/// Border; a value of 1638 with Border 2048 gives 799.8.
		/// </summary>
		public override double ItemStar1()
		{
			return RpAssociations.JsmReadExpr*1000d/RpAssociations.Border;
		}
		#endregion ccebdf6a322c407f8dfead348fbdbd96

		#region 68b194c22dfe49b58204b1425f2800e3
		/// <summary>
		/// Uses the same value as the descriptor's Ascent entry, which rounds it, so 799.8 is
		/// written there as 800.
		/// </summary>
		public override double TestDecode()
		{
			return RpAssociations.IgnoreGroup*1000d/RpAssociations.Border;
		}
		#endregion 68b194c22dfe49b58204b1425f2800e3

		#region 451db329863f4c3a9a4c34f91b9dc5ab
		/// <summary>
		/// Uses the same value as the descriptor's Descent entry.
		/// </summary>
		public override double BalanceLeftDel()
		{
			return RpAssociations.StateAPI*1000d/RpAssociations.Border;
		}
		#endregion 451db329863f4c3a9a4c34f91b9dc5ab

		#region ab0e0c9aa3844261b4ac1f3bf6eaa395
		public override double AsJavaScript()
		{
			return RpAssociations.TraceList*1000d/RpAssociations.Border;
		}
		#endregion ab0e0c9aa3844261b4ac1f3bf6eaa395

		#region bde9cc19336c4a0c9edc3fac741c040d
		public override double AddListener()
		{
			return RpAssociations.InsertInt*1000d/RpAssociations.Border;
		}
		#endregion bde9cc19336c4a0c9edc3fac741c040d

		#region 2c11e34e161344de87880187dfb4e0fe
		public override double MakeLookupKey()
		{
			return RpAssociations.HandlesTest*1000d/RpAssociations.Border;
		}
		#endregion 2c11e34e161344de87880187dfb4e0fe

		#region 8e92c4594c21458ab1660a03ad9b290b
		public override double FromDocument()
		{
			return RpAssociations.AddScan*1000d/RpAssociations.Border;
		}
		#endregion 8e92c4594c21458ab1660a03ad9b290b

		#region fe63b748af744f3fa9c530cc151d3ccb
		/// <summary>
		/// Writes the font descriptor under fontDescriptorId, then the font data and, when needed,
		/// the glyph bitmap stream. Throws ErrFontNotSupported unless one of the two font-kind
		/// flags is set.
		/// </summary>
		protected void ToHexString(SecondChrome fontDictionary, int fontDescriptorId, int cidSetId, int cidSetLengthId, PopType pdfFile, bool embed, bool makeSymbol)
		{
			if(!ArCJKFont && !DListSize)
				PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, BaseFont.Name);

			BodyExpr.ErrorMessage4(pdfFile, fontDictionary, fontDescriptorId);

			NLogApiMerger.GetTokenSecret(fontDictionary);
			NLogApiMerger.HandleCreated(fontDictionary, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
			NLogApiMerger.Intercept(fontDictionary, TPdfToken.FontNameName, Route4(embed, makeSymbol));

			// The bounding box values come from the font's box, scaled with Border.
			string fontBBox = TPdfTokens.GetString(TPdfToken.OpenArray) + RpAssociations.GlossaryLists.WriteOutImages(RpAssociations.Border) + TPdfTokens.GetString(TPdfToken.CloseArray);

			NLogApiMerger.Intercept(fontDictionary, TPdfToken.FontBBoxName, fontBBox);

			// Ascent, Descent and CapHeight are rounded to whole units after scaling, while StemV
			// is always written as 80.
			NLogApiMerger.SetEnd(fontDictionary, TPdfToken.FontAscentName, (int)Math.Round(RpAssociations.IgnoreGroup*1000d/RpAssociations.Border));
			NLogApiMerger.SetEnd(fontDictionary, TPdfToken.FontDescentName, (int)Math.Round(RpAssociations.StateAPI*1000d/RpAssociations.Border));
			NLogApiMerger.SetEnd(fontDictionary, TPdfToken.CapHeightName, (int)Math.Round(RpAssociations.LogicDump*1000d/RpAssociations.Border));
			NLogApiMerger.Intercept(fontDictionary, TPdfToken.ItalicAngleName, PdfConvert.DoubleToString(RpAssociations.SortItemDefinitionByLanguage));
			NLogApiMerger.SetEnd(fontDictionary, TPdfToken.StemVName, 80);
			NLogApiMerger.SetEnd(fontDictionary, TPdfToken.FlagsName, RpAssociations.GetWidthsObject);

			if (embed)
			{
				// The key for the font file reference depends on the font kind; the referenced
				// object id comes from PtMaxSize.HandleEsc.
				TPdfToken metadata = DListSize? TPdfToken.WriteLineName : TPdfToken.ParseXmlName;
				NLogApiMerger.Intercept(fontDictionary, metadata, BodyExpr.NameContains(PtMaxSize.HandleEsc(fontDictionary, pdfFile)));

				// The bitmap reference is written only for embedded subsets when Dissoc is below
				// 3. The same test guards the MinusKey2 call below, so the reference and the
				// stream are written together.
				if (makeSymbol && (int)fontDictionary.Dissoc <3)
				{
					NLogApiMerger.Intercept(fontDictionary, TPdfToken.CIDSetName, BodyExpr.NameContains(cidSetId));
				}
			}
			NLogApiMerger.AddFieldLayout(fontDictionary);
			BodyExpr.SetUnchecked(fontDictionary);

			// The font data is written after the descriptor is closed, under the same name as the
			// descriptor's FontName.
			PtMaxSize.LongSize(fontDictionary, pdfFile, ClassLayouts, Route4(embed, makeSymbol));
			if  (embed && makeSymbol && (int)fontDictionary.Dissoc < 3)
				MinusKey2(fontDictionary, pdfFile, cidSetId, cidSetLengthId);
		}
		#endregion fe63b748af744f3fa9c530cc151d3ccb

		#region 503d0148b98948b0a757b39cc9cc4624
		/// <summary>
		/// Writes the glyph bitmap as a stream whose length is a separate object. The byte count is
		/// taken from the stream length before and after the data, then written under lengthId.
		/// </summary>
		public void MinusKey2(SecondChrome stream, PopType pdfFile, int cidSetId, int lengthId)
		{
			byte[] cidSetBytes = BookmarkAdded();

			BodyExpr.ErrorMessage4(pdfFile, stream, cidSetId);

			GuidUtil.ImportInto(stream, lengthId, ClassLayouts);

			long start = stream.Length;
			// IsStart is switched to ClassLayouts only for the data write and is restored in
			// finally, so an exception does not leave the stream in the other mode.
			bool oldIsStart = stream.IsStart;
			try
			{
				stream.IsStart = ClassLayouts;
				stream.TryGetBySecond(cidSetBytes);
			}
			finally
			{
				stream.IsStart = oldIsStart;
			}
			long end = stream.Length;

			GuidUtil.GetLambda(stream);
			BodyExpr.SetUnchecked(stream);

			BodyExpr.ErrorMessage4(pdfFile, stream, lengthId);

			// checked makes an overflowing difference throw rather than write a wrong length.
			HtmlOptions.AddUnwrapper(stream, checked(end - start).ToString(CultureInfo.InvariantCulture));
			BodyExpr.SetUnchecked(stream);
		}
		#endregion 503d0148b98948b0a757b39cc9cc4624

		#region bb23f2ca29c5488db6f6a2b3b34072b0
		/// <summary>
		/// Returns this font when its tables have a glyph for cid. Otherwise it asks Recall for the
		/// next candidate at this depth and searches that one with iterations raised by one.
		/// Returns null when there is no candidate.
		/// </summary>
		public override HomeInput DrawBorder(int cid, int iterations)
		{
			if (RpAssociations.GetContexts(cid))
				return this;

			var glyphImpl = Recall(iterations);
			if (glyphImpl != null)
				return glyphImpl.DrawBorder(cid, checked(iterations + 1));

			return null;
		}
		#endregion bb23f2ca29c5488db6f6a2b3b34072b0

		#region cf5f4b4e2de244bcbbf0328cbca19390
		/// <summary>
		/// Splits an embedded run at each adjacent glyph pair that has an entry in LogPos, so the
		/// pair's value goes between the pieces. Runs that are not embedded, or are empty, come
		/// back as one piece measured by ExecuteAsPost.
		/// </summary>
		protected DummyTypes DisposeScript(TypeRefProps sequential, int i, int count, bool embed)
		{
			if (embed && count > 0)
			{
				RpAssociations.StartReceiving();
				DummyTypes res = new DummyTypes();

				int start = 0;
				double sequentialWidth = 0;
				int cid = RpAssociations.TestOkFalse(sequential.AllowContinue[i], false, NodeContent, HttpHeader);

				int prevId = 0;
				// Each piece adds up the width of the glyphs in it. When the pair (prevId, cid)
				// has an entry, the piece ending at prevId is closed with the pair value scaled by
				// 1000/Border, and the next piece starts at j. For four characters where only pair
				// (1,2) has an entry, the pieces are [0..1] and [2..3].
				for (int j = 1; j < count; j++)
				{
					prevId = cid;
					cid = RpAssociations.TestOkFalse(sequential.AllowContinue[checked(i + j)], false, NodeContent, HttpHeader);
					sequentialWidth += RpAssociations.LocateOrder(prevId);
					uint h = ArgumentHelper.Chained(prevId, cid);

					if (RpAssociations.LogPos.TryGetValue(h, out int yesWidth))
					{
						res.RepeatPattern.Add(new Sequential(SparkleConfig.LoadCljScript(PreviousErrors(sequential.AllowContinue, i + start, j - start)), 0, 0, sequentialWidth, yesWidth * 1000d / RpAssociations.Border, 0, 0));
						start = j;
						sequentialWidth = 0;
					}
				}

				// The loop only adds the width of prevId, so the last glyph's width is added here;
				// the final piece gets no pair value.
				sequentialWidth += RpAssociations.LocateOrder(cid);
				res.RepeatPattern.Add(new Sequential(SparkleConfig.LoadCljScript(PreviousErrors(sequential.AllowContinue, i + start, count - start)), 0, 0, sequentialWidth, 0, 0, 0)); 
				return res;
			}

			return new DummyTypes(SparkleConfig.LoadCljScript(PreviousErrors(sequential.AllowContinue, i, count)), ExecuteAsPost(sequential, embed, i, count));
		}
		#endregion cf5f4b4e2de244bcbbf0328cbca19390
	}

	#region 88b11e85394c4948950be98261179e92
	/// <summary>
	/// Single-byte TrueType font: each character becomes one byte, and the dictionary carries
	/// FirstChar, LastChar and a Widths array.
	/// </summary>
	internal class GuidSerializer : SudoOption
	#endregion 88b11e85394c4948950be98261179e92
	{
		/// <summary>
		/// Bitmap with one bit per glyph id, most significant bit first. It starts as 128, so glyph
		/// 0 is always marked.
		/// </summary>
		List<byte> TagNoWrap = new List<byte>();
		private readonly bool Faulted;
		private readonly bool ObjectTypes;

		#region ae95f8f464924fb88dcb7ac53e2b811b
		/// <summary>
		/// Lowest and highest byte code written so far; IOError stays -1 until text is encoded.
		/// They become FirstChar and LastChar.
		/// </summary>
		protected int IOError;
		protected int CreateIndexes;
		/// <summary>
		/// Object ids that MiLightPurple reserves for the descriptor, the bitmap stream and its
		/// length.
		/// </summary>
		private int IsInChange;
		private int VnodeState;
		private int FinishedTokenQ;
		#endregion ae95f8f464924fb88dcb7ac53e2b811b

		public GuidSerializer(TUIFont baseFont, int glidePref, bool embed, TFontSubset subsettype, bool forceModern, bool makeSymbol, RouteAttribute fontData, TUIFontStyle clockMode, MvxStorePage cmap)
			:base(baseFont, glidePref, forceModern, makeSymbol, fontData, clockMode, cmap)
		{
			Faulted = embed;
			// Glyphs are recorded in the bitmap only when embed is set and the subset mode is
			// Subset.
			ObjectTypes = subsettype == TFontSubset.Subset;

			IOError = -1;
			CreateIndexes = 0;

			TagNoWrap.Add(128);
		}

		#region dcbc141843bf469592b5e6783e6bef5c
		private static string TestLength8()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}
		#endregion dcbc141843bf469592b5e6783e6bef5c

		#region 4d6501a03e65415bbf8faa1caa2cec87
		private static string TablesHeap()
		{
			return TPdfTokens.GetString(TPdfToken.TrueTypeName);
		}
		#endregion 4d6501a03e65415bbf8faa1caa2cec87

		#region 642333a32c2e48aba3b80e7f7e24678c
		/// <summary>
		/// Writes one rounded width per code from FirstChar to LastChar, mapping each code back
		/// through Type1Point2.AddParameters and the glyph lookup. With no text encoded it writes a
		/// single entry, for code 0.
		/// </summary>
		private void SplitNumbers(SecondChrome fontDictionary)
		{
			HtmlOptions.AddUnwrapper(fontDictionary, TPdfTokens.GetString(TPdfToken.WidthsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));

			int firstIndex = IOError;
			if (firstIndex < 0)
				firstIndex = 0;

			for(int i = firstIndex; i <= CreateIndexes; i++)
			{
				int gid = Type1Point2.AddParameters((byte)i);
				HtmlOptions.AddUnwrapper(fontDictionary, PdfConvert.CoordToString(System.Math.Round(RpAssociations.LocateOrder(RpAssociations.TestOkFalse(gid, false, NodeContent, HttpHeader)))));
			}

			HtmlOptions.AddUnwrapper(fontDictionary, TPdfTokens.GetString(TPdfToken.CloseArray));
		}
		#endregion 642333a32c2e48aba3b80e7f7e24678c

		#region d856ffa02f744b54a02418a2e57dd5ba
		internal override DummyTypes GetErrmsg(TypeRefProps sequential, int i, int count, bool embed)
		{
			return DisposeScript(sequential, i, count, embed);
		}
		#endregion d856ffa02f744b54a02418a2e57dd5ba

		#region eaf921a9f4af4c1b87246bc6d1f90eec
		/// <summary>
		/// Besides returning the byte codes, widens the code range and, for embedded subsets, marks
		/// each character's glyph. text must hold at least start+count characters.
		/// </summary>
		protected override byte[] PreviousErrors(string text, int start, int count)
		{
			var bz =  new byte[count];
			for (int i = start; i < checked(start + count); i++)
			{
				int cid = text[i];
				byte cid2 = Type1Point2.WriteHeaders(cid);
				bz[checked(i - start)] = cid2;

				if (IOError < 0 || cid2 < IOError)
				{
					IOError = cid2;
				}

				if (cid2 > CreateIndexes)
				{
					CreateIndexes = cid2;
				}

				if (Faulted && ObjectTypes)
				{
					int gid = PtMaxSize.IsIgnored(cid);
					TestHour(gid);
				}
			}

			return bz;
		}
		#endregion eaf921a9f4af4c1b87246bc6d1f90eec

		#region c2430eb3d07f4a18b4da7731e17fca17
		/// <summary>
		/// Sets the bit for gid, first growing the list with zero bytes. For gid 10 this is byte 1,
		/// bit 2 from the top, mask 0x20.
		/// </summary>
		private void TestHour(int gid)
		{
			int bytepos = gid / 8;
			for(int i = TagNoWrap.Count; i <= bytepos; i++)
			{
				TagNoWrap.Add(0);
			}

			int nibble = gid %8;
			TagNoWrap[bytepos] |= (byte) ((1 << (7-nibble)));
		}
		#endregion c2430eb3d07f4a18b4da7731e17fca17

		#region 4b6c806fef3540dc8f43baa84f15659f
		/// <summary>
		/// Maps each character to a glyph id, with true as TestOkFalse's second argument, and lets
		/// the font tables measure the whole line.
		/// </summary>
		public override double ExecuteAsPost(TypeRefProps sequential, bool embed, int atIndex, int count)
		{
			int[] cids = new int[count];
			bool[] unhandledChars = new bool[count];

			for (int i = 0; i < count; i++)
			{
				cids[i] = RpAssociations.TestOkFalse(sequential.AllowContinue[checked(atIndex + i)], true, NodeContent, HttpHeader);
			}
			
			return RpAssociations.GetTextLine(cids, embed, unhandledChars);
		}
		#endregion 4b6c806fef3540dc8f43baa84f15659f

		#region f60d78a1364d42af90ff5637bed7bc62
		/// <summary>
		/// Reserves ids only while IsInChange is not yet positive. The bitmap ids are reserved only
		/// for embedded subsets below Dissoc 3, which matches the test in ToHexString.
		/// </summary>
		public override void MiLightPurple(SecondChrome stream, PopType pdfFile)
		{
			base.MiLightPurple(stream, pdfFile);
			if (IsInChange <= 0)
			{
				IsInChange = pdfFile.TestFunctions();
				if (ObjectTypes && Faulted && (int)stream.Dissoc < 3)
				{
					VnodeState = pdfFile.TestFunctions();
					FinishedTokenQ = pdfFile.TestFunctions();
				}
			}
		}
		#endregion f60d78a1364d42af90ff5637bed7bc62

		#region 6f5ca557a2244545882821f6bdca76ec
		/// <summary>
		/// Writes the font dictionary, closes it, and then writes the descriptor with the ids from
		/// MiLightPurple. It reads the code range and the bitmap, so all text must be encoded
		/// before it runs.
		/// </summary>
		public override void GetFieldSetter(SecondChrome fontDictionary, PopType pdfFile)
		{
			BodyExpr.ErrorMessage4(pdfFile, fontDictionary, Lighting);

			NLogApiMerger.GetTokenSecret(fontDictionary);
			NLogApiMerger.HandleCreated(fontDictionary, TPdfToken.TypeName, TPdfToken.FontName);
	
			NLogApiMerger.Intercept(fontDictionary, TPdfToken.SubtypeName, TablesHeap());
			NLogApiMerger.Intercept(fontDictionary, TPdfToken.BaseFontName, Route4(Faulted, ObjectTypes));
			// The Encoding entry is left out when AsUInt64 returns true.
			if (!RpAssociations.AsUInt64())
			{
				NLogApiMerger.Intercept(fontDictionary, TPdfToken.EncodingName, TestLength8());
			}

			long firstIndex = IOError;
			if (firstIndex < 0)
				firstIndex = 0;

			NLogApiMerger.Intercept(fontDictionary, TPdfToken.FirstCharName, PdfConvert.LongToString(firstIndex));
			NLogApiMerger.Intercept(fontDictionary, TPdfToken.LastCharName, PdfConvert.LongToString(CreateIndexes));
			NLogApiMerger.Intercept(fontDictionary, TPdfToken.FontDescriptorName, BodyExpr.NameContains(IsInChange));

			SplitNumbers(fontDictionary);

			NLogApiMerger.AddFieldLayout(fontDictionary);
			BodyExpr.SetUnchecked(fontDictionary);

			fontDictionary.AddEnvelope(pdfFile);
			ToHexString(fontDictionary, IsInChange, VnodeState, FinishedTokenQ, pdfFile, Faulted, ObjectTypes);
		}
		#endregion 6f5ca557a2244545882821f6bdca76ec

		#region 0262669d93ef4b9c97a9db5f1d031d12
		/// <summary>
		/// Pads the bitmap with zero bytes until it reaches byte TestFetchDBRef()/8, then returns a
		/// copy of it.
		/// </summary>
		public override byte[] BookmarkAdded()
		{
			int bytepos = PtMaxSize.TestFetchDBRef() / 8;
			for(int i = TagNoWrap.Count; i <= bytepos; i++)
			{
				TagNoWrap.Add(0);
			}

			return TagNoWrap.ToArray();
		}
		#endregion 0262669d93ef4b9c97a9db5f1d031d12
	}
}
