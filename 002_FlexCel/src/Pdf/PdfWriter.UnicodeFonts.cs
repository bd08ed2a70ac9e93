using System;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	public partial class PdfWriter
	{
		/// <summary>
		/// Returns a font file with only the glyphs of the characters of the WinAnsi encoding (and the glyph of the
		/// missing characters), made by the TrueType reader of the PDF engine. Its cmap maps those characters to
		/// the glyphs kept.
		/// </summary>
		partial void SubsetFontData(ref byte[] data, string fontName)
		{
			TTrueTypeReader reader = new TTrueTypeReader(new TFontDataReader(new TChunkByteArray(data)), fontName);
			TGlyphSubset subset = new TGlyphSubset();
			subset.Add(0, 0);
			byte[] one = new byte[1];
			for (int c = FirstFontChar; c <= LastFontChar; c++)
			{
				one[0] = (byte)c;
				int glyph = reader.GetGlyph(WinAnsi.GetString(one)[0], false, false, TPdfType.Standard, null);
				if (glyph > 0 && !subset.Contains(glyph)) subset.Add(glyph, subset.Count);
			}

			TChunkByteArray result = reader.GetFontData(subset);
			using (MemoryStream ms = new MemoryStream((int)result.Length))
			{
				result.WriteTo(ms, 0, (int)result.Length);
				data = ms.ToArray();
			}
		}

		/// <summary>
		/// Returns the Type0 font (Identity-H, the font file embedded) that draws text WinAnsi can't hold with a font,
		/// writing its font dictionary and descriptor the first time; its glyphs, widths and ToUnicode map are
		/// written at <see cref="EndDoc"/>. Null when the font file can't be embedded.
		/// </summary>
		private TFontResource GetUnicodeFont(TUIFont font)
		{
			string key = font.Name + "\0" + (int)(font.Style & (TUIFontStyle.Bold | TUIFontStyle.Italic)) + "\0U";
			TFontResource res;
			if (Fonts.TryGetValue(key, out res)) return res;
			TrueTypeFontFile file = GetEmbeddedFontFile(font, false, true);
			if (file == null) return null;

			res = new TFontResource();
			res.ObjId = NextObj();
			res.ResName = PdfName.Map(TPdfToken.FontPrefix) + res.ObjId.ToString(CultureInfo.InvariantCulture);
			res.Data = file.Data;
			res.Glyphs = new TTrueTypeReader(new TFontDataReader(new TChunkByteArray(res.Data)), font.Name);
			if (FontSubset == TFontSubset.Subset)
			{
				res.Cids = new TGlyphSubset();
				res.Cids.Add(0, 0);
			}
			res.BaseFont = font.Name.Replace(" ", string.Empty) + (font.Bold && font.Italic ? PdfName.Map(TPdfToken.BoldItalic) : font.Bold ? PdfName.Map(TPdfToken.Bold) : font.Italic ? PdfName.Map(TPdfToken.Italic) : string.Empty);
			if (res.Cids != null) res.BaseFont = SubsetTag(res.ObjId) + res.BaseFont;
			res.CidFontId = NextObj();
			res.ToUnicodeId = NextObj();
			res.DescriptorId = NextObj();
			res.FontFileId = NextObj();
			Fonts.Add(key, res);

			ObjectWriter.BeginObj(this, FOut, res.ObjId);
			PdfDict.WriteStart(FOut);
			PdfDict.WriteTokenProp(FOut, TPdfToken.TypeName, TPdfToken.FontName);
			PdfDict.WriteTokenProp(FOut, TPdfToken.SubtypeName, TPdfToken.Type0Name);
			PdfDict.WriteProp(FOut, TPdfToken.BaseFontName, "/" + res.BaseFont);
			PdfDict.WriteTokenProp(FOut, TPdfToken.EncodingName, TPdfToken.IdentityHName);
			PdfDict.WriteProp(FOut, TPdfToken.DescendantFontsName, PdfName.Map(TPdfToken.OpenArray) + ObjectWriter.GetReference(res.CidFontId) + PdfName.Map(TPdfToken.CloseArray));
			PdfDict.WriteProp(FOut, TPdfToken.ToUnicodeName, ObjectWriter.GetReference(res.ToUnicodeId));
			PdfDict.WriteEnd(FOut);
			ObjectWriter.EndObj(FOut);

			double size = font.SizeInPoints;
			double descent = font.FontDescent() * 1000.0 / size;
			double ascent = (font.GetHeight(72) - font.FontDescent() - font.FontLinespacing()) * 1000.0 / size;
			TPdfFontFlags flags = TPdfFontFlags.Nonsymbolic;
			if (font.Italic) flags |= TPdfFontFlags.Italic;
			if (font.Bold) flags |= TPdfFontFlags.ForceBold;
			ObjectWriter.BeginObj(this, FOut, res.DescriptorId);
			PdfDict.WriteStart(FOut);
			PdfDict.WriteTokenProp(FOut, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
			PdfDict.WriteProp(FOut, TPdfToken.FontNameName, "/" + res.BaseFont);
			PdfDict.WriteIntProp(FOut, TPdfToken.FlagsName, (int)flags);
			PdfDict.WriteProp(FOut, TPdfToken.FontBBoxName, PdfNumber.GetArray(new double[] { 0, Math.Round(-descent), 1000, Math.Round(ascent) }, true));
			PdfDict.WriteIntProp(FOut, TPdfToken.ItalicAngleName, font.Italic ? -12 : 0);
			PdfDict.WriteIntProp(FOut, TPdfToken.FontAscentName, (long)Math.Round(ascent));
			PdfDict.WriteIntProp(FOut, TPdfToken.FontDescentName, (long)Math.Round(-descent));
			PdfDict.WriteIntProp(FOut, TPdfToken.CapHeightName, (long)Math.Round(ascent));
			PdfDict.WriteIntProp(FOut, TPdfToken.StemVName, font.Bold ? 120 : 80);
			PdfDict.WriteProp(FOut, TPdfToken.FontFile2Name, ObjectWriter.GetReference(res.FontFileId));
			PdfDict.WriteEnd(FOut);
			ObjectWriter.EndObj(FOut);
			return res;
		}

		/// <summary>
		/// The text as a hex string of CIDs of a Type0 font: the glyphs of the font file, or their places in its
		/// subset. Records each glyph's width and character; a character the font lacks is reported to
		/// <see cref="FlexCelTrace"/> once (<see cref="TPdfGlyphNotInFontError"/>).
		/// </summary>
		private static string GlyphString(TFontResource res, string text)
		{
			StringBuilder sb = new StringBuilder("<");
			for (int i = 0; i < text.Length; i++)
			{
				int c = char.IsSurrogatePair(text, i) ? char.ConvertToUtf32(text, i++) : text[i];
				if (c < FirstFontChar) continue; // control characters (a line feed in a cell that doesn't wrap) show nothing, as in the WinAnsi fonts.
				int glyph = res.Glyphs.GetGlyph(c, true, false, TPdfType.Standard, res.Missing);
				int cid;
				if (res.Cids == null) cid = glyph;
				else if (!res.Cids.TryGetNewId(glyph, out cid))
				{
					cid = res.Cids.Count;
					res.Cids.Add(glyph, cid);
				}
				res.Widths[cid] = Math.Round(res.Glyphs.GetGlyphWidth(glyph));
				res.ToUnicode.Add(cid, new TToUnicodeEntry(c));
				sb.Append(cid.ToString("X4", CultureInfo.InvariantCulture));
			}
			return sb.Append('>').ToString();
		}

		/// <summary>
		/// Writes the CIDFont, the font file (the subset of the glyphs used) and the ToUnicode map of a Type0 font.
		/// </summary>
		private void WriteUnicodeFont(TFontResource res)
		{
			StringBuilder w = new StringBuilder(PdfName.Map(TPdfToken.OpenArray));
			foreach (var cw in res.Widths) w.Append(cw.Key.ToString(CultureInfo.InvariantCulture)).Append(" [").Append(Num(cw.Value)).Append("] ");
			w.Append(PdfName.Map(TPdfToken.CloseArray));
			ObjectWriter.BeginObj(this, FOut, res.CidFontId);
			PdfDict.WriteStart(FOut);
			PdfDict.WriteTokenProp(FOut, TPdfToken.TypeName, TPdfToken.FontName);
			PdfDict.WriteTokenProp(FOut, TPdfToken.SubtypeName, TPdfToken.CIDFontType2Name);
			PdfDict.WriteProp(FOut, TPdfToken.BaseFontName, "/" + res.BaseFont);
			PdfText.Write(FOut, TPdfTokens.GetString(TPdfToken.CIDSystemInfo) + " " + TPdfTokens.GetString(TPdfToken.CIDToGIDMap) + " ");
			PdfDict.WriteProp(FOut, TPdfToken.FontDescriptorName, ObjectWriter.GetReference(res.DescriptorId));
			PdfDict.WriteProp(FOut, TPdfToken.WName, w.ToString());
			PdfDict.WriteEnd(FOut);
			ObjectWriter.EndObj(FOut);

			byte[] fontData = res.Data;
			if (res.Cids != null)
			{
				TChunkByteArray result = res.Glyphs.GetFontData(res.Cids);
				using (MemoryStream ms = new MemoryStream((int)result.Length))
				{
					result.WriteTo(ms, 0, (int)result.Length);
					fontData = ms.ToArray();
				}
			}
			WriteFontStream(res.FontFileId, fontData, fontData.Length);
			byte[] map = Encoding.ASCII.GetBytes(TPdfTokens.GetString(TPdfToken.ToUnicodeData) + res.ToUnicode.GetRangesText() + TPdfTokens.GetString(TPdfToken.ToUnicodeData2));
			WriteFontStream(res.ToUnicodeId, map, -1);
		}

		/// <summary>
		/// The tag that begins the name of a subset font (PDF 9.6.4): six capital letters made from the font's object
		/// number, so that no two subsets in a file share a name.
		/// </summary>
		private static string SubsetTag(int id)
		{
			char[] tag = new char[6];
			for (int i = 5; i >= 0; i--, id /= 26) tag[i] = (char)('A' + id % 26);
			return new string(tag) + "+";
		}

		private void WriteFontStream(int id, byte[] bytes, int length1)
		{
			byte[] data = Deflate(bytes);
			ObjectWriter.BeginObj(this, FOut, id);
			PdfDict.WriteStart(FOut);
			PdfDict.WriteIntProp(FOut, TPdfToken.LengthName, data.Length);
			if (length1 >= 0) PdfDict.WriteIntProp(FOut, TPdfToken.Length1Name, length1);
			PdfDict.WriteTokenProp(FOut, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
			PdfDict.WriteEnd(FOut);
			PdfStreamBlock.WriteStreamStart(FOut);
			FOut.Write(data);
			PdfStreamBlock.WriteStreamEnd(FOut);
			ObjectWriter.EndObj(FOut);
		}
	}
}
