using System;
using System.Globalization;
using System.Threading;
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class TFlxNumberFormatTests
	{
		private static string Fmt(object value, string format)
		{
			CultureInfo saved = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			try
			{
				return TFlxNumberFormat.FormatValue(value, format, null);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = saved;
			}
		}

		[Fact]
		public void FormatsNumbersWithDecimalsAndThousands()
		{
			Assert.Equal("1,234.50", Fmt(1234.5, "#,##0.00"));
			Assert.Equal("12.5%", Fmt(0.125, "0.0%"));
			Assert.Equal("1235", Fmt(1234567.0, "0,"));
		}

		[Fact]
		public void SectionsPickTheFormatBySignAndText()
		{
			// The second section formats negatives without adding its own minus sign.
			Assert.Equal("(5.00)", Fmt(-5.0, "0.00;(0.00)"));
			// With one section a negative value keeps its minus sign.
			Assert.Equal("-5.00", Fmt(-5.0, "0.00"));
			Assert.Equal("zero", Fmt(0.0, "0;-0;\"zero\""));
			Assert.Equal("text: abc", Fmt("abc", "0;-0;0;\"text: \"@"));
		}

		[Fact]
		public void ConditionsChooseTheSection()
		{
			Assert.Equal("big", Fmt(150.0, "[>100]\"big\";\"small\""));
			Assert.Equal("small", Fmt(50.0, "[>100]\"big\";\"small\""));
			// A matched condition that only holds negatives shows no minus sign; one that also
			// holds positives keeps it; the other section of two takes the sign of the rest.
			Assert.Equal("5", Fmt(-5.0, "[<0]0"));
			Assert.Equal("-3", Fmt(-3.0, "[<5]0;0"));
			Assert.Equal("5", Fmt(-5.0, "[>=0]0;0"));
			Assert.Equal("-5", Fmt(-5.0, "[>100]\"big\";0"));
			// When every section is conditional and none holds, the cell shows # marks.
			Assert.Equal("###################", Fmt(5.0, "[>100]0;[<-100]0;[=0]0"));
		}

		[Fact]
		public void AColourAfterTheConditionColoursTheSection()
		{
			TUIColor color = TUIColor.Empty;
			Assert.Equal("150", TFlxNumberFormat.FormatValue(150.0, "[>100][Red]0;0", ref color, null).ToString());
			Assert.Equal(Colors.Red, color);
		}

		[Fact]
		public void APaletteColourAfterTheConditionWithNoWorkbookIsPassedOver()
		{
			// With no workbook there is no palette to read [Color10] from; the section is shown without it.
			Assert.Equal("150", Fmt(150.0, "[>100][Color10]0;0"));
		}

		[Fact]
		public void AnOptionalDecimalShowsNoTrailingZero()
		{
			Assert.Equal("0.5", Fmt(0.5, "#,##0.##"));
			Assert.Equal("0.", Fmt(0.0001, "0.#"));
			Assert.Equal("1.", Fmt(999.9999, "0.#,"));
		}

		[Fact]
		public void RoundingCarriesIntoTheExponentAndFractionsTakeTheClosest()
		{
			// A mantissa rounding up to 10 (or 1000 in engineering form) moves to the next exponent.
			Assert.Equal("1.00E+01", Fmt(9.999, "0.00E+00"));
			Assert.Equal("1.0E+3", Fmt(999.96, "##0.0E+0"));
			Assert.Equal("1.0E+0", Fmt(0.99999, "0.0E+0"));
			// The closest fraction whose denominator fits the placeholders, not the last convergent.
			Assert.Equal("3 14/99", Fmt(Math.PI, "# ??/??"));
			Assert.Equal(" 5/7", Fmt(0.7, "# ?/?"));
		}

		[Fact]
		public void AFractionWhoseTermTheDivisionRoundsUpIsStillExact()
		{
			// 1 / 0.01 is 100 in doubles, where 1 % 0.01 leaves 0.00999...
			Assert.Equal("   1/100", Fmt(0.01, "# ???/???"));
		}

		[Fact]
		public void AZeroInEngineeringFormShowsOneIntegerDigit()
		{
			// Built-in format 48.
			Assert.Equal("0.0E+0", Fmt(0.0, "##0.0E+0"));
		}

		[Fact]
		public void AFractionThatRoundsToAWholeCarriesIntoTheIntegerPart()
		{
			Assert.Equal("2  ", Fmt(1.999, "# ?/?"));
			Assert.Equal("-1  ", Fmt(-0.999, "# ?/?"));
			Assert.Equal("2/1", Fmt(1.999, "?/?"));
		}

		[Fact]
		public void ElapsedSecondsCountTheSecondTheClockRoundsTo()
		{
			// 12307 / 86400 times 86400 is 12306.99999...
			Assert.Equal("12307", Fmt(12307 / 86400.0, "[s]"));
			Assert.Equal("60.00", Fmt(59.9999 / 86400, "[ss].00"));
		}

		[Fact]
		public void MinutesAfterElapsedHoursAndALiteralAreMinutes()
		{
			Assert.Equal("37 h 45 m", Fmt(37.75 / 24, "[h] \"h\" mm \"m\""));
		}

		[Fact]
		public void ThreeMsAfterTheHourAreTheMonthName()
		{
			Assert.Equal("13 Mar", Fmt(45000.5625, "h mmm"));
		}

		[Fact]
		public void AnHourAfterAmPmIsOnTheTwelveHourClock()
		{
			Assert.Equal("PM 1:45", Fmt(13.75 / 24, "AM/PM h:mm"));
		}

		[Fact]
		public void ABracketAfterADatePartPrintsTheCharacterBeforeItOnce()
		{
			Assert.Equal("2023-03-15 18:00", Fmt(45000.75, "yyyy-mm-dd [Red]hh:mm"));
		}

		[Fact]
		public void ADateFormatWithAnEmptyZeroSectionIsADateFormat()
		{
			// Find of a DateTime looks only at cells whose format HasDateOrTime says holds one.
			Assert.True(TFlxNumberFormat.HasDateOrTime("m/d/yyyy;;"));
		}

		[Fact]
		public void ANegativeSerialWithTheSystemLongDateIsNoDate()
		{
			// As with yyyy-mm-dd, a negative serial is no date in the 1900 system.
			Assert.Equal("###################", Fmt(-1234.5, "[$-F800]dddd, mmmm dd, yyyy"));
		}

		[Fact]
		public void FormatsDatesFromSerialNumbers()
		{
			// 45000 is 15 March 2023 in the 1900 date system.
			Assert.Equal("2023-03-15", Fmt(45000.0, "yyyy-mm-dd"));
			Assert.Equal("15-Mar-23 12:00", Fmt(45000.5, "dd-mmm-yy hh:mm"));
		}
	}
}
