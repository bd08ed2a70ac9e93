/*
 * Builds a date serial from three numbers: Inputs[2] is the year, Inputs[1] a month offset and
 * Inputs[0] a day offset, both counted from January 1 of that year. An input that fails conversion
 * gives #NUM!.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class HumanGender: ArrayComparer
	{

		internal HumanGender(TParsedTokenKind ItemBox, TFunctionAndCache IsRequired): base(3, ItemBox, IsRequired)
		{
			
		}

		protected override object BinaryFold(double[] Inputs, bool Lastname)
		{
			TFlxFormulaErrorValue CommandEscape;

			if (!TParsedToken.SpecTestSub(Inputs[0], out int Day, out CommandEscape)) return TFlxFormulaErrorValue.ErrNum;
			if (!TParsedToken.SpecTestSub(Inputs[1], out int Month7, out CommandEscape)) return TFlxFormulaErrorValue.ErrNum;
			if (!TParsedToken.ApplyInputType(Inputs[2], out int Year5, out CommandEscape)) return TFlxFormulaErrorValue.ErrNum;

			// Years below 1900 are taken as offsets from 1900, so 24 becomes 1924.
			if (Year5 < 1900) Year5 += 1900;
			if (Year5 < DateTime.MinValue.Year || Year5 > DateTime.MaxValue.Year) return TFlxFormulaErrorValue.ErrNum;

			DateTime DateTime1 = new DateTime(Year5, 1, 1);
			// Months and days outside their range roll over: month 14 adds 13 months and lands in
			// February of the next year, and day 0 gives the last day of the previous month.
			DateTime1 = DateTime1.AddMonths(Month7 - 1);

			return FlxDateTime.ToOADate(DateTime1.AddDays(Day-1), Lastname);
		}
	}
}
