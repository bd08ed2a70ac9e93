/*
 * Builds a date serial number from three numbers, read as day, month and year in that order; any
 * that fails its integer conversion gives #NUM!.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class NestedType: PersonalInfo
	{
		internal NestedType(TParsedTokenKind node, TFunctionAndCache function): base(3, node, function) { }

		protected override object BinaryFold(double[] vals, bool isDate1904)
		{
			if (!TParsedToken.SpecTestSub(vals[0], out int intDay, out _)) return TFlxFormulaErrorValue.ErrNum;
			if (!TParsedToken.SpecTestSub(vals[1], out int intMonth, out _)) return TFlxFormulaErrorValue.ErrNum;
			if (!TParsedToken.ApplyInputType(vals[2], out int intYear, out _)) return TFlxFormulaErrorValue.ErrNum;

			// Years below 1900 are offsets from 1900, so 99 gives 1999 while 2024 stays 2024.
			if (intYear < 1900) intYear += 1900;

			if (intYear < DateTime.MinValue.Year || intYear > DateTime.MaxValue.Year) return TFlxFormulaErrorValue.ErrNum;

			DateTime res = new DateTime(intYear, 1, 1);
			// Adding months and then days to 1 January lets out-of-range values roll over: month
			// 13 is January of the next year, and day 0 is the last day of the previous month.
			res = res.AddMonths(checked(intMonth - 1));
			res = res.AddDays(intDay - 1);
			return FlxDateTime.ToOADate(res, isDate1904);
		}
	}
}
