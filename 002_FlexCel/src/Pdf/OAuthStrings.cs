/*
 * Writes text with a composite font whose two-byte codes are derived from glyph ids, and produces
 * the PDF objects that describe it. While text is encoded, AddChar records each code's Unicode
 * value in unicodeMap and its width in Widths; HttpsRequest later writes these as the ToUnicode
 * stream and the W array. When the text carries tags and TopHeight.DeleteObject is true, measuring
 * and encoding go through a shaped sequence that can split runs by glyph offsets; otherwise the
 * base class handles them. AnyCpuModule must run before HttpsRequest, because the object ids it
 * reserves stay zero until then.
 */
using System;
using System.Globalization;
using System.Runtime;
using FlexCel.Core;
using System.Drawing.Imaging;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal class OAuthStrings: Nominator
	{
		/// <summary>
		/// The code-to-Unicode and code-to-width records grow with every AddChar call and are read
		/// only when the font objects are written.
		/// </summary>
		private readonly DataBuilder unicodeMap;
		private readonly TimeSpanUnits Widths;

		/// <summary>
		/// These object ids stay zero until AnyCpuModule reserves them; the font file ids are only
		/// reserved for subset fonts.
		/// </summary>
		private int fontDescriptorId = 0;
		private int descendantFontId = 0;
		private int toUnicodeId = 0;
		private int toUnicodeLengthId = 0;
		private int fontFileId = 0;
		private int fontFileLengthId = 0;
		private readonly bool subsetFont;
		public OAuthStrings(TUIFont font, int symbolOffset, TFontSubset subset, bool allEmbedded, bool considerNotDefString, RegisterAbout considerNotDefAsUnicode, TUIFontStyle addStyle, BehaviorGraph settings)
			: base(font, symbolOffset, allEmbedded, considerNotDefString, considerNotDefAsUnicode, addStyle, settings)
		{
			Widths = new TimeSpanUnits();
			unicodeMap = new DataBuilder();
			subsetFont = subset == TFontSubset.Subset;
		}

		static private string GetEncodingName()
		{
			return TPdfTokens.GetString(TPdfToken.IdentityHName);
		}

		/// <summary>
		/// Writes the low 16 bits of the code, high byte first, so 0x1234 becomes 0x12 then 0x34.
		/// </summary>
		internal static void SetCharCode(byte[] shortCmap, int pos, int cIdent)
		{
			shortCmap[pos + 1] = (byte)cIdent;
			shortCmap[pos] = (byte)(cIdent >> 8);
		}

		internal override BigInt ProcessPost(OperationBase flags, int start, int length, bool returnStateForEachChar)
		{
			// Without tags, or when TopHeight.DeleteObject is false, the base encoding in
			// TestOneBinary is used.
			if (flags.PromptTags == null || flags.PromptTags.Length == 0 || !TopHeight.DeleteObject())
			{
				return TestOneBinary(flags, start, length, returnStateForEachChar);
			}
			SparkleBackend[] glyphs = GetGlyphs(flags.Reflection, start, length);

			return ProcessPostApproximate(glyphs, flags.PromptTags, flags.FilinfSize);
		}

		private BigInt ProcessPostApproximate(SparkleBackend[] glyphs, FakeSkillLU[] originalTags, FakeSkillLU[] originalChars)
		{
			double dx1 = 0;
			double dx2 = 0;
			double origSum = 0;
			double newSum = 0;
			double extraSum = 0;

			BigInt result = new BigInt();

			// The sequence steps run in the same order as in SplitValues: build, FromObjectUri,
			// ApplyFeatures, WriteReadWrite.
			LogEventInfo originalSeq = CreateSequence(glyphs, originalTags, originalChars);
			originalSeq.FromObjectUri();

			ApplyFeatures(originalSeq);

			originalSeq.WriteReadWrite();

			// Each glyph left after shaping takes two bytes, so the buffer matches the final glyph
			// count rather than the input length.
			byte[] runsUnICode = new byte[2 * originalSeq.AnotherInt];
			int currRun = 0;

			for (int i = 0; i < originalSeq.AnotherInt; i++)
			{
				ushort gl = originalSeq.AssertValid(i);
				AddChar(runsUnICode, i * 2, originalSeq.LogInfo(i), gl);

				// A run closes when this glyph's offsets differ from the previous glyph's or when
				// the previous glyph has NOrbitals set. The finished run gets the offsets of its
				// first glyph and the sums gathered so far.
				if (SomeSubValue(originalSeq, i) || (i > 0 && originalSeq.LogExpected(i - 1).NOrbitals))
				{
					if (currRun < i)
					{
						result.FlashKey.Add(new AsExpression(ProcessorMatch.SpecifiedTest(runsUnICode, false, currRun * 2, 2 * (i - currRun)),
							dx1, dx2, origSum, newSum, 0, extraSum));
					}
					// Offsets and advances are rescaled to 1000 units per QueryUrl; with a
					// QueryUrl of 2048, a PrevInAEL of 1024 gives dx1 = 500.
					dx1 = originalSeq.LogExpected(i).PrevInAEL * 1000d / TopHeight.QueryUrl;
					dx2 = originalSeq.LogExpected(i).WebmasterTools * 1000d / TopHeight.QueryUrl;
					origSum = 0;
					newSum = 0;
					extraSum = 0;
					currRun = i;
				}
				// origSum adds the nominal width of the glyph id and newSum adds the shaped
				// advance, so each run carries both.
				origSum += TopHeight.ColorizeLine(gl);
				newSum += originalSeq.LogExpected(i).WholeDocument * 1000d / TopHeight.QueryUrl;
				extraSum += originalSeq.LogExpected(i).ColorDict * 1000d / TopHeight.QueryUrl;
			}

			// The trailing run is emitted here, because the loop only emits a run when the next
			// one starts.
			if (currRun < originalSeq.AnotherInt)
			{
				int len = originalSeq.AnotherInt;
				result.FlashKey.Add(new AsExpression(ProcessorMatch.SpecifiedTest(runsUnICode, false, currRun * 2, 2 * (len - currRun)), dx1, dx2, origSum, newSum, 0, extraSum));
			}

			return result;
		}

		public static bool SomeSubValue(LogEventInfo sequence, int index)
		{
			TrieUriRouter current = sequence.LogExpected(index);
			// The first glyph has no neighbour, so its Version2 flag alone decides whether a run
			// starts with it.
			if (index == 0)
			{
				return current.Version2;
			}
			TrieUriRouter previous = sequence.LogExpected(index - 1);
			return current.PrevInAEL != previous.PrevInAEL || !(current.WebmasterTools == previous.WebmasterTools);
		}

		private LogEventInfo CreateSequence(SparkleBackend[] glyphs, FakeSkillLU[] tags, FakeSkillLU[] chars)
		{
			// GetPointer is called before the sequence is built, and FindDetail fills the sequence
			// afterwards.
			TopHeight.GetPointer();

			LogEventInfo seq = new LogEventInfo(glyphs, tags, chars);
			TopHeight.FindDetail(seq);
			return seq;
		}

		protected override byte[] ElementAt(string str, int start, int Length)
		{
			// Each code takes two bytes and each step consumes at least one char, so 2 * Length is
			// an upper bound. When ETagTuple.BogusReturn reports a two-char value at ptr, both
			// chars yield one code and the buffer is trimmed: three chars with one such pair give
			// 4 bytes instead of 6.
			byte[] shortCmap = new byte[2 * Length];
			int ptr = start;
			int j = 0;
			while (ptr < start + Length)
			{
				if (ETagTuple.BogusReturn(str, ptr))
				{
					int longChar = ETagTuple.ToProperty(str, ptr);

					int glyph = TopHeight.SetScrollData(longChar, true, TimerMessages, ConverterList);
					AddChar(shortCmap, j, new PropertyBase(longChar), glyph);
					j += 2;
					ptr += 2;
				}
				else
				{
					int glyph = TopHeight.SetScrollData(str[ptr], true, TimerMessages, ConverterList);
					AddChar(shortCmap, j, new PropertyBase((int)str[ptr]), glyph);
					j += 2;
					++ptr;
				}
			}
			if (j < shortCmap.Length) Array.Resize(ref shortCmap, j);
			return shortCmap;
		}

		private void AddChar(byte[] shortCmap, int pos, PropertyBase unicodeChar, int glyph)
		{
			// The code written comes from IoIncomplete.TestParse rather than the glyph id, and
			// that same code keys the Unicode and width records so they match the bytes in the
			// content.
			int cMapIndex = IoIncomplete.TestParse(glyph, unicodeChar);
			SetCharCode(shortCmap, pos, cMapIndex);

			unicodeMap.SetDisplayName(cMapIndex, unicodeChar);

			Widths.QueryableGroup((ushort)cMapIndex, TopHeight.ColorizeLine(glyph));
		}

		private SparkleBackend[] GetGlyphs(string line, int start, int length)
		{
			// Sized at 2 * length although at most length entries are filled; the array is trimmed
			// to count afterwards.
			SparkleBackend[] glyphs = new SparkleBackend[2 * length];
			int ptr = start;
			int count = 0;
			while (ptr < start + length)
			{
				if (ETagTuple.BogusReturn(line, ptr))
				{
					int longChar = ETagTuple.ToProperty(line, ptr);
					int glyph = TopHeight.SetScrollData(longChar, true, TimerMessages, ConverterList);
					glyphs[count] = new SparkleBackend((ushort)glyph, longChar);
					count++;
					ptr += 2;
				}
				else
				{
					int glyph = TopHeight.SetScrollData(line[ptr], true, TimerMessages, ConverterList);
					glyphs[count] = new SparkleBackend((ushort)glyph, (int)line[ptr]);
					count++;
					ptr++;
				}
			}
			if (count < glyphs.Length) Array.Resize(ref glyphs, count);
			return glyphs;
		}

		private void ApplyFeatures(LogEventInfo seq)
		{
			TopHeight.CtorBlank(seq);
		}

		public override double SplitValues(OperationBase text, bool kern, int start, int length)
		{
			bool[] skipped;
			int[] glyphIds;
			double sum = 0;
			// With tags, the glyphs go through the same shaped sequence as ProcessPostApproximate,
			// leaving out chars that ETagTuple.ConvertArray flags.
			if (text.PromptTags != null && text.PromptTags.Length != 0)
			{
				int count = 0;
				SparkleBackend[] glyphs = new SparkleBackend[length];
				for (int i = 0; i < length; i++)
				{
					if (!ETagTuple.ConvertArray(text.Reflection, i, start))
					{
						int ch = ETagTuple.ToProperty(text.Reflection, start + i);
						glyphs[count] = new SparkleBackend((ushort)TopHeight.SetScrollData(ch, true, TimerMessages, ConverterList), ch);
						count++;
					}
				}
				if (count < glyphs.Length) Array.Resize(ref glyphs, count);

				LogEventInfo seq = CreateSequence(glyphs, text.PromptTags, text.FilinfSize);
				seq.FromObjectUri();
				ApplyFeatures(seq);
				seq.WriteReadWrite();
				// Every glyph's shaped advance is added; FindBlob still measures every glyph
				// by its id.
				for (int i = 0; i < seq.AnotherInt; i++)
				{
					sum += seq.LogExpected(i).WholeDocument * 1000d / TopHeight.QueryUrl;
				}

				glyphIds = new int[seq.AnotherInt];
				skipped = new bool[seq.AnotherInt];
				for (int i = 0; i < glyphIds.Length; i++)
				{
					glyphIds[i] = seq.AssertValid(i);
				}
			}
			else
			{
				// Without tags, each flagged char keeps glyph 0 and is marked in skipped for
				// FindBlob, so positions stay aligned with the text.
				glyphIds = new int[length];
				skipped = new bool[length];
				for (int i = 0; i < length; i++)
				{
					if (ETagTuple.ConvertArray(text.Reflection, start + i, 0))
					{
						skipped[i] = true;
						glyphIds[i] = 0;
					}
					else
					{
						int ch = ETagTuple.ToProperty(text.Reflection, start + i);
						glyphIds[i] = TopHeight.SetScrollData(ch, true, TimerMessages, ConverterList);
					}
				}
			}
			return sum + TopHeight.FindBlob(glyphIds, kern, skipped);
		}

		public override void AnyCpuModule(CronTrigger page, DropModel writer)
		{
			base.AnyCpuModule(page, writer);

			// Ids are reserved only on the first call, so repeated calls reuse the same objects.
			if (fontDescriptorId <= 0)
			{
				fontDescriptorId = writer.UnscheduleJobs();
				descendantFontId = writer.UnscheduleJobs();
				toUnicodeId = writer.UnscheduleJobs();
				toUnicodeLengthId = writer.UnscheduleJobs();
				if (subsetFont)
				{
					fontFileId = writer.UnscheduleJobs();
					fontFileLengthId = writer.UnscheduleJobs();
				}
			}
		}

		private void WriteWidths(CronTrigger stream)
		{
			// DW receives the default width and W receives the per-code widths gathered by
			// AddChar.
			Topics.DoBothEdges(stream, TPdfToken.DWName, Widths.SelectSource());
			Topics.LoadDefault(stream, TPdfToken.WName, Widths.StubFile());
		}

		public override void HttpsRequest(CronTrigger page, DropModel writer)
		{
			// Three objects are written in turn. First comes the Type0 font with Identity-H
			// encoding, pointing to the descendant and ToUnicode ids. Next is the descendant CID
			// font with its widths and a descriptor reference, followed by the ToUnicode stream.
			// GetAuthToken then writes the descriptor and, for subsets, the font file.
			FakeProducer.MaxLinesTest(writer, page, MyRuntime);
			Topics.LoadResource(page);
			Topics.GetNamedValue(page, TPdfToken.TypeName, TPdfToken.FontName);
			Topics.GetNamedValue(page, TPdfToken.SubtypeName, TPdfToken.Type0Name);
			Topics.LoadDefault(page, TPdfToken.BaseFontName, MethodAttr(true, subsetFont));
			Topics.LoadDefault(page, TPdfToken.EncodingName, GetEncodingName());
			Topics.LoadDefault(page, TPdfToken.DescendantFontsName, TPdfTokens.GetString(TPdfToken.OpenArray) + FakeProducer.OnProcessExit(descendantFontId) + TPdfTokens.GetString(TPdfToken.CloseArray));

			Topics.LoadDefault(page, TPdfToken.ToUnicodeName, FakeProducer.OnProcessExit(toUnicodeId));
			Topics.GetLogger(page);
			FakeProducer.GetMvid(page);

			FakeProducer.MaxLinesTest(writer, page, descendantFontId);
			Topics.LoadResource(page);
			Topics.GetNamedValue(page, TPdfToken.TypeName, TPdfToken.FontName);
			// TypeOfToken chooses between CIDFontType0 and CIDFontType2 for the descendant
			// subtype.
			TPdfToken subtype = TypeOfToken ? TPdfToken.CIDFontType0Name : TPdfToken.CIDFontType2Name;
			Topics.GetNamedValue(page, TPdfToken.SubtypeName, subtype);
			Topics.LoadDefault(page, TPdfToken.BaseFontName, MethodAttr(true, subsetFont));

			HttpResponse.ParseTens(page, TPdfTokens.GetString(TPdfToken.CIDSystemInfo));
			HttpResponse.ParseTens(page, TPdfTokens.GetString(TPdfToken.CIDToGIDMap));

			WriteWidths(page);

			Topics.LoadDefault(page, TPdfToken.FontDescriptorName, FakeProducer.OnProcessExit(fontDescriptorId));
			Topics.GetLogger(page);
			FakeProducer.GetMvid(page);

			page.StatusMessage1(writer);

			WriteToUnicode(page, writer);

			GetAuthToken(page, fontDescriptorId, fontFileId, fontFileLengthId, writer, true, subsetFont);
		}

		private void WriteToUnicode(CronTrigger page, DropModel writer)
		{
			// The stream length is only known after writing, so the dictionary refers to the
			// separate toUnicodeLengthId object. That object is written after the stream and holds
			// the difference in Finder.
			FakeProducer.MaxLinesTest(writer, page, toUnicodeId);

			ScopeDocument.GetWriteLock(page, toUnicodeLengthId, Deserialize);
			long initialLength = page.Finder;
			bool prevFilter = page.EncodeMessage;
			// EncodeMessage is switched to Deserialize only for the data and restored in finally,
			// so a failure does not leave later output using it.
			try
			{
				page.EncodeMessage = Deserialize;
				WriteToUnicodeData(page);
			}
			finally
			{
				page.EncodeMessage = prevFilter;
			}

			long finalLength = page.Finder;
			ScopeDocument.SetSelected(page);
			FakeProducer.GetMvid(page);

			FakeProducer.MaxLinesTest(writer, page, toUnicodeLengthId);

			// The invariant culture keeps the length as plain digits.
			HttpResponse.ParseTens(page, (finalLength - initialLength).ToString(System.Globalization.CultureInfo.InvariantCulture));
			FakeProducer.GetMvid(page);
		}

		private void WriteToUnicodeData(CronTrigger stream)
		{
			String toUnicodeData = TPdfTokens.GetString(TPdfToken.ToUnicodeData).Replace("\r", "");
			HttpResponse.ParseTens(stream, toUnicodeData);

			// The mapping comes from IoIncomplete.Writes when it is set, otherwise from the codes
			// recorded by AddChar.
			if (IoIncomplete.Writes == null)
			{
				HttpResponse.ParseTens(stream, unicodeMap.ExactInference());
			}
			else
			{
				HttpResponse.ParseTens(stream, IoIncomplete.Writes.Operation.ExactInference());
			}

			toUnicodeData = TPdfTokens.GetString(TPdfToken.ToUnicodeData2).Replace("\r", "");
			HttpResponse.ParseTens(stream, toUnicodeData);
		}

		public override byte[] ProcessWrite()
		{
			// Builds a bitmap with the first Secondaries bits set, highest bit first. For 10, the
			// size is 9 / 8 + 1 = 2 bytes with the first byte 0xFF, and rem = 9 % 8 + 1 = 2 gives
			// 0xFF << 6, whose low byte is 0xC0. For 8, the result is one byte of 0xFF; for 0, a
			// single zero byte.
			int bitmapSize = (IoIncomplete.Writes.Secondaries - 1) / 8 + 1;
			byte[] gm = new byte[bitmapSize];
			for (int i = 0; i < gm.Length - 1; i++)
				gm[i] = 0xFF;
			int rem = (IoIncomplete.Writes.Secondaries - 1) % 8 + 1;
			gm[gm.Length - 1] = unchecked((byte)(0xFF << (8 - rem)));

			return gm;
		}
	}
}
