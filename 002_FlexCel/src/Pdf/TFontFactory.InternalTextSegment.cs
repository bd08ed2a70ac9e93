/*
 * Turns text into two-byte big-endian glyph codes, recording each glyph's Unicode value and width
 * as it goes. It later writes a Type0 font dictionary, its CID descendant font, the ToUnicode
 * stream and the descriptor from what was recorded. When start flags are present, GetCallback and
 * FlipVertical run glyphs through the steps in GetShapedSegment and split the result into groups
 * with their own widths and offsets; otherwise they use the plain character-to-glyph path.
 * GetEndToken must run before ConvertToShort, since it reserves the object ids that ConvertToShort
 * references. The widths, and the ToUnicode map unless Middle.Frequency is set, hold only glyphs
 * passed through WriteGlyph before writing.
 */
using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region UnicodeTextSegment
	internal class UnicodeTextSegment: TextSegment
	{
		private readonly ContentType GlyphToUnicode;
		/// <summary>
		/// These object ids stay 0 until GetEndToken reserves them. The two subset ids stay 0 when
		/// IsSubset is false.
		/// </summary>
		private int FontDescriptorId;
		private int DescendantFontId;
		private int ToUnicodeId;
		private int ToUnicodeLengthId;
		private int SubsetDataId;
		private int SubsetDataLengthId;

		private readonly FakeConsumer Widths;
		private readonly bool IsSubset;
		public UnicodeTextSegment(TUIFont aFont, int faceIndex, TFontSubset aSubset, bool UseKernInfo, bool aOption, FormattingMode aFormattingMode, TUIFontStyle aStyle, ScriptCsArgs aSubSetMap)
			: base(aFont, faceIndex, UseKernInfo, aOption, aFormattingMode, aStyle, aSubSetMap)
		{
			Widths = new FakeConsumer();
			GlyphToUnicode = new ContentType();
			IsSubset = aSubset == TFontSubset.Subset;
		}

		private static string GetEncoding()
		{
			return TPdfTokens.GetString(TPdfToken.IdentityHName);
		}

		/// <summary>
		/// Writes the low 16 bits of val big-endian, so 0x1234 gives b[i] = 0x12 and b[i+1] = 0x34.
		/// Higher bits are dropped.
		/// </summary>
		static internal void DerefWraps2(byte[] b, int i, int val)
		{
			b[i + 1] = (byte)val;
			b[i] = (byte)(val >> 8);
		}

		/// <summary>
		/// The grouped path is used only when start flags exist and NoMatch.GenProtoLight() is
		/// true; otherwise KeyIsValid handles the run.
		/// </summary>
		internal override Thoroughfare GetCallback(NamedModule aFontData, int offset, int Count, bool Kern)
		{
			if (aFontData.Unidentified == null || aFontData.Unidentified.Length == 0 || !NoMatch.GenProtoLight())
			{
				return KeyIsValid(aFontData, offset, Count, Kern);
			}
            PersonForXml[] CodePoints = GetCodePoints(aFontData.ElementNames, offset, Count);
            return GetShapedSegment(CodePoints, aFontData.Unidentified, aFontData.EndOfInput);
		}

		private Thoroughfare GetShapedSegment(PersonForXml[] CodePoints, SortTypeFlag[] StartFlags, SortTypeFlag[] EndFlags)
		{
			DbiHeader aGlyphs = CreateGlyphs(CodePoints, StartFlags, EndFlags);

			aGlyphs.FindIndex();
			ApplyFeatures(aGlyphs);
			aGlyphs.ResetNotebook();

			// Holds two bytes per glyph; each group's item takes a slice of this buffer.
			byte[] codes = new byte[2 * aGlyphs.HasMarshalInfo];
			int nGroup = 0;
			double nBeforeWidth = 0;
			double nAfterWidth = 0;
			double aBeforeOffset = 0;
			double aAfterOffset = 0;
			double nVOffset = 0;
			Thoroughfare Result = new Thoroughfare();
			for (int i = 0; i < aGlyphs.HasMarshalInfo; i++)
			{
				ushort nmaskedGid = aGlyphs.EndUndoGroup(i);
				WriteGlyph(codes, i * 2, aGlyphs.UpdateMany(i), nmaskedGid);

				// A new group starts where QueryWithJoin reports a break, or right after a glyph
				// with ShowModifiers. The pending group is flushed first, and the nGroup < i check
				// skips an empty group when this happens at i = 0.
				if (QueryWithJoin(aGlyphs, i) || (i > 0 && aGlyphs.NumberFromText(i - 1).ShowModifiers))
				{
					if (nGroup < i)
					{
						Result.REFVALUE.Add(new ItemBase(CanvasPad.RouteWhatever(codes, false, nGroup * 2, (i - nGroup) * 2),
							nBeforeWidth, nAfterWidth, aBeforeOffset, aAfterOffset, 0, nVOffset));
					}

					// Values are scaled by 1000 / NoMatch.SecondItem, so InnerCache 512 with
					// SecondItem 2048 gives 250. The before and after widths come from the group's
					// first glyph, and the offsets restart at 0.
					nBeforeWidth = aGlyphs.NumberFromText(i).InnerCache * 1000.0 / NoMatch.SecondItem;
					nAfterWidth = aGlyphs.NumberFromText(i).StartTagExpr * 1000.0 / NoMatch.SecondItem;
					aBeforeOffset = 0;
					aAfterOffset = 0;
					nVOffset = 0;

					nGroup = i;
				}

				// These sums run after any reset, so they count glyph i in the group it now
				// belongs to.
				aBeforeOffset += NoMatch.BoolFromYaml(nmaskedGid);
				aAfterOffset += aGlyphs.NumberFromText(i).ContextMock2 * 1000.0 / NoMatch.SecondItem;
				nVOffset += aGlyphs.NumberFromText(i).CopyUnknownId * 1000.0 / NoMatch.SecondItem;
			}

			// Flushes the last group. With no glyphs the loop never runs and Result stays empty.
			if (nGroup < aGlyphs.HasMarshalInfo)
			{
				int end = aGlyphs.HasMarshalInfo;
				Result.REFVALUE.Add(new ItemBase(CanvasPad.RouteWhatever(codes, false, nGroup * 2, (end - nGroup) * 2),
					nBeforeWidth, nAfterWidth, aBeforeOffset, aAfterOffset, 0, nVOffset));
			}

			return Result;
		}

		/// <summary>
		/// Glyph 0 breaks only when its SensorReading is set. A later glyph breaks when its
		/// InnerCache or StartTagExpr differs from the previous glyph's.
		/// </summary>
		public static bool QueryWithJoin(DbiHeader aGlyphs, int i)
		{
			OAuthPrincipal BoxInfo = aGlyphs.NumberFromText(i);
			if (i == 0)
			{
				return BoxInfo.SensorReading;
			}

			OAuthPrincipal BoxInfoD = aGlyphs.NumberFromText(i - 1);
			return (BoxInfo.InnerCache != BoxInfoD.InnerCache) || (BoxInfo.StartTagExpr != BoxInfoD.StartTagExpr);
		}

		private DbiHeader CreateGlyphs(PersonForXml[] CodePoints, SortTypeFlag[] StartFlags, SortTypeFlag[] EndFlags)
		{
			NoMatch.DatabaseExists();

			DbiHeader aGlyphs = new DbiHeader(CodePoints, StartFlags, EndFlags);
			NoMatch.NormalIf(aGlyphs);
			return aGlyphs;
		}

		/// <summary>
		/// Result has room for two bytes per char. A two-char code reported by ToDigitalTwins
		/// writes one glyph for two chars, so the array is trimmed; Count 3 with one such pair ends
		/// at j = 4 and gives a 4-byte result.
		/// </summary>
		protected override byte[] SetState(string s, int Start, int Count)
		{
			byte[] Result = new byte[2 * Count];
			int CharPos = Start;
			int j = 0;
			while (CharPos < Start + Count)
			{
				if (SocketArgsPool.ToDigitalTwins(s, CharPos))
				{
					int Code = SocketArgsPool.GetDataFields(s, CharPos);
					int newCode = NoMatch.Test1x2x1(Code, true, ReadOnly, NoNamespace);

					WriteGlyph(Result, j, new ProfilingLevel(Code), newCode);

					j += 2;
					CharPos += 2;
				}
				else
				{
					int GlyphIndex = NoMatch.Test1x2x1(s[CharPos], true, ReadOnly, NoNamespace);
					WriteGlyph(Result, j, new ProfilingLevel((int)s[CharPos]), GlyphIndex);

					j += 2;
					CharPos++;
				}
			}

			if (j < Result.Length) Array.Resize(ref Result, j);

			return Result;
		}

		/// <summary>
		/// The glyph is first mapped through Middle.FromXmlString. The bytes, the Unicode mapping
		/// and the width are then all stored under that new number, while the width itself is
		/// looked up with the unmapped GlyphIndex.
		/// </summary>
		private void WriteGlyph(byte[] Data, int Pos, ProfilingLevel CodePoint, int GlyphIndex)
		{
			int NewGlyph = Middle.FromXmlString(GlyphIndex, CodePoint);
			DerefWraps2(Data, Pos, NewGlyph);
			GlyphToUnicode.Equality4(NewGlyph, CodePoint);
			Widths.GetStringToken((ushort)NewGlyph, NoMatch.BoolFromYaml(GlyphIndex));
		}

		/// <summary>
		/// Walks the string the same way as SetState, but makes one entry per code point pairing
		/// the glyph index with the code. The array is trimmed to the entries made.
		/// </summary>
		private PersonForXml[] GetCodePoints(string s, int offset, int Count)
		{
			PersonForXml[] Result = new PersonForXml[2 * Count];
			int CharPos = offset;
			int j = 0;
			while (CharPos < offset + Count)
			{
				if (SocketArgsPool.ToDigitalTwins(s, CharPos))
				{
					int Code = SocketArgsPool.GetDataFields(s, CharPos);
					int newCode = NoMatch.Test1x2x1(Code, true, ReadOnly, NoNamespace);
					Result[j] = new PersonForXml((ushort)newCode, Code);

					j++;
					CharPos += 2;
				}
				else
				{
					int Code = NoMatch.Test1x2x1(s[CharPos], true, ReadOnly, NoNamespace);
					Result[j] = new PersonForXml((ushort)Code, (int)s[CharPos]);

					j++;
					CharPos++;
				}
			}

			if (j < Result.Length) Array.Resize(ref Result, j);
			return Result;
		}

		private void ApplyFeatures(DbiHeader aGlyphs)
		{
			NoMatch.CanAccessHud(aGlyphs);
		}

		/// <summary>
		/// With start flags, glyphs go through the same steps as GetShapedSegment, their scaled
		/// ContextMock2 values are summed into TotalAdvance, and positions that TestOkOne flags are
		/// skipped. Without flags, flagged positions become glyph 0 marked dependant, and
		/// TotalAdvance stays 0. FireChanged adds its measure of the glyph list in both cases.
		/// </summary>
		public override double FlipVertical(NamedModule aFontData, bool Kern, int startIndex, int Length)
		{
			bool[] dependant = new bool[Length];
			int[] NewContent;
			double TotalAdvance = 0;

			if (aFontData.Unidentified != null && aFontData.Unidentified.Length != 0)
			{
				int CodeCount = 0;
				PersonForXml[] ws = new PersonForXml[Length];
				for (int i = 0; i < Length; i++)
				{
					if (SocketArgsPool.TestOkOne(aFontData.ElementNames, i, startIndex)) continue;
					
					int Code = SocketArgsPool.GetDataFields(aFontData.ElementNames, startIndex + i);
					ws[CodeCount] = new PersonForXml((ushort)NoMatch.Test1x2x1(Code, true, ReadOnly, NoNamespace), Code);
					CodeCount++;
				}

				if (CodeCount < ws.Length) Array.Resize(ref ws, CodeCount);
				DbiHeader aGlyphs = CreateGlyphs(ws, aFontData.Unidentified, aFontData.EndOfInput);
				aGlyphs.FindIndex();
				ApplyFeatures(aGlyphs);
				aGlyphs.ResetNotebook();

				for (int i = 0; i < aGlyphs.HasMarshalInfo; i++)
				{
					TotalAdvance += aGlyphs.NumberFromText(i).ContextMock2 * 1000.0 / NoMatch.SecondItem;
				}

				NewContent = new int[aGlyphs.HasMarshalInfo];
				for (int i = 0; i < NewContent.Length; i++)
				{
					int nGID = aGlyphs.EndUndoGroup(i);
					NewContent[i] = nGID;
				}
			}
			else
			{
				NewContent = new int[Length];
				for (int i = 0; i < Length; i++)
				{
					if (SocketArgsPool.TestOkOne(aFontData.ElementNames, startIndex + i, 0))
					{
						dependant[i] = true;
						NewContent[i] = 0;
						continue;
					}

					int Code = SocketArgsPool.GetDataFields(aFontData.ElementNames, startIndex + i);
					NewContent[i] = NoMatch.Test1x2x1(Code, true, ReadOnly, NoNamespace);
				}
			}

			return TotalAdvance + NoMatch.FireChanged(NewContent, Kern, dependant);
		}

		/// <summary>
		/// The base method runs first. The FontDescriptorId &lt;= 0 check reserves the ids once, so
		/// repeated calls keep the same ids.
		/// </summary>
		public override void GetEndToken(AsyncAction Writer, Return front)
		{
			base.GetEndToken(Writer, front);

			if (FontDescriptorId <= 0)
			{
				FontDescriptorId = front.TryGet();
				DescendantFontId = front.TryGet();
				ToUnicodeId = front.TryGet();
				ToUnicodeLengthId = front.TryGet();
				if (IsSubset)
				{
					SubsetDataId = front.TryGet();
					SubsetDataLengthId = front.TryGet();
				}
			}
		}

		private void WriteWidths(AsyncAction Writer)
		{
			DateAuto.Detect(Writer, TPdfToken.DWName, Widths.ErrorFormat());
			DateAuto.Current(Writer, TPdfToken.WName, Widths.Input5());
		}

		/// <summary>
		/// Writes the Type0 dictionary, which points at the descendant font through a one-item
		/// array and at the ToUnicode stream. It then writes the descendant dictionary, whose
		/// subtype is CIDFontType0 when ThreadPoolSize is set and CIDFontType2 otherwise. Both
		/// dictionaries use the same BaseFont name, and CIDSystemInfo and CIDToGIDMap are written
		/// as fixed token text.
		/// </summary>
		public override void ConvertToShort(AsyncAction Writer, Return front)
		{
			FadeInFunction.Unprocessed(front, Writer, NewPos);

			DateAuto.GetUserState(Writer);
			DateAuto.WriteIntPtr(Writer, TPdfToken.TypeName, TPdfToken.FontName);
			DateAuto.WriteIntPtr(Writer, TPdfToken.SubtypeName, TPdfToken.Type0Name);
			DateAuto.Current(Writer, TPdfToken.BaseFontName, BIPowerOfTen(true, IsSubset));
			DateAuto.Current(Writer, TPdfToken.EncodingName, GetEncoding());
            DateAuto.Current(Writer, TPdfToken.DescendantFontsName, TPdfTokens.GetString(TPdfToken.OpenArray) + FadeInFunction.CommitChanges(DescendantFontId) + TPdfTokens.GetString(TPdfToken.CloseArray));
            DateAuto.Current(Writer, TPdfToken.ToUnicodeName, FadeInFunction.CommitChanges(ToUnicodeId));
			DateAuto.NestedGenerics(Writer);
			FadeInFunction.PutAsString(Writer);

            FadeInFunction.Unprocessed(front, Writer, DescendantFontId);

			DateAuto.GetUserState(Writer);
			DateAuto.WriteIntPtr(Writer, TPdfToken.TypeName, TPdfToken.FontName);
			TPdfToken SubType = ThreadPoolSize ? TPdfToken.CIDFontType0Name : TPdfToken.CIDFontType2Name;
			DateAuto.WriteIntPtr(Writer, TPdfToken.SubtypeName, SubType);
			DateAuto.Current(Writer, TPdfToken.BaseFontName, BIPowerOfTen(true, IsSubset));
			Detail.Test3x1(Writer, TPdfTokens.GetString(TPdfToken.CIDSystemInfo));
			Detail.Test3x1(Writer, TPdfTokens.GetString(TPdfToken.CIDToGIDMap));
			WriteWidths(Writer);
			DateAuto.Current(Writer, TPdfToken.FontDescriptorName, FadeInFunction.CommitChanges(FontDescriptorId));
			DateAuto.NestedGenerics(Writer);
			FadeInFunction.PutAsString(Writer);

			// The remaining objects follow: the ToUnicode stream and its length, then the
			// descriptor and subset data through AddTopLevel with the ids from GetEndToken.
			Writer.GetSummary(front);
			WriteToUnicode(Writer, front);
			AddTopLevel(Writer, FontDescriptorId, SubsetDataId, SubsetDataLengthId, front, true, IsSubset);
		}

		/// <summary>
		/// The stream length isn't known until the data is written. It therefore goes into a
		/// separate object at ToUnicodeLengthId, measured as the change in Writer.ClientSecret
		/// across the data.
		/// </summary>
		private void WriteToUnicode(AsyncAction Writer, Return front)
		{
			FadeInFunction.Unprocessed(front, Writer, ToUnicodeId);
			ArrayComparer.ImportString(Writer, ToUnicodeLengthId, RawChunkBulk);

			long StreamStart = Writer.ClientSecret;
			bool SavedCompress = Writer.ParentHwnd;
			// ParentHwnd holds RawChunkBulk only while the data is written, and finally restores
			// it even if writing throws.
			try
			{
				Writer.ParentHwnd = RawChunkBulk;
				WriteToUnicodeData(Writer);
			}
			finally
			{
				Writer.ParentHwnd = SavedCompress;
			}
			long StreamEnd = Writer.ClientSecret;

			ArrayComparer.TestIsEmpty(Writer);
			FadeInFunction.PutAsString(Writer);

			FadeInFunction.Unprocessed(front, Writer, ToUnicodeLengthId);
			Detail.Test3x1(Writer, (StreamEnd - StreamStart).ToString(CultureInfo.InvariantCulture));
			FadeInFunction.PutAsString(Writer);
		}

		private void WriteToUnicodeData(AsyncAction Writer)
		{
			// Carriage returns are stripped from the fixed text so its lines end in \n only.
			string s = TPdfTokens.GetString(TPdfToken.ToUnicodeData).Replace("\r", "");
			Detail.Test3x1(Writer, s);

			// When Middle.Frequency is set, its map replaces the one built by WriteGlyph.
			if (Middle.Frequency == null)
			{
				Detail.Test3x1(Writer, GlyphToUnicode.FirstCall());
			}
			else
			{
				Detail.Test3x1(Writer, Middle.Frequency.OptionalMap.FirstCall());
			}

			s = TPdfTokens.GetString(TPdfToken.ToUnicodeData2).Replace("\r", "");
			Detail.Test3x1(Writer, s);
		}

		/// <summary>
		/// Builds a mask with the first BaseClassMap bits set, most significant bit first;
		/// Middle.Frequency must be non-null. For example, 10 gives two bytes: 0xFF, then mod 2, so
		/// 0xFF &lt;&lt; 6 cast to byte is 0xC0. A value of 0 gives one zero byte.
		/// </summary>
		public override byte[] StartScript()
		{
			int numBytes = (Middle.Frequency.BaseClassMap - 1) / 8 + 1;
			byte[] b = new byte[numBytes];
			for (int i = 0; i < b.Length - 1; i++)
			{
				b[i] = 0xff;
			}
			int mod = (Middle.Frequency.BaseClassMap - 1) % 8 + 1;
			b[b.Length - 1] = (byte)((0xff) << (8 - mod));
			return b;
		}
	}
	#endregion
}
