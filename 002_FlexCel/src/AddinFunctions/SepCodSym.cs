/*
 * Holds a date as plain year, month and day fields, converts both ways with DateTime, dropping any
 * time of day, and computes a day difference that counts every month as 30 days and every year as
 * 360.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    /// <summary>
    /// A Lightweight date structure.
    /// </summary>
    internal struct SepCodSym
    {
        internal int Year;
        internal int Month;
        internal int Day;

        internal SepCodSym(int year, int month, int day)
        {
            Year = year;
            Month = month;
            Day = day;
        }

        internal SepCodSym(DateTime dateTime)
        {
            Year = dateTime.Year;
            Month = dateTime.Month;
            Day = dateTime.Day;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException from DateTime when the fields do not form a valid
        /// date.
        /// </summary>
        public static implicit operator DateTime(SepCodSym d)
        {
            return new DateTime(d.Year, d.Month, d.Day);
        }

        /// <summary>
        /// Implicit conversion from datetime
        /// </summary>
        public static implicit operator SepCodSym(DateTime dateTime)
        {
            return new SepCodSym(dateTime.Year, dateTime.Month, dateTime.Day);
        }

        /// <summary>
        /// Gives this date minus endDate, positive when this is later. Example: 2020-03-15 against
        /// 2020-01-10 gives 0 * 360 + 2 * 30 + 5 = 65.
        /// </summary>
        public double WriteKeyword(SepCodSym endDate)
        {
            return (Year - endDate.Year) * 360 + (Month - endDate.Month) * 30 + (Day - endDate.Day);
        }
    }
}
