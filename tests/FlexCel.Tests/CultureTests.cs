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
		private static void InCulture(string name, Action action)
		{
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
				Assert.Equal("B2", xls.Find("fiy", null, null, true, true, false, false)?.CellRef);
			});
		}
	}
}
