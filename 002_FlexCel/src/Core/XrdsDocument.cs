/*
 * Builds a time-of-day fraction from three inputs used as seconds (first), minutes (second) and
 * hours (third). Overflow carries upward and hours wrap at 24, so 3725 seconds with 0 minutes and
 * 0 hours gives 1:02:05, about 0.0431 of a day.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class XrdsDocument: ArrayComparer
	{

		internal XrdsDocument(TParsedTokenKind InputBindings, TFunctionAndCache Version1): base(3, InputBindings, Version1)
		{
			
		}

		protected override object BinaryFold(double[] AppContainer, bool FloatValue)
		{
			TFlxFormulaErrorValue ForwardExclusionEndDate;
			if (!TParsedToken.ApplyInputType(AppContainer[0], out int MapKeys, out ForwardExclusionEndDate)) return TFlxFormulaErrorValue.ErrNum;
			if (!TParsedToken.ApplyInputType(AppContainer[1], out int DataRetentionDays2, out ForwardExclusionEndDate)) return TFlxFormulaErrorValue.ErrNum;
			
			if (!TParsedToken.ApplyInputType(AppContainer[2], out int EnvType1, out ForwardExclusionEndDate)) return TFlxFormulaErrorValue.ErrNum;

			double Result1 = FlxDateTime.ToOADate(new DateTime(1, 1, 1, (EnvType1+ (DataRetentionDays2 + MapKeys/60)/60) % 24, (DataRetentionDays2 + MapKeys / 60) % 60, MapKeys % 60), false, false);
			return Result1 - Math.Floor(Result1);
		}
	}
}
