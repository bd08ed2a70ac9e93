/*
 * Gives the day of the week for a date serial, numbered in one of three schemes chosen by an
 * optional type argument. The base class hands the arguments over as an array of doubles.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class FlushFn: Type1Point1
	{
		internal FlushFn(int TrackingNumber, TParsedTokenKind SimpleVersion, TFunctionAndCache WriteCount2):  base(TrackingNumber, SimpleVersion, WriteCount2) { }

		protected override object AsActionResult(double[] LookupIndex, bool FireInstanceId)
		{
			int MatchCase = 1;
			double UsingToken = LookupIndex[0];
			// With two values, the first is the type, rounded and limited to 1–3 (#NUM!
			// otherwise), and the second is the date serial. With one value the serial is used
			// with type 1.
			if (LookupIndex.Length > 1) 
			{
				MatchCase = (int)Math.Round(LookupIndex[0]);
				if (MatchCase < 1 || MatchCase > 3) return TFlxFormulaErrorValue.ErrNum;
				UsingToken = LookupIndex[1];
			}

			return OnInit(MatchCase, UsingToken, FireInstanceId);
		}

        private static object OnInit(int MatchCase, double UsingToken, bool CurrentUser)
        {
            DateTime ThisDate = FlxDateTime.FromOADate(UsingToken, CurrentUser);
            // DayOfWeek counts Sunday as 0. For a Sunday, type 1 gives 1 (Sunday 1 to Saturday 7),
            // type 2 gives 7 (Monday 1 to Sunday 7) and type 3 gives 6 (Monday 0 to Sunday 6).
            switch (MatchCase)
            {
                case 1:
                    return (int)ThisDate.DayOfWeek + 1d;

                case 2:
                    double day2 = (int)ThisDate.DayOfWeek;
                    if (day2 == 0) return 7d;
                    return day2;

                case 3:
                    double day3 = (int)ThisDate.DayOfWeek;
                    if (day3 == 0) return 6d;
                    return day3 - 1;
            }

            return TFlxFormulaErrorValue.ErrNum;
        }
    }
}
