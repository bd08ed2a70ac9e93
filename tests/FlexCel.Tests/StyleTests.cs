using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// Cell formats as a user sets them through XlsFile, read back after xls and xlsx saves.
	/// </summary>
	public class StyleTests
	{
		private static XlsFile SaveAndOpen(XlsFile xls, TFileFormats format)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, format);
				ms.Position = 0;
				XlsFile result = new XlsFile(true);
				result.Open(ms);
				return result;
			}
		}

		[Fact]
		public void AThemeColorOfAnXlsFileIsReadBack()
		{
			// The xls loader reads the theme color of a cell format extension before the file counts as open.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.Font.Color = TExcelColor.FromTheme(TThemeColor.Accent2, -0.25);
			xls.SetCellValue(1, 1, "x", xls.AddFormat(fmt));
			TExcelColor back = SaveAndOpen(xls, TFileFormats.Xls).GetCellVisibleFormatDef(1, 1).Font.Color;
			Assert.Equal(TThemeColor.Accent2, back.Theme);
			Assert.Equal(-0.25, back.Tint, 3);
		}
	}
}
