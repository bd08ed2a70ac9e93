/*
 * Runs XlsFile work under a chosen thread culture and checks that formula results,
 * case-insensitive search and the turning of typed text into numbers do not depend on that
 * culture. InCulture swaps Thread.CurrentThread.CurrentCulture for the length of one action and
 * restores the saved culture in a finally block. ExportTests calls it too, to fix the number
 * format of its exported text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// XlsFile used under a thread culture other than en-US: what the file formats hold stays culture-independent.
	/// </summary>
	public class CultureTests
	{
		internal static void InCulture(string name, Action action)
		{
			// The culture is saved before it is replaced so the finally block can restore it even
			// when an assertion inside action throws; otherwise later code on this thread would
			// run in the foreign culture.
			CultureInfo saved = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
			try
			{
				action();
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = saved;
			}
		}

		[Fact]
		public void CellInfoTypesWithAnIMatchInTurkish()
		{
			InCulture("tr-TR", () =>
			{
				XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
				// In tr-TR the lower case of "I" is the dotless "ı", so matching the info type
				// "WIDTH" must not follow the culture's casing rules. The test expects 8 as the
				// width of B1 in a new workbook.
				xls.SetCellValue(1, 1, new TFormula("=CELL(\"WIDTH\",B1)"));
				xls.Recalc();
				Assert.Equal(8.0, ((TFormula)xls.GetCellValue(1, 1)).Result);
			});
		}

		[Fact]
		public void ACaseInsensitiveFindMatchesPartOfATextWithAnIInTurkish()
		{
			InCulture("tr-TR", () =>
			{
				XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
				xls.SetCellValue(2, 2, "Fiyat listesi");
				// "fiy" differs from the text's "Fiy" only in case, and in tr-TR the upper case of
				// "i" is "İ", not "I". The ?. turns a miss into null, which fails the equality
				// instead of throwing.
				Assert.Equal("B2", xls.Find("fiy", null, null, true, true, false, false)?.CellRef);
			});
		}

		[Fact]
		public void BlankTextIsNoNumberWhereTheNaNSymbolIsEmpty()
		{
			// Mono's cs-CZ gives an empty NaN symbol, which double.TryParse matches.
			InCulture("cs-CZ", () =>
			{
				XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
				// The blank text goes to B1 and must stay text. COUNTIF looks only at B2:B3, which
				// are both empty, so it gives 2.
				xls.SetCellFromString(1, 2, " ");
				xls.SetCellValue(1, 1, new TFormula("=COUNTIF(B2:B3,\"\")"));
				xls.Recalc();
				Assert.Equal(" ", xls.GetCellValue(1, 2));
				Assert.Equal(2.0, ((TFormula)xls.GetCellValue(1, 1)).Result);
			});
		}

		[Fact]
		public void TheInfinitySymbolIsText()
		{
			InCulture("en-US", () =>
			{
				XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
				// The cell must read back as the same string, not as a number.
				xls.SetCellFromString(1, 1, "Infinity");
				Assert.Equal("Infinity", xls.GetCellValue(1, 1));
			});
		}

		[Fact]
		public void ATimeOfMoreThanADayIsANumberIn1904Dates()
		{
			InCulture("en-US", () =>
			{
				XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
				xls.OptionsDates1904 = true;
				// With 1904 dates switched on, "25:00" must still become 25/24 ≈ 1.041666667 days,
				// compared to nine decimal places.
				xls.SetCellFromString(1, 1, "25:00");
				Assert.Equal(25 / 24.0, (double)xls.GetCellValue(1, 1), 9);
			});
		}

		[Fact]
		public void CurrencyAndPercentAfterANoBreakSpaceAreNumbersInFrench()
		{
			// fr-FR writes a no-break space, its group separator in Mono, before the currency and percent signs.
			InCulture("fr-FR", () =>
			{
				XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
				xls.SetCellFromString(1, 1, "12,50\u00a0€");
				xls.SetCellFromString(2, 1, "50\u00a0%");
				// In fr-FR the comma is the decimal separator, so "12,50" gives 12.5. The percent
				// sign divides by 100, so "50 %" gives 0.5.
				Assert.Equal(12.5, xls.GetCellValue(1, 1));
				Assert.Equal(0.5, xls.GetCellValue(2, 1));
			});
		}
	}
}
