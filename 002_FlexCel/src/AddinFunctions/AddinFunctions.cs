/*
 * Helpers and aggregators for worksheet functions. GetBasis reads and checks an optional day-count
 * basis argument, and TDate360 subtracts dates as if every month had 30 days. The
 * IUserDefinedFunctionAggregator classes take values one at a time through Process. Most report
 * through Result; the workday one reports through its query methods instead. The GCD and LCM
 * aggregators share the TIntegerAggregator template, where each subclass supplies only the
 * pairwise Combine step. The integer and multinomial aggregators record bad input in a flag and
 * report it only when Result is read, so every value is processed before Result is read.
 */
namespace FlexCel.AddinFunctions
{
    using System;
    using System.Collections.Generic;
    using FlexCel.Core;


    internal static class TBasisHelper
    {
        /// <summary>
        /// Reads the basis from parameters[refInd] when that argument exists, otherwise uses 0.
        /// Returns null on success with basis set, or the error value to hand back to the formula.
        /// basis is assigned UsPsa30_360 first, so it has a value even when an error is returned.
        /// </summary>
        internal static object GetBasis(ExcelFile xls, object[] parameters, int refInd, out TDayCountBasis basis)
        {
            basis = TDayCountBasis.UsPsa30_360;

            double b = 0;
            if (parameters.Length > refInd)
            {
                TFlxFormulaErrorValue err;
                if (!TUserDefinedFunction.TryGetDouble(xls, parameters[refInd], out b, out err))
                    return err;
                // Fractions are dropped before the range check, so 3.9 becomes basis 3, while -0.5
                // floors to -1 and fails.
                b = Math.Floor(b);
            }

            // Only values 0 through 4 are cast to TDayCountBasis; anything else yields #NUM!.
            if (b < 0 || b > 4) return TFlxFormulaErrorValue.ErrNum;
            basis = (TDayCountBasis)(int)b;
            return null;
        }
    }


    /// <summary>
    /// Keeps a date as separate parts so that subtraction treats every month as 30 days and every
    /// year as 360, whatever the real calendar says.
    /// </summary>
    internal struct TDate360/*date = year*360 + month*30 + day*/
    {
        internal int year;
        internal int month;
        internal int day;

        internal TDate360(int aYear, int aMonth, int aDay)
        {
            year = aYear;
            month = aMonth;
            day = aDay;
        }

        internal TDate360(DateTime dt)
        {
            year = dt.Year;
            month = dt.Month;
            day = dt.Day;
        }

        /// <summary>
        /// The conversion goes through the DateTime constructor, so parts that form no real
        /// calendar date, such as February 30, make it throw ArgumentOutOfRangeException.
        /// </summary>
        public static implicit operator DateTime(TDate360 dt)
        {
            return new DateTime(dt.year, dt.month, dt.day);
        }

        public static implicit operator TDate360(DateTime dt)
        {
            return new TDate360(dt.Year, dt.Month, dt.Day);
        }

        /// <summary>
        /// Example: 2020-03-15 minus 2020-01-31 gives 0*360 + 2*30 + (15-31) = 44 days. Day parts
        /// are used as stored, so any month-end adjustment must already be applied to the fields.
        /// </summary>
        public double SubtractDays(TDate360 dt)
        {
            return (year - dt.year) * 360 + (month - dt.month) * 30 + (day - dt.day);
        }
    }


    /// <summary>
    /// Template for aggregators over non-negative whole numbers. The first accepted value seeds v,
    /// and each later value is folded in with Combine.
    /// </summary>
    internal abstract class TIntegerAggregator : IUserDefinedFunctionAggregator
    {
        private double v;
        /// <summary>
        /// True once v holds the first value; until then Combine is not called.
        /// </summary>
        private bool first;
        /// <summary>
        /// Sticky: once any value is out of range, all later values are ignored and Result gives
        /// #NUM!.
        /// </summary>
        private bool Error;

        public bool Process(double x, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;

            if (x < 0)
                Error = true;

            // Up to 2^53 every integer is exactly representable as a double, so larger inputs
            // could not be handled as whole numbers.
            if (x < 0 || x > Math.Pow(2, 53))
                Error = true;

            // Process always returns true here; out-of-range input is reported only through
            // Result.
            if (Error) return true;

            if (first)
                v = Combine(v, Math.Floor(x));
            else
            {
                v = Math.Floor(x);
                first = true;
            }
            return true;
        }

        public object Result
        {
            get
            {
                // Having seen no values at all also gives #NUM!.
                if (Error || !first) return TFlxFormulaErrorValue.ErrNum;
                return v;
            }
        }

        protected abstract double Combine(double a, double b);
    }


    internal class TGcdAggregator : TIntegerAggregator
    {
        protected override double Combine(double a, double b)
        {
            return Gcd(a, b);
        }

        /// <summary>
        /// Euclid's algorithm by repeated remainder. Example: Gcd(12, 18) sets b = 18 % 12 = 6,
        /// then a = 12 % 6 = 0, so 6 is returned. If either argument is 0 the other is returned, so
        /// Gcd(0, 5) is 5.
        /// </summary>
        internal static double Gcd(double a, double b)
        {
            while (a != 0 && b != 0)
            {
                if (a > b)
                    a = a % b;
                else
                    b = b % a;
            }

            if (a == 0) return b;
            return a;
        }
    }


    internal class TLcmAggregator : TIntegerAggregator
    {
        protected override double Combine(double a, double b)
        {
            // Example: Combine(4, 6) has g = 2, so the result is 4*6/2 = 12. When both are 0, g is
            // 0 and the division is skipped, giving 0. A zero paired with a nonzero value also
            // gives 0 through a*b.
            double g = TGcdAggregator.Gcd(a, b);
            if (g == 0) return 0;
            return a * b / g;
        }
    }


    /// <summary>
    /// Accumulates the sum of the floored inputs in Factorial and the product of PostXml of each
    /// input in r. Result divides PostXml of the sum by that product.
    /// </summary>
    internal class TMultinomialAggregator : IUserDefinedFunctionAggregator
    {
        private double Factorial;
        private bool Error;

        public bool Process(double x, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;

            // The same 170 limit is checked again on the total when Result is read.
            if (x < 0 || x > 170)
                Error = true;

            if (Error) return true;

            // (int)x truncates, which matches Math.Floor for the non-negative values that reach
            // this line.
            double m = FlexCel.Core.OpenQasmDriver.PostXml((int)x);

            Factorial += Math.Floor(x);
            r *= m;

            return true;
        }

        public object Result
        {
            get
            {
                if (Error) return TFlxFormulaErrorValue.ErrNum;
                // r starts at 1 (declared at the end of the class), so with no inputs the result
                // is PostXml(0) / 1.
                if (r == 0) return TFlxFormulaErrorValue.ErrDiv0;
                if (Factorial > 170) return TFlxFormulaErrorValue.ErrNum;
                return FlexCel.Core.OpenQasmDriver.PostXml((int)Factorial) / r;
            }
        }

        private double r = 1;
    }


    /// <summary>
    /// Sorts incoming day numbers against the inclusive range between the two constructor dates.
    /// Dates outside the range go into FDaysExcept. Dates inside whose weekday is not flagged in
    /// FIncludeDays are counted once each in FDaysChanged.
    /// </summary>
    internal class TWorkDaysAggregator : IUserDefinedFunctionAggregator
    {
        [Borrower]
        private readonly ExcelFile FWorkbook;
        private readonly Dictionary<DateTime, DateTime> FDaysChanged = new Dictionary<DateTime, DateTime>();
        private readonly Dictionary<DateTime, DateTime> FDaysExcept = new Dictionary<DateTime, DateTime>();
        private readonly DateTime FDate1;
        private readonly DateTime FDate2;
        /// <summary>
        /// Indexed by (int)DayOfWeek, Sunday = 0 through Saturday = 6, so it needs at least seven
        /// entries.
        /// </summary>
        internal bool[] FIncludeDays;

        public TWorkDaysAggregator(ExcelFile aWorkbook, DateTime dt1, DateTime dt2, bool[] aIncludeDays)
        {
            FWorkbook = aWorkbook;
            // The dates are stored in order, so callers may pass them either way round.
            FDate1 = dt1 < dt2 ? dt1 : dt2;
            FDate2 = dt1 < dt2 ? dt2 : dt1;
            FIncludeDays = aIncludeDays;
        }

        public bool Process(double x, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;
            DateTime dt;
            // Day numbers are floored before conversion, so any time part is ignored, and the
            // workbook's 1904 setting selects the date system. A negative or unconvertible value
            // stops with #NUM! and false.
            if (x < 0 || !FlxDateTime.TryFromOADate(Math.Floor(x), FWorkbook.OptionsDates1904, out dt))
            {
                error = TFlxFormulaErrorValue.ErrNum;
                return false;
            }

            if (dt < FDate1 || dt > FDate2)
            {
                // Assigning through the indexer means a repeated out-of-range date is stored once
                // without throwing.
                FDaysExcept[dt] = dt;
                return true;
            }

            // Skipping dates that are already recorded is what keeps the following Add from
            // throwing on a duplicate.
            if (ProcessAnd(dt)) return true;

            FDaysChanged.Add(dt, dt);
            return true;
        }

        public bool ProcessAnd(DateTime dt)
        {
            return IsAWeekEnd(dt) || FDaysChanged.ContainsKey(dt);
        }

        public bool IsAWeekEnd(DateTime dt)
        {
            // A true entry marks a weekday whose dates Process does not count.
            return FIncludeDays[(int)dt.DayOfWeek];
        }

        public bool InRange(DateTime dt)
        {
            // True only for dates that Process saw outside the range.
            return FDaysExcept.ContainsKey(dt);
        }

        public int DaysChanged
        {
            get
            {
                return FDaysChanged.Count;
            }
        }
    }


    /// <summary>
    /// Sums x_i * base^(const + i*increment), where i is the zero-based position of each value.
    /// Example: with base 2, const 1, increment 1 and inputs 3 and 4, the result is 3*2^1 + 4*2^2 =
    /// 22.
    /// </summary>
    internal class TSeriesSumAggregator : IUserDefinedFunctionAggregator
    {
        private readonly double FBase;
        private readonly double FConst;
        private readonly double FIncrement;
        private double FSum;
        private double FItems;

        public TSeriesSumAggregator(double aBase, double aConst, double aIncrement)
        {
            FBase = aBase;
            FConst = aConst;
            FIncrement = aIncrement;
        }

        public bool Process(double x, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;
            double v = x*Math.Pow(FBase, FConst + (FItems*FIncrement));
            // NaN terms, such as a negative base raised to a fractional power, add nothing instead
            // of turning the whole sum into NaN.
            if (double.IsNaN(v)) v = 0;
            FSum += v;
            FItems++;

            return true;
        }

        public object Result
        {
            get
            {
                // With no values the result is #N/A rather than 0.
                if (FItems == 0) return TFlxFormulaErrorValue.ErrNA;
                return FSum;
            }
        }
    }
}
