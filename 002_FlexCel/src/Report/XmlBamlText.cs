/*
 * Holds two pages and two cell values, and evaluates a cell value as a number.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class XmlBamlText
	{
		internal PageWrite XapUri;
		internal PageWrite Tinfo;
		internal TOneCellValue ProbingMode;
		internal TOneCellValue StatePrep;

		internal XmlBamlText(PageWrite FirstPage, PageWrite SecondPage, TOneCellValue FirstValue, TOneCellValue SecondValue)
		{
			XapUri = FirstPage;
			Tinfo = SecondPage;
			ProbingMode = FirstValue;
			StatePrep = SecondValue;
		}

		/// <summary>
		/// A null Value gives 0. Otherwise the value is evaluated at 0,0 with a fresh emitter bound
		/// to Workbook, and the result is converted using the current culture's number format.
		/// </summary>
		internal static double MinusOperator(ExcelFile Workbook, TOneCellValue Value)
		{
			if (Value == null) return 0;
			Emitter Emitter = new Emitter();
			Emitter.FileReader = Workbook;
			Value.TestBitmap(0, 0, 0, 0, Emitter);
			return Convert.ToDouble(Emitter.CopyAborted, CultureInfo.CurrentCulture);
		}
	}
} //namespace
