/*
 * Sorts the date serials fed to it against a fixed date window. Serials outside the window are
 * remembered as included dates, and in-window dates on an allowed weekday are collected once each
 * as excluded dates. Callers query IsExcluded, IsIncluded and ExcludedDatesCount after feeding
 * every value through Process.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class BsonBinaryData : IUserDefinedFunctionAggregator
    {
        private ExcelFile xls;
        Dictionary<DateTime, DateTime> excludedDates = new Dictionary<DateTime, DateTime>();
        Dictionary<DateTime, DateTime> includedDates = new Dictionary<DateTime, DateTime>();
        /// <summary>
        /// Indexed by (int)DayOfWeek, from Sunday = 0 to Saturday = 6, so it needs seven entries;
        /// false marks that weekday as excluded.
        /// </summary>
        internal bool[] ValidDaysOfTheWeek;

        DateTime Min;
        DateTime Max;

        public BsonBinaryData(ExcelFile xls, DateTime start, DateTime end, bool[] validDaysOfTheWeek)
        {
            this.xls = xls;
            // Reversed bounds are swapped, so Min <= Max holds afterwards.
            if (start <= end)
            {
                this.Min = start;
                this.Max = end;
            }
            else
            {
                this.Min = end;
                this.Max = start;
            }
            this.ValidDaysOfTheWeek = validDaysOfTheWeek;
        }

        #region IUserDefinedFunctionAggregator Members
        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;
            DateTime dt;
            // The fraction is floored away, so 45000.75 is treated as the date of serial 45000.
            if (value < 0 || !FlxDateTime.TryFromOADate(Math.Floor(value), xls.OptionsDates1904, out dt))
            {
                error = TFlxFormulaErrorValue.ErrNum;
                return false;
            }

            if (dt < Min || dt > Max)
            {
                if (!includedDates.ContainsKey(dt)) includedDates.Add(dt, dt);
                return true;
            }

            if (IsExcluded(dt)) return true;

            // Only in-range dates on allowed weekdays that are not yet stored reach here, so each
            // distinct date counts once.
            excludedDates.Add(dt, dt);
            return true;
        }

        public bool IsExcluded(DateTime dt)
        {
            return IsDayOfTheWeekExcluded(dt) || excludedDates.ContainsKey(dt);
        }

        public bool IsDayOfTheWeekExcluded(DateTime dt)
        {
            return !ValidDaysOfTheWeek[(int)dt.DayOfWeek];
        }

        public bool IsIncluded(DateTime dt)
        {
            return includedDates.ContainsKey(dt);
        }
        #endregion

        #region Properties
        public int ExcludedDatesCount
        {
            get { return excludedDates.Count; }
        }

        #endregion


    }
}
