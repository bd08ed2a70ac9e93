using System.IO;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// FlexCelHtmlExport writes the active sheet of a workbook as a whole HTML page: the CSS of its formats in the head,
	/// its cells as a table in the body.
	/// </summary>
	public class HtmlExportTests
	{
		[Fact]
		public void ExportWritesAPageWithTheCellsAndTheirFormats()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.Font.Style = TFlxFontStyles.Bold;
			xls.SetCellFormat(1, 1, xls.AddFormat(fmt));
			xls.SetCellValue(1, 1, "Item");
			xls.SetCellValue(2, 2, 7.0);

			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".htm");
			try
			{
				new FlexCelHtmlExport(xls, true).Export(path, null, null);
				string html = File.ReadAllText(path);
				Assert.StartsWith("<!DOCTYPE html>", html);
				Assert.Contains(".flx1 {", html);
				Assert.Contains("font-weight:bold", html);
				Assert.Contains("<td class='flx1'><span  style ='height:15pt;'>Item</span></td>", html);
				Assert.Contains(">7</span></td>", html);
				Assert.EndsWith("</html>", html.TrimEnd());
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
