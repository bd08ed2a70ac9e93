/*
 * Implements aggregators that each take a stream of numbers through Process and expose a result or
 * an error value through a getter. DestValue floors every non-negative number up to 2^53 and folds
 * it into a running value with MultiModules, which Employee and Instance1 supply as a
 * greatest-common-divisor and a least-common-multiple fold. LazySeq sums the numbers and
 * multiplies the values PostXml returns for each, and StringSeq collects distinct in-range dates
 * whose weekday is not marked. IsPixel accumulates weighted cash flows, and UpdateFlags only
 * records its inputs.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal abstract class DestValue: IUserDefinedFunctionAggregator
	{
		private double Value;
        private bool First;
		/// <summary>
		/// Once set, this stays true, so every later number is ignored and the result is ErrNum.
		/// </summary>
		private bool InvalidParametersError;

		#region IUserDefinedFunctionAggregator Members
		/// <summary>
		/// Always returns true; invalid input is reported only later through CanInvoke.
		/// </summary>
		public bool Process(double number, out TFlxFormulaErrorValue ErrorValue)
		{
            ErrorValue = TFlxFormulaErrorValue.ErrNA;
			if (number < 0) InvalidParametersError = true;
			if (number < 0 || number > Math.Pow(2, 53)) InvalidParametersError = true; //for bigger numbers, floor will not work.
            if (InvalidParametersError) return true;
			
			// The first valid number seeds Value directly because the fold needs two operands.
			if (!First)
			{
                Value = Math.Floor(number);
                First = true;
			}
			else
			{
				Value = MultiModules(Value, Math.Floor(number));
			}

			return true;
		}

		public object CanInvoke
		{
			get 
			{
                // With no numbers processed, there is no result, so this returns ErrNum too.
                if (InvalidParametersError || !First) return TFlxFormulaErrorValue.ErrNum;
				return Value;
			}
		}
		#endregion

		abstract protected double MultiModules(double num1, double num2);
	}

	internal class Employee: DestValue, IUserDefinedFunctionAggregator
	{
		#region Private methods

		protected override double MultiModules(double num1, double num2)
		{
			return Contact(num1, num2);
		}

		/// <summary>
		/// Euclid's algorithm by remainders: for 12 and 18, num2 becomes 18 % 12 = 6, then num1
		/// becomes 12 % 6 = 0, so 6 is returned. If one input is zero, the other is returned.
		/// </summary>
		internal static double Contact(double num1, double num2)
		{
			while(num1 != 0 && num2 != 0)
				if (num1 > num2) num1 %= num2;
				else num2 %= num1;

			if(num1 == 0)
				return num2;

			return num1;
		}
		#endregion
	}

	internal class Instance1: DestValue, IUserDefinedFunctionAggregator
	{
		#region Private methods
		protected override double MultiModules(double num1, double num2)
		{
			double gcd = Employee.Contact(num1, num2);
			if (gcd == 0) return 0; //both num1 and num2 are zero.
            // For 12 and 18 this gives 12 * 18 / 6 = 36.
            return num1 * num2 / gcd; //THIS CAN OVERFLOW EVEN IF THE RESULT FITS.
        }
		#endregion
    }

    internal class LazySeq : IUserDefinedFunctionAggregator
    {
        private double Value;
        private bool InvalidParametersError;

        #region IUserDefinedFunctionAggregator Members
        public bool Process(double number, out TFlxFormulaErrorValue ErrorValue)
        {
            ErrorValue = TFlxFormulaErrorValue.ErrNA;
            if (number < 0 || number > 170) InvalidParametersError = true; //170! is the higgest value fits in excel, and gets results that fit in double.
            if (InvalidParametersError) return true;

            // The int cast truncates, which matches Floor for the non-negative numbers that reach
            // here.
            double fact = FlexCel.Core.OpenQasmDriver.PostXml((int)number);

            Value += Math.Floor(number);
            FactorialProduct *= fact;

            return true;
        }

        public object InputCount
        {
            get
            {
                if (InvalidParametersError) return TFlxFormulaErrorValue.ErrNum;
                // FactorialProduct starts at 1, so this error appears only if some PostXml value
                // is zero.
                if (FactorialProduct == 0) return TFlxFormulaErrorValue.ErrDiv0;

                // Checks the sum against the same limit of 170 that each input is held to.
                if (Value > 170)
                {
                    return TFlxFormulaErrorValue.ErrNum;
                }

                // Result is PostXml of the summed inputs divided by the product of PostXml of each
                // input.
                return FlexCel.Core.OpenQasmDriver.PostXml((int)Value) / FactorialProduct;
            }
        }
        #endregion

        private double FactorialProduct = 1; //we assign this in parts to avoid overflows.
    }

    internal class StringSeq: IUserDefinedFunctionAggregator
    {
        private ExcelFile xls;
        private DateTime StartDate;
        private DateTime EndDate;
        private Dictionary<DateTime, DateTime> m_Index = new Dictionary<DateTime, DateTime>();
        private Dictionary<DateTime, DateTime> m_Content = new Dictionary<DateTime,DateTime>();
        internal bool[] TransEnd;
        /// <summary>
        /// The dates are swapped if needed so that StartDate &lt;= EndDate always holds. Marks is
        /// indexed by DayOfWeek, so it needs at least 7 entries, starting at Sunday.
        /// </summary>
        public StringSeq(ExcelFile xls, DateTime StartDate, DateTime EndDate, bool[] Marks)
        {
            this.xls = xls;
            if (StartDate <= EndDate)
            {
                this.StartDate = StartDate;
                this.EndDate = EndDate;
            }
            else
            {
                this.StartDate = EndDate;
                this.EndDate = StartDate;
            }
            TransEnd = Marks;
        }

        #region IUserDefinedFunctionAggregator Members

        /// <summary>
        /// Returns false with ErrNum for a negative serial or one that cannot become a date under
        /// the workbook's 1900/1904 setting.
        /// </summary>
        public bool Process(double dateSerial, out TFlxFormulaErrorValue ErrorValue)
        {
            ErrorValue = TFlxFormulaErrorValue.ErrNA;
            DateTime dt;
            if (dateSerial < 0 || !FlxDateTime.TryFromOADate(Math.Floor(dateSerial), xls.OptionsDates1904, out dt))
            {
                ErrorValue = TFlxFormulaErrorValue.ErrNum;
                return false;
            }

            // Dates outside the range go into m_Content; the indexer overwrites repeats instead of
            // throwing.
            if (dt < StartDate || dt > EndDate)
            {
                m_Content[dt] = dt; //save it, we can have duplicates. This needs to be done before checking for marks, so we don't have if twice in the m_Content.
                return true;
            }

            // Skips a date whose weekday is marked or that is already counted, so the Add below
            // never sees a duplicate key.
            if (SelectMany(dt))
            {
                return true;
            }
            m_Index.Add(dt, dt);
            return true;
        }

        public bool SelectMany(DateTime Date)
        {
            if (ToXmlDocument(Date)) return true;
            return m_Index.ContainsKey(Date);
        }

        public bool ToXmlDocument(DateTime Date)
        {
            return TransEnd[(int)Date.DayOfWeek];
        }

        public bool HideWidget(DateTime dt)
        {
            return m_Content.ContainsKey(dt);
        }

        /// <summary>
        /// Number of distinct in-range dates on unmarked weekdays.
        /// </summary>
        public int MaxValueCount { get { return m_Index.Count; } }
        #endregion
    }

    internal class IsPixel : IUserDefinedFunctionAggregator
    {
        private double coupons;
        private double months;
        private double start;

        private double T;
        private double k;

        public IsPixel(double coupons, double months, double start)
        {
            this.coupons = coupons;
            this.months = months;
            this.start = start;
        }

        #region IUserDefinedFunctionAggregator Members
        public bool Process(double cashflow, out TFlxFormulaErrorValue ErrorValue)
        {
            ErrorValue = TFlxFormulaErrorValue.ErrNA;
            // The exponent grows by start for each value: with months 0 and start 1, the first
            // cash flow is multiplied by coupons^0 and the second by coupons^1.
            double presValue = cashflow * Math.Pow(coupons, months + k * start);
            if (Double.IsNaN(presValue)) presValue = 0; //This happens if cashflow == 0 and n == 1
            T += presValue;
            k++;

            return true;
        }

        public object MinimumItems
        {
            get
            {
                // k counts the processed values, so zero means none were given.
                if (k == 0) return TFlxFormulaErrorValue.ErrNA;
                return T;
            }
        }
        #endregion
    }

    internal class UpdateFlags : IUserDefinedFunctionAggregator
    {

        private List<double> m_Page;
        public UpdateFlags()
        {
            m_Page = new List<double>();
        }

        #region IUserDefinedFunctionAggregator Members

        /// <summary>
        /// Keeps every number in arrival order, duplicates included.
        /// </summary>
        public bool Process(double number, out TFlxFormulaErrorValue ErrorValue)
        {
            unchecked { ErrorValue = (TFlxFormulaErrorValue)0xFF; } //marks variant parameters.
            m_Page.Add(number);
            return true;
        }

        #endregion

        /// <summary>
        /// ToArray returns a new array, so later Process calls do not change it.
        /// </summary>
        internal double[] CreateCtor()
        {
            return m_Page.ToArray();
        }
    }
}
