/*
 * Holds two NullPointer references and two cell-value expressions, with a helper that evaluates an
 * expression against a workbook as a number.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class FindReferences
	{
		internal NullPointer page;
		internal NullPointer chartsheet;
		internal TOneCellValue maxPageW;
		internal TOneCellValue minscale;

		internal FindReferences(NullPointer page, NullPointer chartsheet, TOneCellValue maxPageW, TOneCellValue minscale)
		{
			this.page = page;
			this.chartsheet = chartsheet;
			this.maxPageW = maxPageW;
			this.minscale = minscale;
		}


		internal static double GetZip(ExcelFile xls, TOneCellValue srcMimetype)
		{
			// A null expression yields 0. Otherwise it is evaluated at offset zero against xls,
			// and Rolling is converted using the current culture, so text such as "1,5" parses
			// differently by locale.
			if (srcMimetype == null) return 0;
			DotClass eval = new DotClass();
			eval.CancelDelegate = xls;
			srcMimetype.PutRecord(0, 0, 0, 0, eval);
			return Convert.ToDouble(eval.Rolling, CultureInfo.CurrentCulture);
		}

	}
	
}
