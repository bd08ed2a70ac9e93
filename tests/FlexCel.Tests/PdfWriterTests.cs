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
		private static string InflateStreams(string pdf)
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
	}
}
