/*
 * Aggregators that receive function arguments one number at a time through Process and expose the
 * answer through a property: an integer fold used for GCD and LCM, a multinomial ratio, a holiday
 * set checked against weekend flags, a power series sum and a plain value list. Bad input is
 * mostly latched in a flag and reported later from the result property while Process returns true;
 * only the holiday collector returns false with #NUM! at once.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Security.Permissions;

namespace FlexCel.AddinFunctions
{
    #region Integer aggregate
    /// <summary>
    /// The first accepted value, floored, seeds the result; each later one is floored and combined
    /// with it through GetModule, so for GCD over 12 and 18.7 the result is GetModule(12, 18) = 6.
    /// </summary>
    internal abstract class TintFunction: IUserDefinedFunctionAggregator
    {
        private double intResult;
        private bool intResultSet;
        private bool hasError;
        #region IUserDefinedFunctionAggregator Members

        protected abstract double GetModule(double a, double b);

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;
            if (value < 0) hasError = true;
            // Negatives and values above 2^53, where doubles stop holding every integer exactly,
            // latch hasError; all later values are then skipped and Int64Value reports #NUM!, as
            // it also does when nothing was processed.
            if (value < 0 || value > Math.Pow(2, 53)) hasError = true;
            if (hasError) return true;

            if (intResultSet) intResult = GetModule(intResult, Math.Floor(value));
            else { intResult = Math.Floor(value); intResultSet = true; }
            return true;
        }

        public object Int64Value
        {
            get
            {
                if (hasError || !intResultSet) return TFlxFormulaErrorValue.ErrNum;
                return intResult;
            }
        }

        #endregion

    }
    #endregion

    #region GCD
    internal class MvxColor : TintFunction, IUserDefinedFunctionAggregator
    {
        

        protected override double GetModule(double a, double b)
        {
            return FindHandle(a, b);
        }

        /// <summary>
        /// Euclid's method by remainders: for (12, 18), b becomes 18 % 12 = 6, then a becomes 12 %
        /// 6 = 0, so 6 is returned; a zero operand returns the other one, and (0, 0) returns 0.
        /// </summary>
        internal static double FindHandle(double a, double b)
        {
            while (a != 0 && b != 0)
            {
                if (a > b) a %= b; else b %= a;
            }
            if (a == 0) return b;
            return a;
        }
    }
    #endregion

    #region LCM
    internal class StopOption : TintFunction, IUserDefinedFunctionAggregator
    {
        

        protected override double GetModule(double a, double b)
        {
            double gcd=MvxColor.FindHandle(a, b);
            // The GCD is 0 only when both operands are 0, so this keeps the division from dividing
            // by zero; for (4, 6) the result is 4 * 6 / 2 = 12.
            if (gcd == 0) return 0;

            return a*b/gcd;
        }
    }
    #endregion

    #region MULTINOMIAL
    /// <summary>
    /// Adds the floored values into num and multiplies den by OpenQasmDriver.PostXml of each
    /// truncated value; the result is PostXml of the total divided by den.
    /// </summary>
    internal class ObjMethod: IUserDefinedFunctionAggregator
    {
        private double num;
        private double den = 1;
        private bool hasError;

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;

            // Each value must lie in 0 to 170, and the total is held to the same limit when Footer
            // is read.
            if (value < 0 || value > 170) hasError = true;
            if (hasError) return true;

            double fn = FlexCel.Core.OpenQasmDriver.PostXml((int)value);

            num += Math.Floor(value);
            den*=fn;

            return true;
        }

        public object Footer
        {
            get
            {
                if (hasError) return TFlxFormulaErrorValue.ErrNum;
                if (den == 0) return TFlxFormulaErrorValue.ErrDiv0;
                if (num > 170) return TFlxFormulaErrorValue.ErrNum;

                return FlexCel.Core.OpenQasmDriver.PostXml((int)num)/den;
            }
        }
        #endregion
    }
    #endregion
    
    #region Holidays
    /// <summary>
    /// Collects holiday dates for a range given in either order, with weekend flags indexed by
    /// DayOfWeek, so the flag array needs seven entries with Sunday at 0.
    /// </summary>
    internal class PreludeScript: IUserDefinedFunctionAggregator
    {
        private System.Collections.Generic.Dictionary<DateTime, DateTime> exceptions = new System.Collections.Generic.Dictionary<DateTime, DateTime>();
        private System.Collections.Generic.Dictionary<DateTime, DateTime> outOfRange = new System.Collections.Generic.Dictionary<DateTime, DateTime>();
        internal bool[] LetKeywordRole;
        private ExcelFile xls;
        private DateTime min;
        private DateTime max;

        public PreludeScript(ExcelFile xls, DateTime startDate, DateTime endDate, bool[] dayWeekend)
        {
            this.xls = xls;

            if (startDate <= endDate)
            {
                this.min = startDate;
                this.max = endDate;
            }
            else
            {
                this.min = endDate;
                this.max = startDate;
            }

            this.LetKeywordRole = dayWeekend;
        }

        #region Miembros de IUserDefinedFunctionAggregator
        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;
            DateTime dt;
            // Flooring drops any time fraction; a negative or unconvertible serial rejects the
            // call with #NUM!.
            if (value < 0 || !FlxDateTime.TryFromOADate(Math.Floor(value), xls.OptionsDates1904, out dt))
            {
                error = TFlxFormulaErrorValue.ErrNum;
                return false;
            }

            if (dt < min || dt > max)
            {
                outOfRange[dt] = dt;
                return true;
            }

            // A holiday on a weekend day or one already seen is skipped, so SubscriptionId counts
            // each working-day holiday once and Dictionary.Add never meets a repeated key, which
            // would throw.
            if (JoinInto(dt)) return true;
            exceptions.Add(dt, dt);
            return true;
        }

        public bool JoinInto(DateTime dt)
        {
            return BuildRoutes(dt) || exceptions.ContainsKey(dt);
        }

        public bool BuildRoutes(DateTime dt)
        {
            return LetKeywordRole[(int)dt.DayOfWeek];
        }

        public bool OpenRead(DateTime dateTime)
        {
            return outOfRange.ContainsKey(dateTime);
        }

        public int SubscriptionId
        {
            get { return exceptions.Count; }
        }

        #endregion
    }
    #endregion

    #region SERIESSUM

    /// <summary>
    /// Sums value_i * base^(beta + i * alpha), with i counting processed values from 0; for base 2,
    /// beta 1, alpha 2 and values 3 and 4 the sum is 3 * 2 + 4 * 8 = 38.
    /// </summary>
    internal class PopupBehavior : IUserDefinedFunctionAggregator
    {
        private double basevalue;
        private double beta;
        private double alpha;
        private double sum;
        private double pow1ialpha;


        public PopupBehavior(double value, double beta, double alpha)
        {
            this.basevalue = value;
            this.beta = beta;
            this.alpha = alpha;
        }

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;
            double val = value * Math.Pow(this.basevalue, beta + pow1ialpha * alpha);
            // A NaN term, such as a negative base raised to a fractional power, adds 0 instead of
            // spoiling the sum.
            if (double.IsNaN(val)) val = 0;
            sum += val;

            pow1ialpha++;
            return true;
        }

        public object Property1
        {
            get
            {
                if (pow1ialpha == 0) return TFlxFormulaErrorValue.ErrNA;
                return sum;
            }
        }
        #endregion
    }
    #endregion

    #region Value list
    /// <summary>
    /// Keeps every value in arrival order; IncludeType hands them back as a new array.
    /// </summary>
    internal class SpriteManager : IUserDefinedFunctionAggregator
    {
        private List<double> list;

        public SpriteManager()
        {
            list = new List<double>();
        }

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrValue; //only to avoid warning, won't be used.
            list.Add(value);
            return true;
        }

        internal double[] IncludeType()
        {
            return list.ToArray();
        }


        #endregion
    }
    #endregion
}
