/*
 * Collects holiday dates for a working-day calculation between two dates, which the constructor
 * swaps if needed so that StartDate is never after EndDate. Process turns each serial number into
 * a date using the workbook's 1904 setting. Dates outside the range go to a separate set. In-range
 * dates that are not weekends and not already recorded become holidays. So HolidayCount counts
 * distinct in-range holidays that fall on working days, and IsNonWorkingDay combines the weekend
 * mask with that set.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    class FakeRouteCache: IUserDefinedFunctionAggregator
    {
        #region Variables

        [Borrower] private readonly ExcelFile Xls;
        private readonly DateTime StartDate;
        private readonly DateTime EndDate;
        /// <summary>
        /// Indexed by DayOfWeek cast to int, with Sunday as 0, so it needs seven entries; true
        /// marks a weekend day.
        /// </summary>
        internal bool[] Weekends;

        private readonly Dictionary<DateTime, DateTime> Holidays = new Dictionary<DateTime, DateTime>();
        private readonly Dictionary<DateTime, DateTime> OutOfRangeHolidays = new Dictionary<DateTime, DateTime>();

        #endregion

        #region Constructors

        public FakeRouteCache(ExcelFile xls, DateTime date1, DateTime date2, bool[] weekends)
        {
            Xls = xls;
            if (date1 <= date2)
            {
                StartDate = date1;
                EndDate = date2;
            }
            else
            {
                StartDate = date2;
                EndDate = date1;
            }
            Weekends = weekends;
        }
        #endregion

        #region Methods

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;
            DateTime date;
            // Math.Floor drops the time of day, so 45000.75 and 45000 map to the same date;
            // negative or unconvertible serials stop the aggregation with #NUM!.
            if (value < 0 || !FlxDateTime.TryFromOADate(Math.Floor(value), Xls.OptionsDates1904, out date))
            {
                error = TFlxFormulaErrorValue.ErrNum;
                return false;
            }

            if (date < StartDate || date > EndDate)
            {
                OutOfRangeHolidays[date] = date;
                return true;
            }
            // Skipping weekends and existing entries keeps a Saturday holiday, or a repeated one,
            // out of HolidayCount.
            if (IsNonWorkingDay(date)) return true;
            Holidays[date] = date;
            return true;
        }

        public bool IsNonWorkingDay(DateTime date)
        {
            return IsWeekend(date) || Holidays.ContainsKey(date);
        }


        public bool IsWeekend(DateTime date)
        {
            return Weekends[(int)date.DayOfWeek];
        }

        public bool IsOutOfRangeHoliday(DateTime date)
        {
            return OutOfRangeHolidays.ContainsKey(date);
        }

        public int HolidayCount
        {
            get { return Holidays.Count; }
        }

        #endregion
    }
}
