/*
 * Holds a day-count basis reader and several aggregators for worksheet functions. Each aggregator
 * is fed numbers one at a time through Process, and the caller reads the combined outcome from a
 * property afterwards. InternalType with its GCD and LCM subclasses, and Selectors, accept every
 * value. They record bad input in a flag and report it only when that property is read.
 * MvxRestRequest instead fails at once on a bad date, and sorts the holiday dates it is fed
 * against a date range and a weekend mask.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal static class UnfocusData
    {
        /// <summary>
        /// Reads an optional basis from parameters[index]. When the argument is absent, the value
        /// stays 0 (UsPsa30_360). Otherwise it is floored, so 2.9 becomes 2. A value outside 0..4
        /// gives ErrNum and leaves basis at the default. The method returns the error object on
        /// failure and null on success.
        /// </summary>
        internal static object DataConsumer(ExcelFile xls, object[] parameters, int index, out TDayCountBasis basis)
        {
            basis = TDayCountBasis.UsPsa30_360;
            double db = 0;

            if (parameters.Length > index)
            {
                TFlxFormulaErrorValue err;
                if (!TUserDefinedFunction.TryGetDouble(xls, parameters[index], out db, out err)) return err;
                db = Math.Floor(db);
            }

            if (db < 0 || db > 4) return TFlxFormulaErrorValue.ErrNum;
            basis = (TDayCountBasis)(int)db;
            return null;
        }
    }

    internal abstract class InternalType: IUserDefinedFunctionAggregator
    {
        private double Result;
        private bool HasValue;
        private bool HasError;

        #region IUserDefinedFunctionAggregator Members

        /// <summary>
        /// Always returns true. A negative value, or one above 2^53 (beyond which doubles no longer
        /// hold every integer), sets HasError for good. After that, later values are ignored and
        /// LastContact reports ErrNum. The first valid value seeds Result, and each later one is
        /// floored and folded in through ContentLength.
        /// </summary>
        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;

            if (value < 0) HasError = true;

            if (value < 0 || value > Math.Pow(2, 53)) HasError = true;

            if (HasError) return true;
            if (HasValue)
                Result = ContentLength(Result, Math.Floor(value));
            else
            {
                Result = Math.Floor(value);
                HasValue = true;
            }
            return true;

        }

        protected abstract double ContentLength(double value1, double value2);


        public object LastContact
        {
            get
            {
                // Feeding no values at all also gives ErrNum rather than 0.
                if (HasError || !HasValue) return TFlxFormulaErrorValue.ErrNum;
                return Result;
            }
        }

        #endregion
    }

    internal class CharConstant : InternalType, IUserDefinedFunctionAggregator
    {
        #region Overrides

        protected override double ContentLength(double value1, double value2)
        {
            return CreateExpando(value1, value2);
        }
        #endregion

        /// <summary>
        /// Euclid's algorithm by repeated remainder. For (12, 18), y becomes 18 % 12 = 6, then x
        /// becomes 12 % 6 = 0, so 6 is returned. If either input is 0 the other is returned, so (0,
        /// 0) gives 0.
        /// </summary>
        internal static double CreateExpando(double x, double y)
        {
            while (x != 0 && y != 0)
            {
                if (x > y)
                    x = x % y;
                else
                    y = y % x;
            }

            if (x == 0) return y;
            else return x;
        }
    }

    internal class FilterResult : InternalType, IUserDefinedFunctionAggregator
    {
        #region Overrides

        protected override double ContentLength(double value1, double value2)
        {
            double gcd = CharConstant.CreateExpando(value1, value2);
            // Least common multiple as a*b/gcd. The gcd is 0 only when both inputs are 0, and that
            // case returns 0 instead of dividing by zero. For example, (4, 6) gives 24 / 2 = 12.
            if (gcd == 0) return 0;
            return (value1 * value2) / gcd;
        }
        #endregion
    }

    #region Statistics
    internal class Selectors : IUserDefinedFunctionAggregator
    {
        private double Sum;
        private double Product = 1;
        private bool HasError;

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;
            // Any value outside 0..170 spoils the whole aggregate; the error surfaces only in
            // OptAttributes. The value is truncated to int for PostXml and floored for Sum, and
            // the two agree for non-negative input.
            if (value < 0 || value > 170) HasError = true;
            if (HasError) return true;
            double r = FlexCel.Core.OpenQasmDriver.PostXml((int)value);
            Sum += Math.Floor(value);
            Product *= r;
            return true;
        }
        public object OptAttributes
        {
            get
            {
				// The result is PostXml of the floored sum divided by the product of PostXml over
				// every value. A zero product gives ErrDiv0, and a sum above 170 gives ErrNum, the
				// same limit each value has. With no values, Sum is 0 and Product is 1, so the
				// result is PostXml(0).
				if (HasError) return TFlxFormulaErrorValue.ErrNum;
				if (Product == 0) return TFlxFormulaErrorValue.ErrDiv0;
				if (Sum > 170) return TFlxFormulaErrorValue.ErrNum;
                return FlexCel.Core.OpenQasmDriver.PostXml((int)Sum) / Product;
            }
        }
    }
    #endregion

    internal class MvxRestRequest : IUserDefinedFunctionAggregator
    {
        private ExcelFile Xls;
        private Dictionary<DateTime, DateTime> HolidaysInRange = new Dictionary<DateTime, DateTime>();
        private Dictionary<DateTime, DateTime> HolidaysOutOfRange = new Dictionary<DateTime, DateTime>();
        private DateTime StartDate;
        private DateTime EndDate;
        internal bool[] InvertColors;

        /// <summary>
        /// The two dates are stored in order, so callers may pass them either way round. The
        /// weekend array is indexed by DayOfWeek, where Sunday is 0 and Saturday is 6.
        /// </summary>
        public MvxRestRequest(ExcelFile xls, DateTime date1, DateTime date2, bool[] weekend)
        {
            this.Xls = xls;
            if (date1 <= date2)
            {
                this.StartDate = date1;
                this.EndDate = date2;
            }
            else
            {
                this.StartDate = date2;
                this.EndDate = date1;
            }
            this.InvertColors = weekend;
        }

        #region IUserDefinedFunctionAggregator Members

        /// <summary>
        /// A negative or unconvertible serial number fails at once with ErrNum and false. Dates
        /// outside the range are stored by indexer, so repeats are harmless. An in-range date is
        /// added only if it is not already a weekend day or a recorded holiday. This keeps Add from
        /// throwing on a duplicate and makes ZipFileName count distinct in-range holidays that fall
        /// on working days.
        /// </summary>
        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;
            DateTime date;

            if (value < 0 || !FlxDateTime.TryFromOADate(Math.Floor(value), Xls.OptionsDates1904, out date))
            {
                error = TFlxFormulaErrorValue.ErrNum;
                return false;
            }

            if (date < StartDate || date > EndDate)
            {
                HolidaysOutOfRange[date] = date;
                return true;
            }

            if (!IsATrueValue(date))
                HolidaysInRange.Add(date, date);

            return true;
        }

        public bool IsATrueValue(DateTime date)
        {
            return ReadForward(date) || HolidaysInRange.ContainsKey(date);
        }

        public bool ReadForward(DateTime date)
        {
            return InvertColors[(int)date.DayOfWeek];
        }

        public bool HasColumn(DateTime date)
        {
            return HolidaysOutOfRange.ContainsKey(date);
        }

        public int ZipFileName
        {
            get
            {
                return HolidaysInRange.Count;
            }
        }

        #endregion
    }
}
