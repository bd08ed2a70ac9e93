/*
 * Builds a date serial in the workbook's date system from day, month and year values, read from
 * the array in that order.
 */
using System;



namespace FlexCel.Core
{
	internal sealed class RandomClass: Type1Point1
	{		
		internal RandomClass(TParsedTokenKind SpaRoom6, TFunctionAndCache StorageSize)
			: base(3, SpaRoom6, StorageSize)
		{
		}

		protected override object AsActionResult(double[] MultiMedia, bool Component2)
		{
			TFlxFormulaErrorValue P2V6;

			int Content96;
			if (!TParsedToken.SpecTestSub(MultiMedia[0], out Content96, out P2V6)) return TFlxFormulaErrorValue.ErrNum;
			int Content97;
			if (!TParsedToken.SpecTestSub(MultiMedia[1], out Content97, out P2V6)) return TFlxFormulaErrorValue.ErrNum;
			int Content98;
			if (!TParsedToken.ApplyInputType(MultiMedia[2], out Content98, out P2V6)) return TFlxFormulaErrorValue.ErrNum;

			// Years below 1900 are offsets from 1900, so 5 becomes 1905.
			if (Content98 < 1900) Content98 += 1900;

			if (Content98 < DateTime.MinValue.Year || Content98 > DateTime.MaxValue.Year) return TFlxFormulaErrorValue.ErrNum;

			DateTime EndOfWord = new DateTime(Content98, 1, 1);
			// Months and days are added to January 1, so out-of-range values roll over: month 13
			// moves into the next year, and day 0 gives the last day of the previous month.
			EndOfWord = EndOfWord.AddMonths(Content97 - 1);

			EndOfWord = EndOfWord.AddDays(Content96 - 1);

			return FlxDateTime.ToOADate(EndOfWord, Component2);



		}
	}
}
