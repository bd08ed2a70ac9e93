using System;
using System.IO;
using System.IO.Compression;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// Which cells the rules of a conditional format read from xlsx apply to.
	/// </summary>
	public class ConditionalFormatTests
	{
		/// <summary>
		/// An xlsx file with the values in A1 down (null: no cell, an error value: #DIV/0!) and one conditional format over
		/// them (or over sqref when not null) with a rule for each part of ruleAttributes (split at |), the first filling red,
		/// the others green: NPOI's expression rules, their type (and aboveAverage) attribute replaced by the part.
		/// </summary>
		private static XlsFile Open(string sqref, string ruleAttributes, params object[] values)
		{
			XSSFWorkbook wb = new XSSFWorkbook();
			ISheet sheet = wb.CreateSheet("S");
			for (int r = 0; r < values.Length; r++)
			{
				if (values[r] == null) continue;
				ICell cell = sheet.CreateRow(r).CreateCell(0);
				if (values[r] is string s) cell.SetCellValue(s);
				else if (values[r] is IRichTextString t) cell.SetCellValue(t);
				else if (values[r] is TFlxFormulaErrorValue) cell.SetCellErrorValue(FormulaError.DIV0.Code);
				else cell.SetCellValue(Convert.ToDouble(values[r]));
			}
			string[] parts = ruleAttributes.Split('|');
			IConditionalFormattingRule[] rules = new IConditionalFormattingRule[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				rules[i] = sheet.SheetConditionalFormatting.CreateConditionalFormattingRule("A1>0");
				rules[i].CreatePatternFormatting().FillBackgroundColor = i == 0 ? NPOI.HSSF.Util.HSSFColor.Red.Index : NPOI.HSSF.Util.HSSFColor.BrightGreen.Index;
			}
			sheet.SheetConditionalFormatting.AddConditionalFormatting(new[] { NPOI.SS.Util.CellRangeAddress.ValueOf("A1:A" + values.Length) }, rules);
			MemoryStream ms = new MemoryStream();
			wb.Write(ms, true);
			using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Update, true))
			{
				string xml;
				using (StreamReader r = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open())) xml = r.ReadToEnd();
				zip.GetEntry("xl/worksheets/sheet1.xml").Delete();
				int n = 0;
				xml = System.Text.RegularExpressions.Regex.Replace(xml, "type=\"expression\"([^>]*) aboveAverage=\"1\"", m => parts[n++] + m.Groups[1].Value);
				using (StreamWriter w = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open())) w.Write(xml.Replace("sqref=\"A1:A" + values.Length, "sqref=\"" + (sqref ?? "A1:A" + values.Length)));
			}
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			return xls;
		}

		/// <summary>
		/// r or g for each cell of A1 down that the format fills red or green, - for the others.
		/// </summary>
		private static string Marks(XlsFile xls, int count)
		{
			string result = "";
			for (int r = 1; r <= count; r++)
			{
				TFlxFormat f = xls.ConditionallyModifyFormat(xls.GetCellVisibleFormatDef(r, 1), r, 1);
				result += f == null ? "-" : f.FillPattern.FgColor.ToColor(xls).R == 255 ? "r" : "g";
			}
			return result;
		}

		[Fact]
		public void NextWeekEndsOnItsSaturday()
		{
			double sunday = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek).ToOADate();
			Assert.Equal("-rr-", Marks(Open(null, "type=\"timePeriod\" timePeriod=\"nextWeek\"", sunday + 6, sunday + 7, sunday + 13, sunday + 14), 4));
		}

		[Fact]
		public void ATextRuleOfNoTextIsSavedWithItsTextAttribute()
		{
			// The xlsx save left out text="", and the file saved failed to open (NullReferenceException).
			XlsFile xls = Open(null, "type=\"containsText\" operator=\"containsText\" text=\"\"", "ab", 5);
			MemoryStream ms = new MemoryStream();
			xls.Save(ms, TFileFormats.Xlsx);
			XlsFile back = new XlsFile(true);
			back.Open(new MemoryStream(ms.ToArray()));
			Assert.Equal(Marks(xls, 2), Marks(back, 2));
		}

		[Fact]
		public void ARuleOverWholeColumnsIsRead()
		{
			// An sqref may name whole columns (and rows); the file failed to open.
			Assert.Equal("-rrr-", Marks(Open("A:A", "type=\"expression\"", 0, 1, 2, 3), 5));
		}

		[Fact]
		public void BlankCellsAreThoseOfNoTextButSpaces()
		{
			// As Excel's rules LEN(TRIM(A1))=0 and LEN(TRIM(A1))>0: spaces are blank, an error is neither.
			object[] values = { 1, null, "  ", TFlxFormulaErrorValue.ErrDiv0 };
			Assert.Equal("-rr-", Marks(Open(null, "type=\"containsBlanks\"", values), 4));
			Assert.Equal("r---", Marks(Open(null, "type=\"notContainsBlanks\"", values), 4));
		}

		[Fact]
		public void TwoAverageRulesOfOneFormatEachTakeTheirOwnBound()
		{
			// Mean 2.8, deviation 3.92: one deviation above is only 10, below the average are the zeros. The second rule
			// took the deviation away from the first (which then filled 4 too).
			Assert.Equal("ggg-r", Marks(Open(null, "type=\"aboveAverage\" stdDev=\"1\"|type=\"aboveAverage\" aboveAverage=\"0\"", 0, 0, 0, 4, 10), 5));
			// After a top N and a unique rule the rules were no longer asked (mean 3.6, deviation 3.65: only 10 is above).
			Assert.Equal("rr--g", Marks(Open(null, "type=\"top10\" rank=\"1\" bottom=\"1\"|type=\"uniqueValues\"|type=\"aboveAverage\" stdDev=\"1\"", 0, 0, 4, 4, 10), 5));
		}

		[Fact]
		public void ABottomNRuleSavedAsXlsTakesTheNthSmallestValue()
		{
			// An xls also keeps a top/bottom N rule as a formula, ranked MIN(N, COUNT(range)). A bottom N took MAX there:
			// SMALL gave the largest value and every cell matched.
			XlsFile xls = Open(null, "type=\"top10\" rank=\"2\" bottom=\"1\"", 4, 1, 5, 2, 3);
			MemoryStream ms = new MemoryStream();
			xls.Save(ms, TFileFormats.Xls);
			IConditionalFormattingRule rule = new NPOI.HSSF.UserModel.HSSFWorkbook(new MemoryStream(ms.ToArray())).GetSheetAt(0)
				.SheetConditionalFormatting.GetConditionalFormattingAt(0).GetRule(0);
			Assert.Equal("SMALL(($A$1:$A$5),MIN(2,COUNT($A$1:$A$5)))>=A1", rule.Formula1);
		}

		[Fact]
		public void RichTextIsADuplicateOfTheSameText()
		{
			XSSFRichTextString rich = new XSSFRichTextString("abc");
			rich.ApplyFont(0, 2, new XSSFFont { IsBold = true });
			Assert.Equal("rr-", Marks(Open(null, "type=\"duplicateValues\"", rich, "ABC", "b"), 3));
		}

		[Fact]
		public void RichTextComparesAsItsText()
		{
			XSSFWorkbook wb = new XSSFWorkbook();
			ISheet sheet = wb.CreateSheet("S");
			XSSFRichTextString rich = new XSSFRichTextString("abc");
			rich.ApplyFont(0, 2, new XSSFFont { IsBold = true });
			sheet.CreateRow(0).CreateCell(0).SetCellValue(rich);
			IConditionalFormattingRule rule = sheet.SheetConditionalFormatting.CreateConditionalFormattingRule(ComparisonOperator.Equal, "\"ABC\"");
			rule.CreatePatternFormatting().FillBackgroundColor = NPOI.HSSF.Util.HSSFColor.Red.Index;
			sheet.SheetConditionalFormatting.AddConditionalFormatting(new[] { NPOI.SS.Util.CellRangeAddress.ValueOf("A1") }, rule);
			MemoryStream ms = new MemoryStream();
			wb.Write(ms, true);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			Assert.Equal("r", Marks(xls, 1));
			xls.SetCellValue(1, 2, new TFormula("=A1=\"ABC\""));
			xls.Recalc();
			Assert.Equal(true, ((TFormula)xls.GetCellValue(1, 2)).Result);
		}

		[Fact]
		public void AFormatWhoseCellsAreAllOverwrittenByAMoveGoes()
		{
			XlsFile xls = Open(null, "type=\"expression\"", 1, 2, 3);
			xls.MoveRange(new TXlsCellRange(1, 2, 3, 2), 1, 1, TFlxInsertMode.NoneDown, true);
			Assert.Equal(0, xls.ConditionalFormatCount);
		}
	}
}
