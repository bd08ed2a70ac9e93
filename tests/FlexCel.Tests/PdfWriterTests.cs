using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using FlexCel.Core;
using FlexCel.Pdf;
using Xunit;

namespace FlexCel.Tests
{
	public class PdfWriterTests
	{
		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

		/// <summary>
		/// Writes one page the way the render adapters draw on the writer.
		/// </summary>
		private static string WritePage(string text)
		{
			PdfWriter pdf = new PdfWriter();
			using (MemoryStream ms = new MemoryStream())
			{
				pdf.BeginDoc(ms);
				pdf.NewPage();
				using (TUIPen pen = TUIPen.Create(TUIColor.FromArgb(255, 0, 0), 2))
				using (TUIBrush brush = TUISolidBrush.Create(TUIColor.FromArgb(0, 0, 255)))
				using (TUIFont font = TUIFont.Create("Arial", 12))
				{
					pdf.DrawLine(pen, 10, 10, 200, 10);
					pdf.DrawRectangle(pen, 50, 60, 100, 40);
					pdf.DrawString(text, font, brush, 72, 144);
				}
				pdf.EndDoc();
				return Latin1.GetString(ms.ToArray());
			}
		}

		/// <summary>
		/// The data of every FlateDecode stream of the file, uncompressed (zlib: two header bytes, then deflate).
		/// </summary>
		internal static string InflateStreams(string pdf)
		{
			StringBuilder sb = new StringBuilder();
			foreach (Match m in Regex.Matches(pdf, @"/Length (\d+)[^>]*?/FlateDecode[^>]*>>\s*stream\r?\n", RegexOptions.Singleline))
			{
				int len = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
				byte[] data = Latin1.GetBytes(pdf.Substring(m.Index + m.Length, len));
				Assert.Equal(0x78, data[0]);
				using (DeflateStream z = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
				using (StreamReader r = new StreamReader(z, Latin1))
				{
					sb.Append(r.ReadToEnd()).Append('\n');
				}
			}
			return sb.ToString();
		}

		[Fact]
		public void OnePageWithLineRectangleAndTextIsAValidFile()
		{
			string pdf = WritePage("Hello PDF");

			Assert.StartsWith("%PDF-1.", pdf);
			Assert.EndsWith("%%EOF\n", pdf);

			// startxref points at the cross reference table, and each object in use starts where its entry says.
			Match start = Regex.Match(pdf, @"startxref\n(\d+)\n%%EOF\n$");
			Assert.True(start.Success);
			int xref = int.Parse(start.Groups[1].Value, CultureInfo.InvariantCulture);
			Match table = Regex.Match(pdf.Substring(xref), @"^xref\n0 (\d+)\n");
			Assert.True(table.Success);
			int count = int.Parse(table.Groups[1].Value, CultureInfo.InvariantCulture);
			string[] entries = pdf.Substring(xref + table.Length).Split('\n');
			Assert.StartsWith("0000000000 65535 f", entries[0]);
			int used = 0;
			for (int i = 1; i < count; i++)
			{
				Assert.Equal(20, entries[i].Length + 1); //each entry is 20 bytes with its line end.
				if (entries[i].EndsWith(" n ", StringComparison.Ordinal))
				{
					int offset = int.Parse(entries[i].Substring(0, 10), CultureInfo.InvariantCulture);
					Assert.StartsWith(i.ToString(CultureInfo.InvariantCulture) + " 0 obj", pdf.Substring(offset));
					used++;
				}
			}
			Assert.True(used >= 5); //pages, page, content, font, catalog, info.
			Assert.Equal(pdf.LastIndexOf("\nendobj\n", StringComparison.Ordinal) + 8, xref);

			// The trailer names the catalog, which names the page tree with its one page.
			Match trailer = Regex.Match(pdf, @"trailer\s*<<.*?/Size " + count + @"\b.*?/Root (\d+) 0 R", RegexOptions.Singleline);
			Assert.True(trailer.Success);
			Match catalog = Regex.Match(pdf, @"\n" + trailer.Groups[1].Value + @" 0 obj\s*<<[^>]*/Type\s*/Catalog[^>]*/Pages (\d+) 0 R");
			Assert.True(catalog.Success);
			Assert.Matches(@"\n" + catalog.Groups[1].Value + @" 0 obj\s*<<[^>]*/Type\s*/Pages[^>]*/Count 1\b", pdf);

			// The page content draws the line, the rectangle and the text, in a font the page names.
			string content = InflateStreams(pdf);
			Assert.Matches(@"10 10 m\s+200 10 l\s+S", content);
			Assert.Matches(@"50 60 100 40 re\s+S", content);
			Match text = Regex.Match(content, @"BT (/\w+) 12 Tf .*?\(Hello PDF\) Tj ET", RegexOptions.Singleline);
			Assert.True(text.Success);
			Assert.Matches(@"/Font\s*<<\s*" + text.Groups[1].Value + @" \d+ 0 R", pdf);
		}

		[Fact]
		public void TextIsWrittenAsAnEscapedWinAnsiString()
		{
			// Parentheses and backslashes are escaped so the string stays closed; other characters take their
			// WinAnsi byte, the encoding that the font declares.
			string content = InflateStreams(WritePage("f(x) = a\\b \u00e9\u20ac"));
			Assert.Contains("(f\\(x\\) = a\\\\b \u00e9\u0080) Tj", content);
		}

		[Fact]
		public void ALinkUriIsAsciiAndASheetCommentIsInvisible()
		{
			PdfWriter pdf = new PdfWriter();
			using (MemoryStream ms = new MemoryStream())
			{
				pdf.BeginDoc(ms);
				pdf.NewPage();
				pdf.Hyperlink(10, 10, 50, 20, "https://example.com/\u0436?a=b");
				// A sheet comment is an invisible square over its cell: it must not hide the cell's text.
				pdf.Comment(10, 10, 50, 20, "note", new TPdfCommentProperties(TPdfCommentType.Square, TPdfCommentIcon.Note, 0, TUIColor.FromArgb(255, 255, 255), TUIColor.FromArgb(0, 0, 0)));
				pdf.EndDoc();
				string s = Latin1.GetString(ms.ToArray());
				Assert.Contains("/URI (https://example.com/%D0%B6?a=b)", s);
				Assert.Matches(@"/Subtype/Square[^>]*/CA 0\b", s);
			}
		}

		[Fact]
		public void ALinkToAPortraitPageFromALandscapePageTakesTheHeightOfItsTarget()
		{
			PdfWriter pdf = new PdfWriter();
			using (MemoryStream ms = new MemoryStream())
			{
				pdf.BeginDoc(ms);
				pdf.PageSize = new TPaperDimensions(string.Empty, 850, 1100);
				pdf.NewPage();
				pdf.PageSize = new TPaperDimensions(string.Empty, 1100, 850);
				pdf.NewPage();
				pdf.Hyperlink(10, 10, 50, 20, 1, 72, 72);
				pdf.EndDoc();
				Assert.Matches(@"/XYZ 72 720 null", Latin1.GetString(ms.ToArray())); // 792 - 72 on the letter page.
			}
		}

		[Fact]
		public void AnOutlinedCurveIsClosedOnlyWhereItsFlagSays()
		{
			PdfWriter pdf = new PdfWriter();
			using (MemoryStream ms = new MemoryStream())
			using (TUIPen pen = TUIPen.Create(TUIColor.FromArgb(0, 0, 0), 1))
			{
				pdf.BeginDoc(ms);
				pdf.NewPage();
				// An oval's outline is closed; an arc's (or a smile's) is not, and no chord joins its ends.
				TPointF[] closedCurve = { new TPointF(0, 0), new TPointF(10, 0), new TPointF(10, 10), new TPointF(0, 10) };
				TPointF[] openCurve = { new TPointF(20, 0), new TPointF(30, 0), new TPointF(30, 10), new TPointF(20, 10) };
				pdf.DrawAndFillMultiBeziers(pen, null, new TPointF[][] { closedCurve, openCurve }, new bool[] { true, false });
				pdf.EndDoc();
				Assert.Matches(@"0 10 c h 20 0 m 30 0 30 10 20 10 c\s+S Q", InflateStreams(Latin1.GetString(ms.ToArray())));
			}
		}

		[Fact]
		public void TextBeyondWinAnsiKeepsTheWinAnsiFontWhenNoFontFileIsFound()
		{
			PdfWriter pdf = new PdfWriter();
			pdf.GetFontFolder += (sender, e) => { e.FontPath = "/nonexistent"; e.Applied = true; };
			using (MemoryStream ms = new MemoryStream())
			using (TUIBrush brush = TUISolidBrush.Create(TUIColor.FromArgb(0, 0, 0)))
			using (TUIFont font = TUIFont.Create("DejaVu Sans", 12))
			{
				pdf.BeginDoc(ms);
				pdf.NewPage();
				pdf.DrawString("a\u0436", font, brush, 72, 144);
				pdf.EndDoc();
				Assert.Contains("(a?) Tj", InflateStreams(Latin1.GetString(ms.ToArray())));
			}
		}

		[Fact]
		public void TextIsMeasuredUnkernedAsItIsDrawn()
		{
			// The text is drawn with the Widths of each character, which know no kerning ("To" is kerned by the system).
			using (TUIFont font = TUIFont.Create("DejaVu Sans", 12))
			{
				PdfWriter pdf = new PdfWriter();
				Assert.Equal(pdf.MeasureString("T", font).Width + pdf.MeasureString("o", font).Width, pdf.MeasureString("To", font).Width, 6);
			}
		}

		/// <summary>
		/// A TrueType file of the machine (DejaVu Sans where fontconfig installed it).
		/// </summary>
		private static byte[] SystemTrueTypeFont()
		{
			string[] files = Directory.Exists("/usr/share/fonts") ? Directory.GetFiles("/usr/share/fonts", "*.ttf", SearchOption.AllDirectories) : new string[0];
			Array.Sort(files, StringComparer.Ordinal);
			string file = Array.Find(files, f => Path.GetFileName(f) == "DejaVuSans.ttf") ?? (files.Length > 0 ? files[0] : null);
			Assert.True(file != null, "no TrueType font file on this machine");
			return File.ReadAllBytes(file);
		}

		/// <summary>
		/// Writes a page with text in a font embedded from <paramref name="fontFile"/>, and returns the embedded font file.
		/// </summary>
		private static byte[] EmbeddedFontFile(byte[] fontFile, TFontSubset subset)
		{
			PdfWriter pdf = new PdfWriter();
			pdf.FontEmbed = TFontEmbed.Embed;
			pdf.FontSubset = subset;
			pdf.GetFontData += (sender, e) => { e.FontData = fontFile; e.Applied = true; };
			using (MemoryStream ms = new MemoryStream())
			{
				pdf.BeginDoc(ms);
				pdf.NewPage();
				using (TUIBrush brush = TUISolidBrush.Create(TUIColor.FromArgb(0, 0, 0)))
				using (TUIFont font = TUIFont.Create("DejaVu Sans", 12))
				{
					pdf.DrawString("Hello", font, brush, 72, 144);
				}
				pdf.EndDoc();
				string s = Latin1.GetString(ms.ToArray());
				Match m = Regex.Match(s, @"/Length (\d+)\s*/Length1 (\d+)[^>]*>>\s*stream\r?\n", RegexOptions.Singleline);
				Assert.True(m.Success);
				byte[] data = Latin1.GetBytes(s.Substring(m.Index + m.Length, int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)));
				using (DeflateStream z = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
				using (MemoryStream font = new MemoryStream())
				{
					z.CopyTo(font);
					Assert.Equal(int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), (int)font.Length);
					return font.ToArray();
				}
			}
		}

		private static int ReadUInt16(byte[] data, int pos)
		{
			return (data[pos] << 8) | data[pos + 1];
		}

		private static string TableTags(byte[] font)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < ReadUInt16(font, 4); i++) sb.Append(Encoding.ASCII.GetString(font, 12 + 16 * i, 4)).Append(';');
			return sb.ToString();
		}

		private static int NumGlyphs(byte[] font)
		{
			for (int i = 0; i < ReadUInt16(font, 4); i++)
			{
				if (Encoding.ASCII.GetString(font, 12 + 16 * i, 4) == "maxp") return ReadUInt16(font, (ReadUInt16(font, 12 + 16 * i + 8) << 16 | ReadUInt16(font, 12 + 16 * i + 10)) + 4);
			}
			return -1;
		}

		[Fact]
		public void EmbeddedFontHoldsOnlyTheGlyphsOfTheWinAnsiCharacters()
		{
			byte[] original = SystemTrueTypeFont();
			byte[] subset = EmbeddedFontFile(original, TFontSubset.Subset);

			// A TrueType file with the tables a subset keeps, its glyphs renumbered from 0: the missing glyph, one
			// for each character from 32 to 255 and the parts of the composite ones.
			Assert.Equal(new byte[] { 0, 1, 0, 0 }, new ArraySegment<byte>(subset, 0, 4));
			string tags = TableTags(subset);
			Assert.Contains("glyf", tags);
			Assert.Contains("loca", tags);
			Assert.Contains("cmap", tags);
			Assert.DoesNotContain("GSUB", tags);
			Assert.InRange(NumGlyphs(subset), 150, 300);
			Assert.True(NumGlyphs(original) > 1000);
			Assert.True(subset.Length < original.Length / 4);

			// Without subsetting the file is embedded as it is.
			Assert.Equal(original, EmbeddedFontFile(original, TFontSubset.DontSubset));
		}

		[Fact]
		public void NoToUnicodeRangeCrossesALowByteBoundary()
		{
			// Every second code point, so that glyphs that follow each other in the subset map to code points that don't.
			StringBuilder text = new StringBuilder();
			for (int c = 0x100; c < 0x2B0; c += 2) text.Append((char)c);
			for (int c = 0x400; c < 0x500; c += 2) text.Append((char)c);
			byte[] fontFile = SystemTrueTypeFont();
			PdfWriter pdf = new PdfWriter();
			pdf.FontEmbed = TFontEmbed.Embed;
			pdf.FontSubset = TFontSubset.Subset;
			pdf.GetFontData += (sender, e) => { e.FontData = fontFile; e.Applied = true; };
			using (MemoryStream ms = new MemoryStream())
			{
				pdf.BeginDoc(ms);
				pdf.NewPage();
				using (TUIBrush brush = TUISolidBrush.Create(TUIColor.FromArgb(0, 0, 0)))
				using (TUIFont font = TUIFont.Create("DejaVu Sans", 12))
				{
					pdf.DrawString(text.ToString(), font, brush, 72, 144);
				}
				pdf.EndDoc();

				// A bfrange may only vary the last byte of its codes: <00FE><0101> is not one.
				int ranges = 0;
				foreach (Match block in Regex.Matches(InflateStreams(Latin1.GetString(ms.ToArray())), @"beginbfrange(.*?)endbfrange", RegexOptions.Singleline))
				{
					foreach (Match m in Regex.Matches(block.Groups[1].Value, @"^<([0-9A-F]{2})[0-9A-F]{2}><([0-9A-F]{2})[0-9A-F]{2}>", RegexOptions.Multiline))
					{
						Assert.Equal(m.Groups[1].Value, m.Groups[2].Value);
						ranges++;
					}
				}
				Assert.True(ranges > 0);
			}
		}

		[Fact]
		public void AnImageFileThatIsNoJpegIsSavedAgainWhenJpegIsAskedFor()
		{
			// The bytes of a bmp file at hand can't go under the DCT filter: the image is saved as jpeg (FF D8 ...).
			using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(4, 3))
			using (MemoryStream bmpFile = new MemoryStream())
			{
				bmp.Save(bmpFile, System.Drawing.Imaging.ImageFormat.Bmp);
				bmpFile.Position = 0;
				using (TUIImage image = TUIImage.FromStream(bmpFile))
				using (MemoryStream ms = new MemoryStream())
				{
					PdfWriter pdf = new PdfWriter();
					pdf.BeginDoc(ms);
					pdf.NewPage();
					pdf.DrawImage(image, new TUIRectangle(10, 10, 40, 30), bmpFile, -1, true);
					pdf.EndDoc();
					string s = Latin1.GetString(ms.ToArray());
					Match m = Regex.Match(s, @"/Filter /DCTDecode\s*>>\s*stream\r?\n");
					Assert.True(m.Success);
					Assert.Equal("\u00ff\u00d8", s.Substring(m.Index + m.Length, 2));
				}
			}
		}

		[Fact]
		public void AnImageGivenOnlyAsAFileThatIsNoPngIsRead()
		{
			// Only the bytes of a bmp file, no image: the PNG check reads its start, and the file must be read from its first byte.
			using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(4, 3))
			using (MemoryStream bmpFile = new MemoryStream())
			using (MemoryStream ms = new MemoryStream())
			{
				bmp.Save(bmpFile, System.Drawing.Imaging.ImageFormat.Bmp);
				PdfWriter pdf = new PdfWriter();
				pdf.BeginDoc(ms);
				pdf.NewPage();
				pdf.DrawImage(null, new TUIRectangle(10, 10, 40, 30), bmpFile, -1, false);
				pdf.EndDoc();
				Assert.Matches(@"/Width 4\s*/Height 3", Latin1.GetString(ms.ToArray()));
			}
		}

		[Fact]
		public void TwoPalettePngsWithTheSameIndicesButOtherColoursAreBothWritten()
		{
			// Both 2x2 images have index 0 everywhere; only the palette tells red from blue.
			using (MemoryStream red = new MemoryStream())
			using (MemoryStream blue = new MemoryStream())
			using (MemoryStream ms = new MemoryStream())
			{
				foreach (MemoryStream png in new[] { red, blue })
				using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(2, 2, System.Drawing.Imaging.PixelFormat.Format8bppIndexed))
				{
					System.Drawing.Imaging.ColorPalette palette = bmp.Palette;
					palette.Entries[0] = png == red ? System.Drawing.Color.Red : System.Drawing.Color.Blue;
					bmp.Palette = palette;
					bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
				}
				PdfWriter pdf = new PdfWriter();
				pdf.BeginDoc(ms);
				pdf.NewPage();
				pdf.DrawImage(null, new TUIRectangle(10, 10, 20, 20), red, -1, false);
				pdf.DrawImage(null, new TUIRectangle(40, 10, 20, 20), blue, -1, false);
				pdf.EndDoc();
				Assert.Equal(2, Regex.Matches(Latin1.GetString(ms.ToArray()), "/Indexed").Count);
			}
		}

		[Fact]
		public void TheMetadataDatesAreGregorianWithColonsInAnyCulture()
		{
			// Thai counts years in the Buddhist era (2026 is 2569); Finnish puts dots between hours, minutes and seconds.
			foreach (string culture in new string[] { "th-TH", "fi-FI" })
			{
				CultureTests.InCulture(culture, () =>
				{
					string pdf = WritePage("x");
					string year = Regex.Match(pdf, @"/CreationDate \(D:(\d{4})").Groups[1].Value;
					Assert.Matches(@"<xmp:CreateDate>" + year + @"-\d\d-\d\dT\d\d:\d\d:\d\d[+-]\d\d:\d\d</xmp:CreateDate>", pdf);
				});
			}
		}
	}
}
