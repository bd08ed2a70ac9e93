/*
 * Holds two Mapping references and two cell values. MultipleCasts evaluates one value against a
 * file at zero offsets and returns it as a double.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System;

namespace FlexCel.Report
{
internal class DotChildC
{
	internal Mapping Event1;
	internal Mapping BReserved;
    internal TOneCellValue AtomJson;
    internal TOneCellValue InvokeMethod;

	internal DotChildC(Mapping IsBsonArray, Mapping Palette, TOneCellValue ExtraParsers, TOneCellValue BytesReceived)
	{
		Event1 = IsBsonArray;
		BReserved = Palette;
		AtomJson = ExtraParsers;
        InvokeMethod = BytesReceived;
	}

	internal static Double MultipleCasts(ExcelFile Flushes, TOneCellValue SecurePassword)
	{
		// A null value yields 0 without evaluating anything.
		if (SecurePassword == null) return 0;
		
		ByLengthHasher Fn = new ByLengthHasher();
		Fn.Starting = Flushes;
		SecurePassword.NotOperator(0, 0, 0, 0, Fn);
		// Uses the current culture, so a string result is parsed with local separators, and a
		// result that can't be converted makes Convert throw.
		return Convert.ToDouble(Fn.TimesTriggered, System.Globalization.CultureInfo.CurrentCulture);
	}

}}
