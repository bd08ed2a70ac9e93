using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class WorkbookModelTests
	{
		[Fact]
		public void XlsColorIndexesAndTints()
		{
			// 0 to 7 are fixed colors, 8 to 63 the palette (1-based), 0x40 the automatic text color.
			Assert.Equal(0xFF0000, TExcelColor.FromBiff8ColorIndex(2).RGB);
			TExcelColor palette = TExcelColor.FromBiff8ColorIndex(8);
			Assert.Equal(TColorType.Indexed, palette.ColorType);
			Assert.Equal(1, palette.Index);
			Assert.True(TExcelColor.FromBiff8ColorIndex(0x40).IsAutomatic);
			Assert.Equal(TAutomaticColor.DefaultBackground, TExcelColor.FromBiff8ColorIndex(0x41).AutomaticFillType);

			// A negative tint darkens the luminance by that fraction; a positive one moves it towards white.
			TUIColor dark = TExcelColor.FromArgb(0x808080, -0.5).ToColor(null);
			Assert.Equal(64, dark.R);
			Assert.Equal(64, dark.B);
			Assert.Equal(255, TExcelColor.FromArgb(0x000000, 1).ToColor(null).G);

			// An extended color of an xls record: type 2 (RGB) with a 16 bit tint and the value at offset 4.
			byte[] ext = { 2, 0, 0, 0, 0x12, 0x34, 0x56, 0 };
			TExcelColor rgb = TExcelColor.FromBiff8(ext, 0, 2, 4, 4);
			Assert.Equal(0x123456, rgb.RGB);
			Assert.Equal(0, rgb.Tint);
		}

		[Fact]
		public void HeadersAndFootersChosenByPage()
		{
			THeaderAndFooter hf = new THeaderAndFooter();
			hf.DefaultHeader = "odd";
			hf.FirstHeader = "first";
			hf.EvenHeader = "even";
			Assert.Equal("odd", hf.GetHeader(1));
			Assert.Equal("odd", hf.GetHeader(2));

			hf.DiffFirstPage = true;
			hf.DiffEvenPages = true;
			Assert.Equal("first", hf.GetHeader(1));
			Assert.Equal("even", hf.GetHeader(2));
			Assert.Equal("odd", hf.GetHeader(3));
			Assert.Equal(THeaderAndFooterKind.EvenPages, hf.GetHeaderAndFooterKind(4));
		}

		[Fact]
		public void RangeNamesThatLookLikeCellsAreRefused()
		{
			bool builtIn;
			Assert.True(TXlsNamedRange.IsValidRangeName("Sales_2024", out builtIn));
			Assert.False(builtIn);
			Assert.False(TXlsNamedRange.IsValidRangeName("A1", out builtIn));
			Assert.False(TXlsNamedRange.IsValidRangeName("XFD100", out builtIn));
			Assert.False(TXlsNamedRange.IsValidRangeName("R1C1", out builtIn));
			Assert.False(TXlsNamedRange.IsValidRangeName("1abc", out builtIn));
			Assert.True(TXlsNamedRange.IsValidRangeName(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), out builtIn));
			Assert.True(builtIn);
		}
	}
}
