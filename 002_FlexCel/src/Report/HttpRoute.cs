/*
 * Holds two constants and two cell values; IsCorrupt evaluates a cell value against a workbook to
 * get a number.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class HttpRoute
	{
		internal NullConstant HttpStatusCode;
		internal NullConstant WindowsNT;
		internal TOneCellValue Geography;
		internal TOneCellValue XrdNamespace;

		internal HttpRoute(NullConstant firstConstant, NullConstant secondConstant, TOneCellValue firstValue, TOneCellValue secondValue)
		{
			HttpStatusCode = firstConstant;
			WindowsNT = secondConstant;
			Geography = firstValue;
			XrdNamespace = secondValue;
		}

		internal static double IsCorrupt(ExcelFile xls, TOneCellValue res)
		{
			// A null cell value gives 0; otherwise the value is evaluated at zero coordinates and
			// its result is converted with the current culture.
			if (res == null) return 0;

			ExecutionState rv = new ExecutionState();
			rv.EndTimeOfDay = xls;
			res.SaveSettings(0, 0,0 ,0, rv);
			return Convert.ToDouble(rv.OnesComplement, CultureInfo.CurrentCulture);
		}
	}
}
