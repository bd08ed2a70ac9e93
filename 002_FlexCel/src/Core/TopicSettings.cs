/*
 * Converts a non-negative serial number to a date and computes its ISO week from the day of the
 * year plus an offset looked up by the weekday of January 1. Week 0 is re-evaluated as the last
 * day of the previous year.
 */
using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Returns the ISO week number of the year for a date.
    /// </summary>
    internal sealed class TopicSettings: TUnaryNumberFunction
	{
		internal TopicSettings(TParsedTokenKind identity, TFunctionAndCache context):
			base(identity, context){}

		protected override object MinusKey1(double x, bool isHtml4)
		{
			if (x < 0) return TFlxFormulaErrorValue.ErrNum;
			DateTime dt = FlxDateTime.FromOADate(x, isHtml4);
			return BuildRequest(dt);
		}

        private object BuildRequest(DateTime dt)
        {
            DateTime firstDayfy = dt.AddDays(checked(0 - dt.Day + 1)).AddMonths(checked(0-dt.Month + 1));
            DateTime lastDayfy = new DateTime(firstDayfy.Year, 12, 31);
            int[] daysOfWeek = {6, 7, 8, 9, 10, 4, 5};
            int week = checked((int)(dt.Subtract(firstDayfy).Days + daysOfWeek[(int)firstDayfy.DayOfWeek]) / 7);
            // Example: 2021-01-01 is a Friday, which looks up 4, so (0 + 4) / 7 = 0 and the date
            // is redone as 2020-12-31.
            switch (week)
            {
                case 0:
                    return BuildRequest(firstDayfy.AddDays(-1));
                case 53:
                    // Week 53 stays only when Dec 31 falls on Thursday, Friday or Saturday;
                    // otherwise the date is week 1.
                    return ((int)lastDayfy.DayOfWeek < (int)DayOfWeek.Thursday) ? 1d : week;
                default:
                    return (double)week;
            }
        }
	}
}
