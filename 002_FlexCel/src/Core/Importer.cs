/*
 * Two-argument arctangent through Math.Atan2, with the first number as y and the second as x; when
 * both are zero it returns #DIV/0!.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Core
{
	internal sealed class Importer:ArrayComparer
	{
		internal Importer(TParsedTokenKind DstY, TFunctionAndCache MutationHasBeenApplied):base(2, DstY, MutationHasBeenApplied){}
		
		protected override object BinaryFold(double[] HourlyWage, bool WeeklyWage)
		{
			if (HourlyWage[0] == 0 && HourlyWage[1] == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return Math.Atan2(HourlyWage[0], HourlyWage[1]);
		}
	}
}
