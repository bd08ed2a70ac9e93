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

		[Fact]
		public void AGradientFillOfAnXlsFileIsReadBackAsAGradient()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.FillPattern.Pattern = TFlxPatternStyle.Gradient;
			fmt.FillPattern.Gradient = new TExcelLinearGradient(new[] { new TGradientStop(0, TExcelColor.FromArgb(0xFF, 0, 0)), new TGradientStop(1, TExcelColor.FromArgb(0, 0, 0xFF)) }, 45);
			xls.SetCellValue(1, 1, "x", xls.AddFormat(fmt));
			TFlxFillPattern back = SaveAndOpen(xls, TFileFormats.Xls).GetCellVisibleFormatDef(1, 1).FillPattern;
			Assert.Equal(TFlxPatternStyle.Gradient, back.Pattern);
			Assert.Equal(45, ((TExcelLinearGradient)back.Gradient).RotationAngle);
		}
	}
}
