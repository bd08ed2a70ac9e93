using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Report;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.Example
{
	/// <summary>
	/// Formats a few values with cell number formats and writes them on a one-page PDF; then creates a
	/// workbook with a number, a text and a formula, saves it as .xlsx and .xls beside the PDF, opens each
	/// file again and prints what it reads back; then it exports the sheet to a PDF (example.sheet.pdf), a workbook of two
	/// sheets to a signed PDF/A file (example.book.pdf), the sheet to a PNG image, a workbook of three sheets to one HTML page
	/// with its sheet selector (example.sheets.htm) and the pages of a sheet to PNG files; last it fills a report.
	/// Usage: FlexCel.Example.exe [output.pdf [certificate password]]
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string path = args.Length > 0 ? args[0] : "example.pdf";
			object[][] cells =
			{
				new object[] { 1234.5, "#,##0.00" },
				new object[] { -0.125, "0.0%;(0.0%)" },
				new object[] { new DateTime(2026, 12, 13), "yyyy-mm-dd" },
				new object[] { "text", "0.00;-0.00;0;\"[\"@\"]\"" },
			};

			PdfWriter pdf = new PdfWriter();
			using (FileStream fs = new FileStream(path, FileMode.Create))
			{
				pdf.BeginDoc(fs);
				pdf.NewPage();
				using (TUIBrush brush = TUISolidBrush.Create(TUIColor.FromArgb(0, 0, 0)))
				using (TUIFont font = TUIFont.Create("Arial", 12))
				{
					for (int i = 0; i < cells.Length; i++)
					{
						string text = TFlxNumberFormat.FormatValue(cells[i][0], (string)cells[i][1], null);
						Console.WriteLine(cells[i][1] + " -> " + text);
						pdf.DrawString(text, font, brush, 72, 72 + 18 * i);
					}
				}
				pdf.EndDoc();
			}
			Console.WriteLine("Wrote " + path);

			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 1234.5);
			xls.SetCellValue(2, 1, "text");
			xls.SetCellValue(3, 1, new TFormula("=A1*2"));
			xls.SetCellValue(4, 1, new TFormula("=GCD(12,18)+EDATE(DATE(2026,1,31),1)")); // add-in functions
			foreach (string extension in new string[] { ".xlsx", ".xls" })
			{
				string workbookPath = Path.ChangeExtension(path, extension);
				xls.Save(workbookPath);
				XlsFile back = new XlsFile(workbookPath);
				back.Recalc();
				Console.WriteLine(workbookPath + ": A1 = " + back.GetCellValue(1, 1) + ", A2 = " + back.GetCellValue(2, 1)
					+ ", A3 = " + back.GetCellValue(3, 1) + " = " + ((TFormula)back.GetCellValue(3, 1)).Result
					+ ", A4 = " + back.GetCellValue(4, 1) + " = " + ((TFormula)back.GetCellValue(4, 1)).Result);
			}

			// The sheet as it prints: to PDF and to a PNG image of its first page.
			string sheetPdf = Path.ChangeExtension(path, ".sheet.pdf");
			using (FlexCelPdfExport pdfExport = new FlexCelPdfExport(xls, true))
			{
				pdfExport.Export(sheetPdf);
			}
			Console.WriteLine("Wrote " + sheetPdf);

			// Two sheets in one PDF/A-3 file with a title and author, a bookmark per sheet, an attached file and a
			// signature made with signer.pfx (openssl; the password is "example", or the second argument).
			XlsFile pdfBook = new XlsFile(2, TExcelFileFormat.v2019, true);
			for (int sheet = 1; sheet <= 2; sheet++)
			{
				pdfBook.ActiveSheet = sheet;
				pdfBook.SetCellValue(1, 1, "Sheet " + sheet);
			}
			X509Certificate2 certificate;
			try
			{
				certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "signer.pfx"), args.Length > 1 ? args[1] : "example");
			}
			catch (CryptographicException e)
			{
				Console.Error.WriteLine("signer.pfx can't be read: " + e.Message);
				return 1;
			}
			string bookPdf = Path.ChangeExtension(path, ".book.pdf");
			using (FlexCelPdfExport bookExport = new FlexCelPdfExport(pdfBook, true))
			using (FileStream fs = new FileStream(bookPdf, FileMode.Create))
			{
				bookExport.Properties = new TPdfProperties("Example book", "FlexCel example", null, null, null, "en-US");
				bookExport.PdfType = TPdfType.PDFA3;
				bookExport.FontEmbed = TFontEmbed.Embed;
				bookExport.AttachFile("values.csv", "The values of the sheets", "text/csv", DateTime.Now, TPdfAttachmentKind.Data,
					writer => { writer.Write(Encoding.UTF8.GetBytes("Sheet 1\nSheet 2\n")); return null; });
				bookExport.Signature = new TPdfSignature(new TBuiltInSignerFactory(new CmsSigner(certificate) { DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1") }));
				bookExport.ExportAllVisibleSheets(fs, true);
			}
			Console.WriteLine("Wrote " + bookPdf + ": 2 sheets, PDF/A-3, bookmarks, values.csv attached, signed by " + certificate.Subject);

			string png = Path.ChangeExtension(path, ".png");
			using (FlexCelImgExport imgExport = new FlexCelImgExport(xls, true))
			{
				TPaperDimensions paper = imgExport.GetRealPageSize();
				using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap((int)(paper.Width / 100.0 * imgExport.Resolution), (int)(paper.Height / 100.0 * imgExport.Resolution)))
				{
					using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
					{
						g.Clear(System.Drawing.Color.White);
						TImgExportInfo info = null;
						imgExport.ExportNext(g, ref info);
					}
					bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
				}
			}
			Console.WriteLine("Wrote " + png);

			// Three sheets as one HTML page with its sheet selector (tabs above each sheet), each sheet linking to a cell of the
			// next; then the pages of a sheet saved as PNG files and opened again.
			XlsFile book = new XlsFile(3, TExcelFileFormat.v2019, true);
			for (int sheet = 1; sheet <= 3; sheet++)
			{
				book.ActiveSheet = sheet;
				book.SetCellValue(1, 1, "Go to Sheet" + (sheet % 3 + 1));
				book.AddHyperLink(new TXlsCellRange(1, 1, 1, 1), new THyperLink(THyperLinkType.CurrentWorkbook, "", "", null, "Sheet" + (sheet % 3 + 1) + "!B3"));
				book.SetCellValue(3, 2, "Cell B3 of Sheet" + sheet);
			}
			book.ActiveSheet = 1;
			string sheetsHtml = Path.ChangeExtension(path, ".sheets.htm");
			new FlexCelHtmlExport(book, true).ExportAllVisibleSheets(sheetsHtml, null, new TSheetSelector(TSheetSelectorPosition.Top), null);
			string page = File.ReadAllText(sheetsHtml);
			for (int sheet = 1; sheet <= 3; sheet++)
			{
				bool ok = page.Contains("<a id=\"flxsheet_Sheet" + sheet + "\"></a>") && page.Contains("<td class='flxsheetsel_current'>Sheet" + sheet + "</td>")
					&& page.Contains("<a href=\"#FLXCELL_SHEET" + sheet + "-B3\"") && page.Contains("<a id=\"FLXCELL_SHEET" + sheet + "-B3\"></a>Cell B3 of Sheet" + sheet);
				Console.WriteLine(sheetsHtml + ": Sheet" + sheet + " with its tab, and a link to its B3 that lands: " + ok);
				if (!ok) return 1;
			}
			book.ActiveSheet = 2;
			for (int row = 4; row <= 70; row++) book.SetCellValue(row, 1, row);
			using (FlexCelImgExport imgExport = new FlexCelImgExport(book, true))
			{
				foreach (string file in imgExport.SaveAsImage(Path.ChangeExtension(path, ".Sheet2.png"), TXlsImgType.Png))
				{
					using (System.Drawing.Bitmap back = new System.Drawing.Bitmap(file)) Console.WriteLine("Wrote " + file + ": " + back.Width + " x " + back.Height + " pixels");
				}
			}

			XlsFile template = new XlsFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReportTemplate.xlsx"));
			System.Data.DataTable items = new System.Data.DataTable("Items");
			items.Columns.Add("Name", typeof(string));
			items.Columns.Add("Price", typeof(double));
			items.Rows.Add("Apple", 1.5);
			items.Rows.Add("Pear", 2.25);
			using (FlexCelReport report = new FlexCelReport())
			{
				report.SetValue("Title", "Prices");
				report.AddTable("Items", items);
				report.Run(template);
			}
			string reportPath = Path.ChangeExtension(path, ".report.xlsx");
			template.Save(reportPath);
			for (int row = 1; row <= 5; row++)
			{
				Console.WriteLine(reportPath + " row " + row + ": " + template.GetCellValue(row, 1) + " " + template.GetCellValue(row, 2));
			}
			return 0;
		}
	}
}
