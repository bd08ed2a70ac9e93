// Writes the empty workbook templates that XlsAdapter loads for a new file (FlexCel.XlsAdapter.EmptyFiles.zip and the
// loose EmptyWorkbook*.xls resources): a BIFF8 workbook in an OLE2 compound file, as NPOI writes it, with the standard
// fonts, number formats, XFs and styles and one empty sheet "Sheet1". The templates differ only in the default font
// (4 FONT records) and the sheet's default row height. Usage: mono MakeEmptyWorkbooks.exe <folder of src/XlsAdapter>
using System.IO;
using System.IO.Compression;
using NPOI.HSSF.Record;
using NPOI.HSSF.UserModel;

static class Program
{
	static byte[] Workbook(string fontName, short fontPoints, short rowHeightTwips, byte family)
	{
		HSSFWorkbook wb = new HSSFWorkbook();
		foreach (Record r in wb.InternalWorkbook.Records)
		{
			if (r is WriteAccessRecord w) w.Username = ""; // NPOI writes the name of the user that runs it
		}
		for (int i = 0; i < wb.InternalWorkbook.NumberOfFontRecords; i++)
		{
			var font = wb.InternalWorkbook.GetFontRecordAt(i < 4 ? i : i + 1);
			font.FontName = fontName;
			font.FontHeight = (short)(fontPoints * 20);
			font.Family = family;
		}
		var sheet = wb.CreateSheet("Sheet1");
		foreach (RecordBase r in ((HSSFSheet)sheet).Sheet.Records)
		{
			if (r is DefaultRowHeightRecord h) h.RowHeight = rowHeightTwips; // sheet.DefaultRowHeight would also set the flag "set by hand"
		}
		using (MemoryStream ms = new MemoryStream())
		{
			wb.Write(ms);
			return ms.ToArray();
		}
	}

	static void Main(string[] args)
	{
		byte[] v2003 = Workbook("Arial", 10, 255, 0);
		byte[] v2007 = Workbook("Calibri", 11, 300, 2);
		byte[] v2023 = Workbook("Aptos Narrow", 11, 288, 2);
		string[] names = { "EmptyWorkbook.xls", "EmptyWorkbook2007.xls", "EmptyWorkbook2010.xls", "EmptyWorkbook2013.xls", "EmptyWorkbook2016.xls", "EmptyWorkbook2019.xls", "EmptyWorkbook2023.xls" };
		byte[][] data = { v2003, v2007, v2007, v2007, v2007, v2007, v2023 };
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
