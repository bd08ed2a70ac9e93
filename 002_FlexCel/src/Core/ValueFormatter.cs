/*
 * Counts the days between two dates on a 30-day-month basis. An optional flag, evaluated before
 * the dates, chooses how month-end days are adjusted. AsAddSetting turns each date argument,
 * whether text or number, into a DateTime.
 */
#region Using directives

using System;

using FlexCel.Core;

#endregion

namespace FlexCel.Core
{
	internal sealed class ValueFormatter: TFunctionToken
	{
		internal ValueFormatter(int IsSuccess, TParsedTokenKind LastYYValue, TFunctionAndCache TabIndex)
			: base(IsSuccess, LastYYValue, TabIndex) //2,3 parameters.
		{
		}

		internal override object Evaluate(TParsedTokenList ObjectName, TFormulaCellContext Counter4, TRangeAggregator IsOrganizer, TEvalState LastCallToGo, TEvaluationId ScrollOffset)
		{
			bool BasisBs = false;
			if (FArgCount > 2)
			{
				object Basis = ObjectName.EvaluateNext(Counter4, LastCallToGo, ScrollOffset);
				if (Basis is TFlxFormulaErrorValue) return Basis;
				if (!TParsedToken.UpdateSeats(Basis, out BasisBs)) return TFlxFormulaErrorValue.ErrValue;
			}

			object Data1 = AsAddSetting(ObjectName, Counter4, LastCallToGo, ScrollOffset);
			if (Data1 is TFlxFormulaErrorValue) return Data1;
			DateTime date1 = (DateTime) Data1;

			object Data2 = AsAddSetting(ObjectName, Counter4, LastCallToGo, ScrollOffset);
			if (Data2 is TFlxFormulaErrorValue) return Data2;
			DateTime date2 = (DateTime) Data2;

			int months = (date1.Month - date2.Month) + 12 * (date1.Year - date2.Year);

			int day1 = date1.Day;
			int day2 = date2.Day;
			if (day2 > 30) day2 = 30;
			// With the flag false, the last day of February in date2 counts as 30, and a day1 of
			// 31 drops to 30 only when day2 is 30. With the flag true, a day1 of 31 always drops
			// to 30.
			if (!BasisBs && date2.Month == 2)
			{
				if (date2.Day == 29 || (date2.Day == 28 && !DateTime.IsLeapYear(date2.Year))) day2 = 30;
			}
			if (day1 > 30)
			{
				if (!BasisBs)
				{
					if (day2 >= 30) day1 = 30;
				}
				else day1 = 30;
			}

			// Example with the flag false, date1 31 March 2021 and date2 28 February 2021: months
			// is 1, day2 becomes 30 and day1 becomes 30, so 30 + 30 - 30 = 30.
			return months * 30 + day1 - day2;
		}

		private static object AsAddSetting(TParsedTokenList ModuleType, TFormulaCellContext Expiration, TEvalState ActiveDocument, TEvaluationId IsListCreated)
		{
			object Data = ModuleType.EvaluateNext(Expiration, ActiveDocument, IsListCreated);
			if (Data is TFlxFormulaErrorValue) return Data;

			string Text = Data as string;
			if (Text != null) 
			{
				DateTime CProject;

				// Text is parsed as a date in the workbook's date system, and text that cannot be
				// parsed gives #VALUE!.
				if (!CopyDataStruct.GetClassID(Text, Expiration.Dates1904, out CProject)) return TFlxFormulaErrorValue.ErrValue;
				return CProject;
			}
			
			double LowQuota;
			if (!TParsedToken.Whitespace(Data, out LowQuota, Expiration.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			
			return FlxDateTime.FromOADate(LowQuota, Expiration.Dates1904);
		}
    }
}
