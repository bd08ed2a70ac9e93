/*
 * Writes a composite (Type0) PDF font. Text is turned into two-byte glyph codes, either one per
 * character or through a shaper that groups glyphs into positioned runs. Each emitted code records
 * its width and Unicode mapping. At output time the font writes its Type0 dictionary, descendant
 * CID font, ToUnicode stream and descriptor. OnComplete must run before TestField, because
 * TestField writes references to the object ids that OnComplete reserves. The other types are
 * small helpers: an offset-by-one struct, a container of glyph runs, and a list of Analytics
 * objects that each lazily reserve one object id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class KeyType : TargetUri
	{
		#region Private variables
		
		/// <summary>
		/// Filled by AddGlyph, keyed by the interned glyph index, and written as the DW and W
		/// entries of the descendant font.
		/// </summary>
		readonly UnassignSeat fontWidths;
		/// <summary>
		/// Maps each emitted glyph index to the characters that produced it; ReadData writes it
		/// unless HasThis.FOrdinal supplies its own range.
		/// </summary>
		readonly CheckIdWindow toUnicodeMap;
		

		/// <summary>
		/// Reserved once in OnComplete; zero until then, so TestField needs OnComplete to have run
		/// first.
		/// </summary>
		int fontDescriptorId;
		int descendantFontId;
		int toUnicodeId;
		int toUnicodeLengthId;
		
		/// <summary>
		/// Reserved only when subset is true, otherwise left at zero when passed to MediaBubbling3.
		/// </summary>
		int subsetId;
		int subsetLengthId;
		readonly bool subset;

		#endregion

		#region Constructors


		public KeyType(TUIFont font, int fontId, TFontSubset fontSubset, bool embedded, bool simulated, SpecialType fontType, TUIFontStyle fontStyle, MethodRefSig signature): 
			base(font, fontId, embedded, simulated, fontType, fontStyle, signature)
		{

			fontWidths = new UnassignSeat();
			toUnicodeMap = new CheckIdWindow();
			subset = fontSubset == TFontSubset.Subset;
		}

		#endregion

		#region Privates

		private static string GetEncoding()
		{
			return TPdfTokens.GetString(TPdfToken.IdentityHName);
		}

		/// <summary>
		/// Stores the low 16 bits of value big-endian: 0x0123 puts 0x01 at pos and 0x23 at pos + 1;
		/// higher bits are dropped by the casts.
		/// </summary>
		internal static void OnLogMessage(byte[] data, int pos, int value)
		{
			data[pos + 1] = (byte)value;
			data[pos] = (byte)(value >> 8);
		}
		#endregion

		#region Overrides
		
		/// <summary>
		/// Shapes only when the text carries a non-empty MetaField run list and DirectCast.Divide()
		/// allows it; otherwise the base IsDefined encoding is used.
		/// </summary>
		internal override Widget ReadEventsTill(JobBuilder text, int start, int count, bool option)
		{
			if (text.MetaField != null && text.MetaField.Length > 0 && DirectCast.Divide())
			{
				OpenType[] wordBreaks = GetCodepoints(text.ShowTasks, start, count);

				return ShapeText(wordBreaks, text.MetaField, text.CloseTypes);
			}
			
			return IsDefined(text, start, count, option);
		}

		/// <summary>
		/// The shaper steps run in order: build, ApplyLayout, then FindIndex, before glyphs and
		/// positions are read.
		/// </summary>
		private Widget ShapeText(OpenType[] codepoints, WeirdType[] runs, WeirdType[] closeRuns)
		{
			MatcherHelpers shaper = CreateShaper(codepoints, runs, closeRuns);
			shaper.BuildEvent();

			ApplyLayout(shaper);
			
			shaper.FindIndex();

			// Two bytes per shaped glyph; each run is later sliced out of this one buffer.
			byte[] glyphBytes = new byte[2 * shaper.TypeElements];
			int runStart = 0;
			double xOffset = 0;
			double yOffset = 0;
			double width = 0;
			double xAdvance = 0;
			double yAdvance = 0;


			Widget result = new Widget();

			for (int k = 0; k < shaper.TypeElements; k++)
			{
				ushort glyph = shaper.LoadFileData(k);

				AddGlyph(glyphBytes, k * 2, shaper.ParseDateTime(k), glyph);
				// A glyph joins the current run unless CacheInMemory says its offset changed or
				// the previous glyph is Terminal; joining glyphs only add their width and advances
				// to the run totals.
				if (!(CacheInMemory(shaper, k) || k > 0 && shaper.DownloadItem(k - 1).Terminal))
				{
					width += DirectCast.RenameProject(glyph);
					// Advances are rescaled so that DirectCast.InitialValue maps to 1000
					// text-space units.
					xAdvance += shaper.DownloadItem(k).AllUpper * 1000.0 / DirectCast.InitialValue;
					yAdvance += shaper.DownloadItem(k).Hypotheses * 1000.0 / DirectCast.InitialValue;
					continue;
				}

				// Flushes the glyphs [runStart, k) as one run. The guard skips an empty run when
				// glyph 0 itself starts a new run.
				if (runStart < k)
				{
					result.AclMetaWrite.Add(new ReportPrinter(ProjectedList.TranslateSkip(glyphBytes, false, runStart * 2, (k - runStart) * 2), xOffset, yOffset, width, xAdvance, 0, yAdvance));
				}

				// The new run takes its offset from its first glyph and restarts the totals. For
				// example, if glyph 1 is offset differently from glyph 0 in three glyphs, runs
				// [0,1) and [1,3) are produced.
				xOffset = shaper.DownloadItem(k).TotalBytes * 1000.0 / DirectCast.InitialValue;
				yOffset = shaper.DownloadItem(k).TimeRemaining * 1000.0 / DirectCast.InitialValue;
				width = DirectCast.RenameProject(glyph);
				xAdvance = shaper.DownloadItem(k).AllUpper * 1000.0 / DirectCast.InitialValue;
				yAdvance = shaper.DownloadItem(k).Hypotheses * 1000.0 / DirectCast.InitialValue;

				runStart = k;
			}


			// The last run is never flushed inside the loop, so it is added here.
			if (runStart < shaper.TypeElements)
			{
				int glyphCount = shaper.TypeElements;
				result.AclMetaWrite.Add(new ReportPrinter(ProjectedList.TranslateSkip(glyphBytes, false, runStart * 2, (glyphCount - runStart) * 2), xOffset, yOffset, width, xAdvance, 0, yAdvance));
			}

			return result;
		}


		/// <summary>
		/// Returns true when glyph index must begin a new run. Glyph 0 uses its own WriterSettings
		/// flag; later glyphs start a run when x or y offset differs from the previous glyph's.
		/// </summary>
		public static bool CacheInMemory(MatcherHelpers shaper, int index)
		{
			Wrapper3 current = shaper.DownloadItem(index);
			if (index == 0)
				return current.WriterSettings;

			Wrapper3 previous = shaper.DownloadItem(index - 1);
			if ((current.TotalBytes != previous.TotalBytes) || (current.TimeRemaining != previous.TimeRemaining)) return true;

			return false;
		}

		private MatcherHelpers CreateShaper(OpenType[] codepoints, WeirdType[] runs, WeirdType[] closeRuns)
		{
			// DirectCast.TestDateOnly is called before the shaper is built, and BuildAttempt
			// after, so callers receive a shaper already attached to the font.
			DirectCast.TestDateOnly();

			MatcherHelpers shaper = new MatcherHelpers(codepoints, runs, closeRuns);
			DirectCast.BuildAttempt(shaper);

			return shaper;
		}

		/// <summary>
		/// Encodes count chars starting at start as two-byte codes, registering each one through
		/// AddGlyph.
		/// </summary>
		protected override byte[] CreateResult(string text, int start, int count)
		{
			byte[] result = new byte[2 * count];
            int pos = start;
			int resultPos = 0;
			while (pos < start + count)
			{
				// When GetDocuments is true, two chars yield one code point and one glyph, so pos
				// advances by 2 while the output grows by only two bytes.
				if (EnumeratorSeq.GetDocuments(text, pos))
				{
					int byteVal = EnumeratorSeq.Sanity(text, pos);
					int glyph = DirectCast.NewLines(byteVal, true, RoSources, LockErr);				
					AddGlyph(result, resultPos, new BuilderBase(byteVal), glyph);
					resultPos += 2;
					pos += 2;
					continue;
				}
				
				int glyph2 = DirectCast.NewLines(text[pos], true, RoSources, LockErr);				
				AddGlyph(result, resultPos, new BuilderBase(text[pos]), glyph2);
				resultPos += 2;
				pos++;
			}
			
			// Shrinks the buffer when paired chars were consumed; for instance, count 3 holding
			// one pair and one single char gives 4 bytes instead of 6.
			if (resultPos < result.Length) Array.Resize(ref result, resultPos);

			return result;
		}

		/// <summary>
		/// Interns the glyph to an index, writes that index into target, and records its Unicode
		/// text and width. This keeps the written code, the ToUnicode map and the W array
		/// consistent.
		/// </summary>
		private void AddGlyph(byte[] target, int pos, BuilderBase chars, int glyph)
		{
			int index = HasThis.Intern(glyph, chars);

			KeyType.OnLogMessage(target, pos, index);
			toUnicodeMap.InflateMembers(index, chars);
			fontWidths.PagesFromSize((ushort) index, DirectCast.RenameProject(glyph));
		}


		private OpenType[] GetCodepoints(string text, int start, int count)
		{
			// Oversized to 2 * count and trimmed at the end to the number of code points actually
			// produced.
			OpenType[] result = new OpenType[2 * count];
			int pos = start;
			int resultPos = 0;
			while (pos < start + count)
			{
				if (EnumeratorSeq.GetDocuments(text, pos))
				{
					int codepoint = EnumeratorSeq.Sanity(text, pos);
					int glyph = DirectCast.NewLines(codepoint, true, RoSources, LockErr);
					result[resultPos] = new OpenType((ushort)glyph, codepoint);

					resultPos++;
					pos += 2;
					continue;
				}

				int glyph2 = DirectCast.NewLines(text[pos], true, RoSources, LockErr);
				result[resultPos] = new OpenType((ushort)glyph2, text[pos]);

				resultPos++;
				pos++;
			}

			if (resultPos < result.Length) Array.Resize(ref result, resultPos);

			return result;
		}

		private void ApplyLayout(MatcherHelpers shaper)
		{
			DirectCast.WordBoundary6(shaper);

		}

		/// <summary>
		/// Measures a text segment. With shaping, the summed shaped x advances are added to what
		/// CheckNotNull returns for the shaped glyphs. Without it, CheckNotNull gets one glyph per
		/// char, with skipped positions set to glyph 0.
		/// </summary>
		public override double UnsafePeek(JobBuilder text, bool adjust, int start, int count)
		{
			bool[] skipped = new bool[count];

			int[] glyphs;
			double extraWidth = 0;

			if (text.MetaField != null && text.MetaField.Length > 0 && DirectCast.Divide())
			{
				int codepointCount = 0;
				OpenType[] codepoints = new OpenType[count];
				for (int k = 0; k < count; k++)
				{
					// Only positions where GetNextSmaller is false become code points. In this
					// branch skipped stays all false.
					if (!EnumeratorSeq.GetNextSmaller(text.ShowTasks, k, start))
					{
						int byteVal = EnumeratorSeq.Sanity(text.ShowTasks, start + k);					
						int glyph = DirectCast.NewLines(byteVal, true, RoSources, LockErr);
						codepoints[codepointCount] = new OpenType((ushort) glyph, byteVal);
						codepointCount++;
					}
				}

				if (codepointCount < codepoints.Length) Array.Resize(ref codepoints, codepointCount);

				MatcherHelpers shaper = CreateShaper(codepoints, text.MetaField, text.CloseTypes);
				shaper.BuildEvent();
				ApplyLayout(shaper);
				shaper.FindIndex();

				// Sums shaped x advances for every glyph.
				for (int k = 0; k < shaper.TypeElements; k++)
				{
					extraWidth += shaper.DownloadItem(k).AllUpper * 1000.0 / DirectCast.InitialValue;
				}

				glyphs = new int[shaper.TypeElements];
				for (int k = 0; k < glyphs.Length; k++)
				{
					glyphs[k] = shaper.LoadFileData(k);
				}
			}
			else
			{
				glyphs = new int[count];

				for (int k = 0; k < count; k++)
				{
					if (EnumeratorSeq.GetNextSmaller(text.ShowTasks, start + k, 0))
					{
						skipped[k] = true;
						glyphs[k] = 0;
						continue;
					}

					int byteVal = EnumeratorSeq.Sanity(text.ShowTasks, start + k);					
					glyphs[k] = DirectCast.NewLines(byteVal, true, RoSources, LockErr);
				}
			}

			// extraWidth stays zero when no shaping happened.
			return extraWidth + DirectCast.CheckNotNull(glyphs, adjust, skipped);
		}

		public override void OnComplete(RefundStatus pdf, TokenRegistry registry)
		{
			base.OnComplete(pdf, registry);

			// The guard makes repeated calls keep the ids that were reserved first.
			if (fontDescriptorId <= 0)
			{
				fontDescriptorId = registry.BindWhere();
				descendantFontId = registry.BindWhere();
				toUnicodeId = registry.BindWhere();
				toUnicodeLengthId = registry.BindWhere();
				if (subset)
				{
					subsetId = registry.BindWhere();
					subsetLengthId = registry.BindWhere();
				}
			}
		}

		/// <summary>
		/// DW is taken from RefreshHandler and W from AllTaskGroups, both built from the widths
		/// gathered by AddGlyph.
		/// </summary>
		private void WriteWidths(RefundStatus pdf)
		{
			BrowserFixture.ClearBit(pdf, TPdfToken.DWName, fontWidths.RefreshHandler());
			BrowserFixture.Grouping4(pdf, TPdfToken.WName, fontWidths.AllTaskGroups());
		}
		/// <summary>
		/// Writes the Type0 object under AclDelete with Identity-H encoding. It references the
		/// descendant font and the ToUnicode stream by the ids from OnComplete. Each object is
		/// opened with ParseTo and ResumeTriggers and closed with ApplyDefaults and GetNextBatch.
		/// </summary>
		public override void TestField(RefundStatus pdf, TokenRegistry registry)
		{
			//Create the header

			ListItemData.ParseTo(registry, pdf, AclDelete);
			BrowserFixture.ResumeTriggers(pdf);

			BrowserFixture.DeleteCore(pdf, TPdfToken.TypeName, TPdfToken.FontName);
			BrowserFixture.DeleteCore(pdf, TPdfToken.SubtypeName, TPdfToken.Type0Name);
			BrowserFixture.Grouping4(pdf, TPdfToken.BaseFontName, StubBundle(true, subset));
			BrowserFixture.Grouping4(pdf, TPdfToken.EncodingName, GetEncoding());
			BrowserFixture.Grouping4(pdf, TPdfToken.DescendantFontsName, TPdfTokens.GetString(TPdfToken.OpenArray) + ListItemData.NestedArray(descendantFontId) + TPdfTokens.GetString(TPdfToken.CloseArray));
			BrowserFixture.Grouping4(pdf, TPdfToken.ToUnicodeName, ListItemData.NestedArray(toUnicodeId));
			BrowserFixture.ApplyDefaults(pdf);

			ListItemData.GetNextBatch(pdf);

			// The Descendant font dictionary.
			ListItemData.ParseTo(registry, pdf, descendantFontId);
			
			BrowserFixture.ResumeTriggers(pdf);
			BrowserFixture.DeleteCore(pdf, TPdfToken.TypeName, TPdfToken.FontName);
			// Nonces selects CIDFontType0 over CIDFontType2.
			BrowserFixture.DeleteCore(pdf, TPdfToken.SubtypeName, Nonces ? TPdfToken.CIDFontType0 : TPdfToken.CIDFontType2);
			BrowserFixture.Grouping4(pdf, TPdfToken.BaseFontName, StubBundle(true, subset));
			MisfireJob.AddJobListener(pdf, TPdfTokens.GetString(TPdfToken.CIDSystemInfo));
			MisfireJob.AddJobListener(pdf, TPdfTokens.GetString(TPdfToken.CIDToGIDMap));
			WriteWidths(pdf); 
			BrowserFixture.Grouping4(pdf, TPdfToken.FontDescriptorName, ListItemData.NestedArray(fontDescriptorId));
			BrowserFixture.ApplyDefaults(pdf);

			ListItemData.GetNextBatch(pdf);

			pdf.GetSymReader(registry);

			WriteFlags(pdf, registry);
			MediaBubbling3(pdf, fontDescriptorId, subsetId, subsetLengthId, registry, true, subset);
		}

		/// <summary>
		/// Writes the ToUnicode stream. Its length is an indirect object, filled in after the data
		/// is written.
		/// </summary>
		private void WriteFlags(RefundStatus pdf, TokenRegistry registry)
		{
			ListItemData.ParseTo(registry, pdf, toUnicodeId);
			DocumentScript.TestGenerate(pdf, toUnicodeLengthId, CbLines);
				// Stream positions are taken before and after ReadData; their difference is the
				// byte count written to toUnicodeLengthId.
				long pos1 = pdf.AfterMap;
				bool oldUseDecode = pdf.TypeSpec;
				// TypeSpec is switched to CbLines only while the data is written, and the finally
				// block restores it even if writing throws.
				try
				{
					pdf.TypeSpec = CbLines;
					ReadData(pdf);
				}
				finally
				{
					pdf.TypeSpec = oldUseDecode;
				}
				long pos2 = pdf.AfterMap;

			DocumentScript.TestQuartz558(pdf);
				
			ListItemData.GetNextBatch(pdf);

			ListItemData.ParseTo(registry, pdf, toUnicodeLengthId);
			// The invariant culture keeps the length free of culture-specific digit grouping.
			MisfireJob.AddJobListener(pdf, (pos2 - pos1).ToString(CultureInfo.InvariantCulture));
			ListItemData.GetNextBatch(pdf);
		}

		/// <summary>
		/// The data lies between the two ToUnicodeData tokens. Their carriage returns are removed
		/// so line endings are bare newlines.
		/// </summary>
		private void ReadData(RefundStatus pdf)
		{
			string toUni = TPdfTokens.GetString(TPdfToken.ToUnicodeData).Replace("\r", "");
			MisfireJob.AddJobListener(pdf, toUni);


			if (HasThis.FOrdinal == null)
			{
				MisfireJob.AddJobListener(pdf, toUnicodeMap.SaveFileAs());
			}
			else
			{
				MisfireJob.AddJobListener(pdf, HasThis.FOrdinal.CbRange.SaveFileAs());
			}

			toUni = TPdfTokens.GetString(TPdfToken.ToUnicodeData2).Replace("\r", "");
			MisfireJob.AddJobListener(pdf, toUni);
		}

		/// <summary>
		/// Builds a bitmask of TrackingNumber set bits, packed from the high bit. For 10, the
		/// result is 0xFF, 0xC0: two bytes, with 2 bits in the last. For 0, it is a single 0x00
		/// byte. HasThis.FOrdinal must not be null.
		/// </summary>
		public override byte[] RunGateCount()
		{
			byte[] buffer = new byte[(HasThis.FOrdinal.TrackingNumber - 1) / 8 + 1];
			for (int i = 0; i < buffer.Length - 1; i++) buffer[i] = 0xFF;

			int bitsInLastBite = ((HasThis.FOrdinal.TrackingNumber - 1) % 8) + 1;
			buffer[buffer.Length - 1] = (byte)(0xFF << (8 - bitsInLastBite));
			return buffer;
		}
		#endregion
	}
}

namespace FlexCel.Pdf
{
	/// <summary>
	/// Files holds the value plus one, so a default-initialised struct reads back CanEvaluate as
	/// -1.
	/// </summary>
	internal struct BsonException
	{
		private readonly int Files;
		public readonly ushort NumOfMessages;

		public BsonException(int expand, ushort corAppDomain2)
		{
			Files = expand + 1;
			this.NumOfMessages = corAppDomain2;
		}

		public int CanEvaluate
		{
			get { return Files - 1; }
		}
	}
}

namespace FlexCel.Pdf
{
	/// <summary>
	/// Holds the glyph runs produced for one piece of text.
	/// </summary>
	internal class Widget
	{
		public readonly List<ReportPrinter> AclMetaWrite;
		public Widget()
		{
			AclMetaWrite = new List<ReportPrinter>();
		}

		/// <summary>
		/// Builds a single unshifted run from already encoded bytes and their width.
		/// </summary>
		public Widget(byte[] TranslationKey, double AssetFilenames)
		{
			AclMetaWrite = new List<ReportPrinter>(1);
			AclMetaWrite.Add(new ReportPrinter(TranslationKey, AssetFilenames));
		}
	}
}

namespace FlexCel.Pdf
{
	/// <summary>
	/// Keeps Analytics objects in insertion order and applies each operation to every one in turn.
	/// </summary>
	internal class MiniWeb
	{
		readonly List<Analytics> AuthBasic401;

		internal MiniWeb()
		{
			AuthBasic401 = new List<Analytics>();
		}

		internal int IsGeneric
		{
			get { return AuthBasic401.Count; }
		}

		/// <summary>
		/// Joins the references of every item that returns an id of zero or more, separated by
		/// spaces. It returns an empty string when there are none, the bare list when TextBox is
		/// true, and a bracketed array otherwise.
		/// </summary>
		internal string CheckComImport(RefundStatus CodeValue2, TokenRegistry ShowSpinner, bool TextBox)
		{
			StringBuilder sb = new StringBuilder();
			int il = IsGeneric;
			for (int i = 0; i < il; i++)
			{
				int v = AuthBasic401[i].GetNamespace(CodeValue2, ShowSpinner, TextBox);

				if (v >= 0)
				{
					if (sb.Length > 0) sb.Append(" ");
					sb.Append(ListItemData.NestedArray(v));
				}
			}

			if (sb.Length == 0) return string.Empty;

			if (TextBox) return sb.ToString();
			return TPdfTokens.GetString(TPdfToken.OpenArray) + sb + TPdfTokens.GetString(TPdfToken.CloseArray);
		}


		internal void Base64Member(RefundStatus Pixels, TokenRegistry NumberOfHits, IconLoader ControlPoints)
		{
			int il = IsGeneric;
			for (int i = 0; i < il; i++)
			{
				AuthBasic401[i].EndInit(Pixels, NumberOfHits, ControlPoints);
			}

		}

		internal void StarRegister2(RefundStatus IsUnique)
		{
			int il = IsGeneric;
			for (int i = 0; i < il; i++)
			{
				AuthBasic401[i].JobExists(IsUnique);
			}
		}

        internal void NotEmptyGuid(Analytics FSyncTrue)
        {
            AuthBasic401.Add(FSyncTrue);
        }

		internal bool IsNamespace()
		{
			foreach (Analytics u in AuthBasic401)
			{
				if (u is NewImageDialog) return true;
			}

			return false;
		}

		/// <summary>
		/// Only the first NewImageDialog found is asked; returns -1 when the list holds none.
		/// </summary>
		internal int HandleOrderBy(RefundStatus LoadedTriggers, TokenRegistry NameList)
		{
			foreach (Analytics u in AuthBasic401)
			{
				NewImageDialog v = u as NewImageDialog;
                if (v != null)
                    return v.SetProperties(LoadedTriggers, NameList);
			}

			return -1;
		}
	}
}

namespace FlexCel.Pdf
{
    internal abstract class Analytics : BrowserFixture
    {
        /// <summary>
        /// Object id reserved on the first GetNamespace call with Uppercase false; -1 until then.
        /// </summary>
        private int ClrTypes = -1;
		internal abstract void EndInit(RefundStatus BeginLine, TokenRegistry MyAmbrosia, IconLoader Symmetry);

		internal Analytics()
		{
		}

        /// <summary>
        /// Returns -1 when Uppercase is true; otherwise reserves an id once and returns that same
        /// id on later calls.
        /// </summary>
        internal virtual int GetNamespace(RefundStatus CacheControl, TokenRegistry SummaryEvents, bool Uppercase)
        {
            if (Uppercase) return -1;
            if (ClrTypes < 0) ClrTypes = SummaryEvents.BindWhere();
            return ClrTypes;
        }
        
		/// <summary>
		/// Opens this object under ClrTypes, so GetNamespace must already have reserved the id.
		/// </summary>
		protected void SetIsUsed(RefundStatus IsMatch, TokenRegistry FastModInsert)
        {
            ListItemData.ParseTo(FastModInsert, IsMatch, ClrTypes);
            BrowserFixture.ResumeTriggers(IsMatch);
        }

		/// <summary>
		/// Closes the current object with the same pair of calls TestField uses after each
		/// dictionary.
		/// </summary>
		protected static void GetAclImpl(RefundStatus FubuRequest, TokenRegistry Information)
        {
            BrowserFixture.ApplyDefaults(FubuRequest);
            ListItemData.GetNextBatch(FubuRequest);
        }

		internal virtual void JobExists(RefundStatus RoleId)
		{
		}

    }
}
