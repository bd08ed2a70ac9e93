// Writes the empty workbook templates that XlsAdapter loads for a new file (FlexCel.XlsAdapter.EmptyFiles.zip and the
// loose EmptyWorkbook*.xls resources): a BIFF8 workbook in an OLE2 compound file, as NPOI writes it, with the standard
// fonts, number formats, XFs and styles and one empty sheet "Sheet1". The templates differ only in the default font
// (4 FONT records), the sheet's default row height and, from Excel 2007 on, a THEME record that names the standard
// theme by its version (124226 Excel 2007/2010, 153222 Excel 2013, 164011 Excel 2016-2021, 202300 Excel 2023), with no
// theme package: the reader takes that theme from EmptyThemes.zip. Each has a RECALCID of the latest known Excel (191029).
// The BOF records name the version of Excel that last
// saved the file (verLastXLSaved: 0 Excel 97-2003, 4 2007, 6 2010, 7 2013, 8 2016 on; with 8, a build above 16729 is
// 2023), which is how a workbook made from a template knows its file format.
// Usage: mono MakeEmptyWorkbooks.exe <folder of src/XlsAdapter>
using System.IO;
using System.IO.Compression;
using NPOI.HSSF.Record;
using NPOI.HSSF.UserModel;

static class Program
{
	static byte[] Workbook(string fontName, short fontPoints, short rowHeightTwips, byte family, int themeVersion, int lastSaved, int build)
	{
		HSSFWorkbook wb = new HSSFWorkbook();
		// The SummaryInformation and DocumentSummaryInformation streams, the first with the creation and last saved dates
		// that XlsFile sets when it makes and saves a file.
		wb.CreateInformationProperties();
		wb.SummaryInformation.CreateDateTime = new System.DateTime(2020, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		wb.SummaryInformation.LastSaveDateTime = wb.SummaryInformation.CreateDateTime;
		SetVersion((BOFRecord)wb.InternalWorkbook.Records[0], lastSaved, build);
		foreach (Record r in wb.InternalWorkbook.Records)
		{
			if (r is WriteAccessRecord w) w.Username = ""; // NPOI writes the name of the user that runs it
		}
		// NPOI's FORMAT records 41 and 42 hold each other's text; Excel's (and XlsAdapter's built-in table) are 41
		// "Comma [0]" with no currency sign and 42 "Currency [0]" with it.
		var records = wb.InternalWorkbook.Records;
		for (int i = 0; i < records.Count; i++)
		{
			if (records[i] is FormatRecord f && (f.IndexCode == 41 || f.IndexCode == 42))
			{
				records.Insert(i, new FormatRecord(f.IndexCode, f.IndexCode == 41
					? "_(* #,##0_);_(* \\(#,##0\\);_(* \"-\"_);_(@_)" : "_(\"$\"* #,##0_);_(\"$\"* \\(#,##0\\);_(\"$\"* \"-\"_);_(@_)"));
				records.Remove(f);
			}
		}
		for (int i = 0; i < wb.InternalWorkbook.NumberOfFontRecords; i++)
		{
			var font = wb.InternalWorkbook.GetFontRecordAt(i < 4 ? i : i + 1);
			font.FontName = fontName;
			font.FontHeight = (short)(fontPoints * 20);
			font.Family = family;
		}
		// RECALCID: the calculation engine version of the latest known Excel (191029), which a new workbook saved with
		// RecalcVersion SameAsInputFile writes back (xlsx calcPr calcId); NPOI puts the record in its place.
		wb.InternalWorkbook.RecalcId.EngineId = 191029;
		if (themeVersion != 0)
		{
			// THEME (0x0896): FrtHeader (rt, grbitFrt, 8 reserved bytes) and dwThemeVersion, placed last before EOF.
			byte[] theme = new byte[16];
			theme[0] = 0x96; theme[1] = 0x08;
			System.BitConverter.GetBytes(themeVersion).CopyTo(theme, 12);
			wb.InternalWorkbook.Records.Insert(wb.InternalWorkbook.Records.Count - 1, new UnknownRecord(0x0896, theme));
		}
		var sheet = wb.CreateSheet("Sheet1");
		foreach (RecordBase r in ((HSSFSheet)sheet).Sheet.Records)
		{
			if (r is BOFRecord bof) SetVersion(bof, lastSaved, build);
			if (r is DefaultRowHeightRecord h) h.RowHeight = rowHeightTwips; // sheet.DefaultRowHeight would also set the flag "set by hand"
			// WSBOOL as a new sheet has it: automatic page breaks, summary rows below and columns right, outline symbols
			// (0x04C1). NPOI's default has the two bytes' flags wrong (fit to page, no page breaks nor outline symbols).
			if (r is WSBoolRecord b) { b.WSBool1 = 0xC1; b.WSBool2 = 0x04; }
		}
		using (MemoryStream ms = new MemoryStream())
		{
			wb.Write(ms);
			return ms.ToArray();
		}
	}

	static void SetVersion(BOFRecord bof, int lastSaved, int build)
	{
		bof.RequiredVersion = (bof.RequiredVersion & 0xFF) | (lastSaved << 8); // verLowestBiff, then verLastXLSaved
		if (build != 0) bof.Build = build;
	}

	static void Main(string[] args)
	{
		byte[] v2003 = Workbook("Arial", 10, 255, 0, 0, 0, 0);
		byte[] v2007 = Workbook("Calibri", 11, 300, 2, 124226, 4, 0);
		byte[] v2010 = Workbook("Calibri", 11, 300, 2, 124226, 6, 0);
		byte[] v2013 = Workbook("Calibri", 11, 300, 2, 153222, 7, 0);
		byte[] v2016 = Workbook("Calibri", 11, 300, 2, 164011, 8, 0);
		byte[] v2023 = Workbook("Aptos Narrow", 11, 288, 2, 202300, 8, 16730);
		string[] names = { "EmptyWorkbook.xls", "EmptyWorkbook2007.xls", "EmptyWorkbook2010.xls", "EmptyWorkbook2013.xls", "EmptyWorkbook2016.xls", "EmptyWorkbook2019.xls", "EmptyWorkbook2023.xls" };
		byte[][] data = { v2003, v2007, v2010, v2013, v2016, v2016, v2023 };
		using (FileStream fs = File.Create(Path.Combine(args[0], "EmptyFiles.zip")))
		using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Create))
		{
			for (int i = 0; i < names.Length; i++)
			{
				ZipArchiveEntry e = zip.CreateEntry(names[i], CompressionLevel.Optimal);
				e.LastWriteTime = new System.DateTimeOffset(2020, 1, 1, 0, 0, 0, System.TimeSpan.Zero);
				using (Stream s = e.Open()) s.Write(data[i], 0, data[i].Length);
				if (i < 3) File.WriteAllBytes(Path.Combine(args[0], names[i]), data[i]);
			}
		}
	}
}
