/*
 * Validates the optional day-count basis argument and provides the aggregators that collect the
 * numeric arguments of worksheet add-in functions. Each aggregator receives values one at a time
 * through Process and keeps running state in its own fields, so a single instance serves one
 * evaluation and its outcome is read afterwards through Result or a specific accessor. Errors in
 * the integer and multinomial aggregators are sticky: once a bad value is seen, later values are
 * ignored and Result reports the error. Date360 supplies the 30-day-month arithmetic used for
 * 30/360 day counts.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Linq;

namespace FlexCel.AddinFunctions
{
#pragma warning disable 1591

    static class BasisReader
    {
        /// <summary>
        /// Returns null on success with basis set, or the error value to hand back to the caller;
        /// basis is assigned on every path because it is an out parameter.
        /// </summary>
        internal static object GetBasis(ExcelFile xls, object[] arguments, int basisIndex, out TDayCountBasis basis)
        {
            // When the argument list is shorter than basisIndex + 1, basisArg stays 0 and the cast
            // below also yields value 0 of TDayCountBasis.
            basis = TDayCountBasis.UsPsa30_360;
            double basisArg = 0;
            if (arguments.Length > basisIndex)
            {
                if (!TUserDefinedFunction.TryGetDouble(xls, arguments[basisIndex], out basisArg, out TFlxFormulaErrorValue errValue)) return errValue;
                // Fractions are truncated toward negative infinity, so 2.7 selects basis 2 while
                // -0.5 becomes -1 and is rejected below.
                basisArg = Math.Floor(basisArg);
            }

            // Only 0 through 4 are accepted; 5 or -1 give ErrNum.
            if (basisArg < 0 || basisArg > 4) return TFlxFormulaErrorValue.ErrNum;

            basis = (TDayCountBasis)((int)basisArg);
            return null;
        }
    }
    
    /// <summary>
    /// Plain year/month/day triple with no validation, so a day such as 31 can be stored and
    /// subtracted; converting it to DateTime throws when the triple is not a real date.
    /// </summary>
    internal struct Date360
    { 

        internal int Year;
        internal int Month;
        internal int Day;
        internal Date360(int year, int month, int day) {
            this.Year = year; this.Month = month; this.Day = day;
        }

        internal  Date360(System.DateTime date)
        {
            this.Year = date.Year;
            this.Month = date.Month;
            this.Day = date.Day;
        }

        public static implicit operator System.DateTime(Date360 value)
        {
            return new System.DateTime(value.Year, value.Month, value.Day);
        }

        public static implicit operator Date360(System.DateTime date)
        {
            return new Date360(date.Year, date.Month ,date.Day);
        }

        /// <summary>
        /// Treats every month as 30 days and every year as 360; (2020,3,15) minus (2020,1,31) gives
        /// 0*360 + 2*30 + (15-31) = 44.
        /// </summary>
        public double Days360Diff(Date360 other)
        {
            return (Year - other.Year) * 360 + (Month - other.Month) * 30 + (Day - other.Day);
        }
    }

    /// <summary>
    /// Folds floored, non-negative values through Combine from left to right; the first valid value
    /// becomes the seed.
    /// </summary>
    abstract class IntegerAggregator : IUserDefinedFunctionAggregator
    {
        double result;
        bool hasValue;
        bool hasError;

        protected abstract double Combine(double a, double b);

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;

            if (value < 0) hasError = true;

            // Values above 2^53 are rejected because larger doubles can no longer represent every
            // integer exactly.
            if (value < 0 || value > Math.Pow(2, 53)) hasError = true;

            // Once hasError is set it never clears, so later values are skipped while Process
            // still returns true.
            if (hasError) return true;

            if (hasValue) result = Combine(result, Math.Floor(value));
            else
            {
                result = Math.Floor(value);
                hasValue = true;
            }
            return true;
        }

        public object Result
        {
            get
            {
                // No values at all also yields ErrNum rather than a default of 0.
                if (hasError || !hasValue)
                    return TFlxFormulaErrorValue.ErrNum;

                else
                    return result;
            }
        }

        #endregion
    }

    class GcdAggregator: IntegerAggregator //gcd
    {
        protected override double Combine(double a, double b)
        {
            return Gcd(a, b);
        }
        /// <summary>
        /// Euclid by repeated remainder on doubles: for 12 and 18, y becomes 6, then x becomes 0,
        /// and 6 is returned; if either input is 0 the other is returned.
        /// </summary>
        internal static double Gcd(double x, double y)
        {
            while (x != 0 && y != 0)
            {
                if (x > y) x = x % y;
                else y = y % x;
            }

            if (x == 0) return y;
            return x;
        }

    }

    class LcmAggregator : IntegerAggregator //lcm
    {
        protected override double Combine(double a, double b)
        {
            // Example: 4 and 6 have gcd 2, so the result is 24 / 2 = 12.
            var gcd = GcdAggregator.Gcd(a, b);
            // gcd is 0 only when both inputs are 0, which returns 0 instead of dividing by zero.
            if (gcd == 0) return 0;
            return a * b / gcd;
        }
    }

    /// <summary>
    /// Accumulates the sum of the arguments and the product of OpenQasmDriver.PostXml over each of
    /// them; Result divides PostXml of the sum by that product.
    /// </summary>
    class MultinomialAggregator: IUserDefinedFunctionAggregator
    {
        double sum;
        double product = 1;
        bool hasError;

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;
            // The limit of 170 applies both to each value and to the final sum checked in Result.
            if (value < 0 || value > 170) hasError = true;
            if (hasError) return true;

            double ret = FlexCel.Core.OpenQasmDriver.PostXml((int)value);
            sum += Math.Floor(value);
            product *= ret;
            return true;
        }

        public object Result
        {
            get 
            {
                if (hasError) return TFlxFormulaErrorValue.ErrNum;
                // product starts at 1, so it reaches 0 only if a PostXml result was 0; that case
                // yields ErrDiv0 instead of dividing.
                if (product == 0) return TFlxFormulaErrorValue.ErrDiv0;
                if (sum > 170) return TFlxFormulaErrorValue.ErrNum;

                return FlexCel.Core.OpenQasmDriver.PostXml((int) sum) / product;
            }
        }

        #endregion
    }

    /// <summary>
    /// Records holiday dates that fall inside a date span and answers whether a given day is a
    /// non-working day, using weekend flags indexed by DayOfWeek.
    /// </summary>
    class HolidayAggregator : IUserDefinedFunctionAggregator
    {
        Dictionary<DateTime, DateTime> Holidays = new Dictionary<DateTime, DateTime>();
        Dictionary<DateTime, DateTime> OutOfRangeHolidays = new Dictionary<DateTime, DateTime>();

        DateTime MinDate;
        DateTime MaxDate;
        ExcelFile Xls;
        internal bool[] WeekendDays;


        /// <summary>
        /// The two dates can arrive in either order; they are swapped so MinDate is never after
        /// MaxDate.
        /// </summary>
        public HolidayAggregator(ExcelFile xls, DateTime date1, DateTime date2, bool[] weekendDays)
        {
            this.Xls = xls;
            if (date1 <= date2)
            {
                MinDate = date1;
                MaxDate = date2;
            }
            else
            {
                MinDate = date2;
                MaxDate = date1;
            }
            this.WeekendDays = weekendDays;
        }

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double value, out TFlxFormulaErrorValue valueErr)
        {
            valueErr = TFlxFormulaErrorValue.ErrNA;

            DateTime date;
            // The serial is floored so a time part is dropped; a negative serial or one that
            // cannot be converted under the workbook's 1900/1904 setting returns false with
            // ErrNum.
            if (value < 0 || !FlxDateTime.TryFromOADate(Math.Floor(value), Xls.OptionsDates1904, out date))
            {
                valueErr = TFlxFormulaErrorValue.ErrNum;
                return false;
            }

            // Holidays outside the span are kept separately; the indexer assignment lets the same
            // date repeat without throwing.
            if (date < MinDate || date > MaxDate)
            {
                OutOfRangeHolidays[date] = date;
                return true;
            }

            // A weekend holiday or one already recorded is skipped, which keeps Add from throwing
            // on duplicates and makes HolidayCount count distinct in-range working-day holidays.
            if (IsNonWorkingDay(date)) return true;

            Holidays.Add(date, date);

            return true;
        }

        public bool IsNonWorkingDay(DateTime date)
        {
            return IsWeekend(date) || Holidays.ContainsKey(date);
        }

        public bool IsWeekend(DateTime date)
        {
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, so WeekendDays must hold at least
            // seven entries.
            return WeekendDays[(int)date.DayOfWeek];
        }

        public bool IsOutOfRangeHoliday(DateTime key)
        {
            return OutOfRangeHolidays.ContainsKey(key);
        }

        public int HolidayCount { get { return Holidays.Count; } }
        #endregion
    }

    /// <summary>
    /// Sums a power series whose i-th coefficient (counting from 0) multiplies x raised to n + i*m.
    /// </summary>
    class SeriesSumAggregator : IUserDefinedFunctionAggregator
    {
        double x;
        double n;
        double m;
        double sum;
        double step = 0;

        public SeriesSumAggregator(double x, double n, double  m)
        {
            this.x = x;
            this.n = n;
            this.m = m;
        }

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double coefficient, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;

            // Example: x = 2, n = 1, m = 2 with coefficients 1 and 1 gives 2^1 + 2^3 = 10.
            double a = coefficient * Math.Pow(x, n + step * m);
            // A NaN term, such as a negative x raised to a fractional power, counts as 0 instead
            // of poisoning the sum.
            if (double.IsNaN(a)) a = 0;

            sum += a;
            step++;
            return true;
        }

        public object Result
        {
            get
            {
                // step counts processed coefficients, so an empty coefficient list gives ErrNA.
                if (step == 0) return TFlxFormulaErrorValue.ErrNA;
                return sum;
            }
        }

        #endregion
    }

    /// <summary>
    /// Collects every value in arrival order with no checks, for callers that need the whole list
    /// at once.
    /// </summary>
    class DoubleListAggregator: IUserDefinedFunctionAggregator
    {
        List<double> args;
        public DoubleListAggregator()
        {
            args=new List<double>();
        }
        #region IUserDefinedFunctionAggregator Members

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNoError;
            args.Add(value);
            return true;
        }

        internal double[] GetValues()
        {
            // ToArray returns a new array, so callers can modify it without affecting the stored
            // list.
            return args.ToArray();
        }

        #endregion
    }



}
