/*
 * Gives the day of the week of a serial date, numbered by one of three schemes that an optional
 * extra value selects.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class SsaForm: PersonalInfo
	{
		internal SsaForm(int argCount, TParsedTokenKind node, TFunctionAndCache function): base(argCount, node, function) { }

		protected override object BinaryFold(double[] vals, bool isDate1904)
		{
			int opt = 1;
			double x = vals[0];
			// With two values the scheme comes first and the date second; the scheme is rounded,
			// so 1.6 picks 2, and only 1 to 3 are accepted.
			if (vals.Length > 1)
			{
				opt = (int)Math.Round(vals[0]);
				if (opt < 1 || opt > 3) return TFlxFormulaErrorValue.ErrNum;
				x = vals[1];
			}

			return WeekDay(opt, x, isDate1904);
		}
		
		private static object WeekDay(int option, double xDateTime, bool isDate1904)
		{
			DateTime x = FlxDateTime.FromOADate(xDateTime, isDate1904);
			// For a Wednesday (DayOfWeek 3), scheme 1 gives 4 (Sunday=1), scheme 2 gives 3
			// (Monday=1, Sunday=7) and scheme 3 gives 2 (Monday=0, Sunday=6).
			switch (option)
			{
				case 1: return (int)x.DayOfWeek + 1d;
				case 2:
				{
					double dayOffset = (int)x.DayOfWeek;
					if (dayOffset == 0) return 7d;
					return dayOffset;
				}
				case 3:
				{
					double dayOffset = (int)x.DayOfWeek;
					if (dayOffset == 0) return 6d;
					return dayOffset - 1d;
				}
				default:
					return TFlxFormulaErrorValue.ErrNum;
			}
		}
	}
}
