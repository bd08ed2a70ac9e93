/*
 * Sorts holiday date serials fed to Process into two sets around an inclusive date range, so
 * callers can count distinct in-range holidays that fall on non-weekend days (Count) and test
 * out-of-range dates (IsHoliday). Weekend days come from Mask, which is indexed by DayOfWeek.
 * IsWeekendDay and IsValidDate read only Mask and the inside set, but IsHoliday reads the outside
 * set, which fills only as Process runs, so all holidays should go through Process first.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics;

namespace FlexCel.AddinFunctions
{
    internal class ArraySeq_float : IUserDefinedFunctionAggregator
    {
        [Borrower]
        private readonly ExcelFile workbook;
        private readonly DateTime dateMin;
        private readonly DateTime dateMax;
        /// <summary>
        /// Holds in-range dates not on a weekend day, once each; its size is Count. Both
        /// dictionaries map a date to itself and serve as sets.
        /// </summary>
        private readonly Dictionary<DateTime, DateTime> holidaysInside = new Dictionary<DateTime, DateTime>();
        private readonly Dictionary<DateTime, DateTime> holidaysOutside = new Dictionary<DateTime, DateTime>();
        /// <summary>
        /// Mask[k] true marks DayOfWeek k as a weekend day (Sunday = 0), so it needs at least seven
        /// entries or IsWeekendDay throws.
        /// </summary>
        internal bool[] Mask;

        public ArraySeq_float(ExcelFile workbook, DateTime dateMin, DateTime dateMax, bool[] mask)
        {
            this.workbook = workbook;

            // Swapping keeps dateMin <= dateMax, so the range test in Process works whichever
            // order the caller gives.
            if (dateMin <= dateMax)
            {
                this.dateMin = dateMin;
                this.dateMax = dateMax;
            }
            else
            {
                this.dateMin = dateMax;
                this.dateMax = dateMin;
            }


            this.Mask = mask;
        }


        #region IUserDefinedFunctionAggregator Members
        public bool Process(double holiday, out TFlxFormulaErrorValue errorValue)
        {
            errorValue = TFlxFormulaErrorValue.ErrNA;
            // Flooring drops any time fraction, so 45000.75 and 45000 give the same date; negative
            // or unconvertible serials fail with ErrNum.
            if (holiday < 0 || !FlxDateTime.TryFromOADate(Math.Floor(holiday), workbook.OptionsDates1904, out DateTime dt))
            {
                errorValue = TFlxFormulaErrorValue.ErrNum;
                return false;
            }

            if (dt < dateMin || dt > dateMax)
            {
                // Out-of-range dates are kept for IsHoliday; the ContainsKey check makes repeats
                // harmless.
                if (!holidaysOutside.ContainsKey(dt)) holidaysOutside.Add(dt, dt);
                return true;
            }

            // Weekend days and dates already stored are skipped, so Add below never meets a
            // duplicate key and weekend holidays are not counted twice.
            if (IsValidDate(dt)) return true;

            holidaysInside.Add(dt, dt);

            return true;
        }

        public bool IsValidDate(DateTime dt)
        {
            return IsWeekendDay(dt) || holidaysInside.ContainsKey(dt);
        }

        public bool IsWeekendDay(DateTime dt)
        {
            return Mask[(int)(dt.DayOfWeek)];
        }

        public bool IsHoliday(DateTime dt)
        {
            return holidaysOutside.ContainsKey(dt);
        }

        public int Count { get { return holidaysInside.Count; } }
        #endregion
    }
}
