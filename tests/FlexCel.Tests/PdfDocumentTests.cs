/*
 * Tests that PDF export writes document properties, PDF/A identification, one page and bookmark
 * per visible sheet, embedded attachments and a verifiable signature. Export builds a workbook
 * with each sheet's name in A1, lets the test's callback configure the exporter, and exports all
 * visible sheets into one byte array. Text turns those bytes into a string with one char per byte.
 * Regex positions in that string are then byte offsets. The tests find an object by reading a
 * reference such as /Info n 0 R and then matching the object that starts with that number.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// The document parts of a PDF export: properties, PDF/A, several sheets with bookmarks, attachments and signing.
	/// </summary>
	public class PdfDocumentTests
	{
		/// <summary>
		/// A workbook of <paramref name="sheets"/> sheets (the last one hidden when <paramref name="hideLast"/>), each
		/// with its name in A1, exported with the settings that <paramref name="setup"/> makes.
		/// </summary>
		private static byte[] Export(int sheets, bool hideLast, Action<FlexCelPdfExport> setup)
		{
			XlsFile xls = new XlsFile(sheets, TExcelFileFormat.v2019, true);
			for (int sheet = 1; sheet <= sheets; sheet++)
			{
				xls.ActiveSheet = sheet;
				xls.SetCellValue(1, 1, xls.SheetName);
			}
			// ActiveSheet is still the last sheet after the loop, so only that one is hidden;
			// sheet 1 is made active again before the export.
			if (hideLast) xls.SheetVisible = TXlsSheetVisible.Hidden;
			xls.ActiveSheet = 1;
			using (MemoryStream ms = new MemoryStream())
			using (FlexCelPdfExport export = new FlexCelPdfExport(xls, true))
			{
				// The callback runs before the export so that every setting it makes applies to
				// the written file.
				setup(export);
				export.ExportAllVisibleSheets(ms, true);
				return ms.ToArray();
			}
		}

		private static string Text(byte[] pdf)
		{
			// Code page 28591 maps each byte to exactly one char, so string indices equal byte
			// offsets in the file.
			return Encoding.GetEncoding(28591).GetString(pdf);
		}

		private static X509Certificate2 Certificate()
		{
			return new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "signer.pfx"), "example");
		}

		[Fact]
		public void PropertiesGoToTheInfoDictionaryAndTheMetadata()
		{
			string pdf = Text(Export(1, false, e => e.Properties = new TPdfProperties("Book", "Ann", null, null, null, "en-US")));
			string info = Regex.Match(pdf, @"/Info (\d+) 0 R").Groups[1].Value;
			// Anchoring on a line start with the exact number keeps, for example, a reference to
			// object 7 from matching object 17.
			Assert.Matches(@"\n" + info + @" 0 obj\s*<<\s*/Title \(Book\)\s*/Author \(Ann\)", pdf);
			Assert.Contains("<dc:title><rdf:Alt><rdf:li xml:lang=\"x-default\">Book</rdf:li>", pdf);
			Assert.Contains("/Lang (en-US)", pdf);
		}

		[Fact]
		public void APdfAFileHasAnOutputIntentAndItsPartInTheMetadataAndTheVersionInItsHeader()
		{
			string pdf = Text(Export(1, false, e => { e.PdfType = TPdfType.PDFA3; e.PdfVersion = TPdfVersion.v17; }));
			Assert.StartsWith("%PDF-1.7", pdf);
			Assert.Matches(@"/OutputIntents \d+ 0 R", pdf);
			Assert.Contains("/S/GTS_PDFA1", pdf);
			Assert.Matches(@"<pdfaid:part>3</pdfaid:part>\s*<pdfaid:conformance>B</pdfaid:conformance>", pdf);
		}

		[Fact]
		public void TheVisibleSheetsGoToOneFileWithABookmarkEach()
		{
			// Three sheets with the third hidden must give two pages and two bookmarks, one per
			// visible sheet.
			string pdf = Text(Export(3, true, e => { }));
			Assert.Equal(2, Regex.Matches(pdf, @"/Type\s*/Page\b").Count);
			Assert.Matches(@"/Outlines \d+ 0 R", pdf);
			MatchCollection marks = Regex.Matches(pdf, @"/Title \((Sheet\d)\)\s*/Parent \d+ 0 R[^>]*/Dest \[(\d+) 0 R");
			Assert.Equal(new[] { "Sheet1", "Sheet2" }, new[] { marks[0].Groups[1].Value, marks[1].Groups[1].Value });
			// Each bookmark must point at a different page object.
			Assert.NotEqual(marks[0].Groups[2].Value, marks[1].Groups[2].Value);
		}

		[Fact]
		public void AnAttachedFileIsEmbeddedAndPdfA2RefusesIt()
		{
			Action<FlexCelPdfExport> attach = e => e.AttachFile("data.csv", "Values", "text/csv", DateTime.MinValue, TPdfAttachmentKind.Data,
				w => new MemoryStream(Encoding.ASCII.GetBytes("a;b\n")));
			string pdf = Text(Export(1, false, attach));
			Assert.Matches(@"/EmbeddedFiles \d+ 0 R", pdf);
			Assert.Matches(@"/Type/Filespec\s*/F \(data.csv\)", pdf);
			Assert.Matches(@"/Type /EmbeddedFile\s*/Subtype /text#2Fcsv[^>]*>>\s*stream\na;b\n\nendstream", pdf);
			// The same attachment under PDF/A-2 makes the export throw instead of writing a file.
			Assert.Throws<FlexCelPdfException>(() => Export(1, false, e => { attach(e); e.PdfType = TPdfType.PDFA2; }));
		}

		[Fact]
		public void ASignatureCoversTheWholeFileButItselfAndVerifies()
		{
			CmsSigner signer = new CmsSigner(Certificate()) { DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1") };
			byte[] pdf = Export(1, false, e => e.Signature = new TPdfSignature(new TBuiltInSignerFactory(signer)));
			// The first range runs from 0 to start and the second begins at end with length rest.
			// For [0 100 300 50] the file is 350 bytes and bytes 100 to 299 hold the hex
			// signature.
			Match range = Regex.Match(Text(pdf), @"/ByteRange \[0 (\d+) (\d+) (\d+)\]");
			int start = int.Parse(range.Groups[1].Value), end = int.Parse(range.Groups[2].Value), rest = int.Parse(range.Groups[3].Value);
			Assert.Equal(pdf.Length, end + rest);
			string hex = Encoding.ASCII.GetString(pdf, start, end - start);
			Assert.Matches("^<[0-9A-F]+>$", hex);

			byte[] signedBytes = new byte[start + rest];
			Array.Copy(pdf, 0, signedBytes, 0, start);
			Array.Copy(pdf, end, signedBytes, start, rest);
			// Subtracting 2 drops the angle brackets, and each byte is parsed from the hex pair at
			// 1 + 2i.
			byte[] der = new byte[(hex.Length - 2) / 2];
			for (int i = 0; i < der.Length; i++) der[i] = Convert.ToByte(hex.Substring(1 + 2 * i, 2), 16);
			// The signature is detached, so the signed content is supplied separately.
			// CheckSignature(true) verifies only the signature, not the certificate chain.
			SignedCms cms = new SignedCms(new ContentInfo(signedBytes), true);
			cms.Decode(der);
			cms.CheckSignature(true);
			Assert.Equal("CN=FlexCel Example Signer", cms.SignerInfos[0].Certificate.Subject);
		}

		[Fact]
		public void ACertificateThatCantSignStopsTheExport()
		{
			Assert.ThrowsAny<CryptographicException>(() => new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "signer.pfx"), "wrong"));
			// RawData holds only the public certificate, so this signer has no private key and
			// signing fails during the export.
			CmsSigner noKey = new CmsSigner(new X509Certificate2(Certificate().RawData));
			Assert.ThrowsAny<CryptographicException>(() => Export(1, false, e => e.Signature = new TPdfSignature(new TBuiltInSignerFactory(noKey))));
		}
	}
}
