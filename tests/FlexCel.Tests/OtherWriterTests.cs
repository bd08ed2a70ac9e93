using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// XlsFile opens xls files written by another program (NPOI) and keeps what they hold.
	/// </summary>
	public class OtherWriterTests
	{
		private static XlsFile OpenNpoiXls(System.Action<ISheet> fill)
		{
			HSSFWorkbook wb = new HSSFWorkbook();
			ISheet sheet = wb.CreateSheet("Data");
			for (int r = 0; r < 4; r++) sheet.CreateRow(r).CreateCell(0).SetCellValue(r);
			fill(sheet);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				ms.Position = 0;
				XlsFile xls = new XlsFile(true);
				xls.Open(ms);
				return xls;
			}
		}

		[Fact]
		public void AnAutofilterOfAnotherWriterOpens()
		{
			// The drop-down objects of an autofilter hold list data (ftLbsData) whose header size word is not its length.
			XlsFile xls = OpenNpoiXls(s => s.SetAutoFilter(new CellRangeAddress(0, 3, 0, 1)));
			TXlsCellRange range = xls.GetAutoFilterRange();
			Assert.Equal(1, range.Top);
			Assert.Equal(2, range.Right);
		}

		[Fact]
		public void ConditionalFormatsOfAnXlsFileAreReadAndSaveAsXlsx()
		{
			XlsFile xls = OpenNpoiXls(s =>
			{
				IConditionalFormattingRule rule = s.SheetConditionalFormatting.CreateConditionalFormattingRule(ComparisonOperator.GreaterThan, "1");
				rule.CreateFontFormatting().SetFontStyle(false, true);
				s.SheetConditionalFormatting.AddConditionalFormatting(new[] { CellRangeAddress.ValueOf("A1:A4") }, rule);
			});
			Assert.Equal(1, xls.ConditionalFormatCount);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xlsx);
				ms.Position = 0;
				XlsFile back = new XlsFile(true);
				back.Open(ms);
				Assert.Equal(1, back.ConditionalFormatCount);
			}
		}
	}
}
