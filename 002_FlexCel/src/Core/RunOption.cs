/*
 * Builds a date serial from three numbers taken as day, month and year, treating day and month as
 * offsets from the start of the year so they can roll over.
 */
using System;

namespace FlexCel.Core
{
	#region StackWrite
	internal sealed class RunOption: LambdaMethod
	{
		internal RunOption(TParsedTokenKind Constant, TFunctionAndCache Addresses)
			: base(3, Constant, Addresses)
		{
		}

		protected override object ParseNew(double[] WordNavigator, bool NewItems)
		{
			TFlxFormulaErrorValue val;
			
			int day; 
			if (!TParsedToken.SpecTestSub(WordNavigator[0], out day, out val)) return TFlxFormulaErrorValue.ErrNum;
			int month; 
			if (!TParsedToken.SpecTestSub(WordNavigator[1], out month, out val)) return TFlxFormulaErrorValue.ErrNum;
			int year; 
			if (!TParsedToken.ApplyInputType(WordNavigator[2], out year, out val)) return TFlxFormulaErrorValue.ErrNum;

			// Years below 1900 count from 1900, so 5 becomes 1905.
			if (year < 1900) year += 1900;

			if (year < DateTime.MinValue.Year || year > DateTime.MaxValue.Year) return TFlxFormulaErrorValue.ErrNum;
			DateTime dt = new DateTime(year, 1, 1);
			// Example: month 14 with day 0 lands on January 31 of the next year.
			dt = dt.AddMonths(month - 1);
			return FlxDateTime.ToOADate(dt.AddDays(day - 1), NewItems);
		}
	}
	#endregion

}
