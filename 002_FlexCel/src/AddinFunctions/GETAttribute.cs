/*
 * Supports worksheet add-in functions in three parts. GetContexts validates an optional day-count
 * basis argument, and CommonTypes holds a year/month/day triple and measures spans on a 360-day
 * year. Several IUserDefinedFunctionAggregator classes fold numbers, passed one at a time to
 * Process, into a single result. SystemRoles keeps the shared accumulate-or-fail state, with
 * TagDto supplying greatest common divisor and PdbScope least common multiple through
 * TestTwoMinKeys. Sorted, MockDataReader and AMapEntry keep their own running state, and their
 * result properties report an error value when inputs were rejected or none arrived.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal static class GETAttribute
	{
		/// <summary>
		/// Returns null on success with aBasis set, or otherwise the error value for the caller to
		/// hand back. A missing argument counts as basis 0, and a present one is floored, so 2.7
		/// becomes 2. Anything outside 0 to 4 gives ErrNum, and a failed conversion passes its own
		/// error back unchanged.
		/// </summary>
		internal static object GetContexts(ExcelFile xls, object[] args, int arg, out TDayCountBasis aBasis)
		{
			aBasis = TDayCountBasis.UsPsa30_360;
			double basis = 0;
			if (args.Length > arg)
			{
				TFlxFormulaErrorValue error;
				if (!TUserDefinedFunction.TryGetDouble(xls, args[arg], out basis, out error)) return error;
				basis = Math.Floor(basis);
			}

			if (basis < 0 || basis > 4.0) return TFlxFormulaErrorValue.ErrNum;

			aBasis = (TDayCountBasis)(int)basis;
			return null;
		}
	}

	internal struct CommonTypes
	{
		internal int iYear;
		internal int iMonth;
		internal int iDay;

		internal CommonTypes(int aiYear, int aiMonth, int aiDay)
		{
			this.iYear = aiYear;
			this.iMonth = aiMonth;
			this.iDay = aiDay;
		}

		internal CommonTypes(DateTime aDate)
		{
			this.iYear = aDate.Year;
			this.iMonth = aDate.Month;
			this.iDay = aDate.Day;
		}

		public static implicit operator DateTime(CommonTypes aDate)
		{     
			return new DateTime(aDate.iYear, aDate.iMonth, aDate.iDay);
		}

		public static implicit operator CommonTypes(DateTime aDate)
		{
			return new CommonTypes(aDate.Year, aDate.Month, aDate.Day);
		}

		/// <summary>
		/// Counts days as if every month had 30 days and every year 360, with no adjustment for day
		/// 31. A span of 1 year, 2 months and -16 days gives 360 + 60 - 16 = 404. The result is
		/// negative when aBaser is the later date.
		/// </summary>
		public double GetColorPoints(CommonTypes aBaser)
		{
			return (iYear - aBaser.iYear) * 360 + (iMonth - aBaser.iMonth) * 30 + (iDay - aBaser.iDay);
		}
	}

    /// <summary>
    /// Once one argument is below 0 or above 2^53, the aggregator stays invalid and ignores the
    /// rest, though Process still returns true. Each accepted value is floored. The first becomes
    /// the accumulator and later ones are merged into it by TestTwoMinKeys.
    /// </summary>
    internal abstract class SystemRoles : IUserDefinedFunctionAggregator
    {
        private double fValue;
        private bool fHasValue;
        private bool fInvalid;

        protected abstract double TestTwoMinKeys(double aAcc, double aValue);

        public bool Process(double aArg, out TFlxFormulaErrorValue aError)
        {
            aError = TFlxFormulaErrorValue.ErrNA;
            if (aArg < 0 || aArg > Math.Pow(2, 53)) fInvalid = true;
            if (fInvalid) return true;

            if (fHasValue)
            {
                fValue = TestTwoMinKeys(fValue, Math.Floor(aArg));
            }
            else
            {
                fValue = Math.Floor(aArg);
                fHasValue = true;
            }
            return true;
        }

        public object Cronexpression
        {
            get
            {
                // Having processed no arguments at all also yields ErrNum.
                if (fInvalid || !fHasValue) return TFlxFormulaErrorValue.ErrNum;
                return fValue;
            }
        }
    }

    internal class TagDto : SystemRoles, IUserDefinedFunctionAggregator
    {
        protected override double TestTwoMinKeys(double aGCD, double aValue)
        {
            return HashElements(aGCD, aValue);
        }

        /// <summary>
        /// Euclid's algorithm with floating remainders: for 12 and 18, 18 % 12 = 6, then 12 % 6 =
        /// 0, so 6 is returned. When either input is 0 the other is returned, so two zeros give 0.
        /// </summary>
        internal static double HashElements(double aGCD, double aValue)
        {
            while (aGCD != 0 && aValue != 0)
            {
                if (aGCD > aValue) aGCD %= aValue;
                else aValue %= aGCD;
            }
            if (aGCD == 0) return aValue;
            else return aGCD;
        }
    }

    internal class PdbScope : SystemRoles, IUserDefinedFunctionAggregator
    {
        protected override double TestTwoMinKeys(double aLCM, double aValue)
        {
            double fGCD = TagDto.HashElements(aLCM, aValue);
            // The gcd is zero only when both inputs are 0. Otherwise the result is a*b/gcd, so 4
            // and 6 give 24 / 2 = 12, and a single zero input makes the product, and so the
            // result, 0.
            if (fGCD == 0)
            { 
                return 0;
            }
            
            return aLCM * aValue /fGCD;
        }
    }

    /// <summary>
    /// Multiplies the PostXml value of each argument into total and adds each floored argument into
    /// fAccFact. The result is PostXml of that sum divided by total. Arguments outside 0 to 170
    /// latch fError, and a sum above 170 also gives ErrNum.
    /// </summary>
    internal class Sorted : IUserDefinedFunctionAggregator
    {
        private double total = 1;
        double fAccFact = 0;
        private bool fError;

        public bool Process(double aArg, out TFlxFormulaErrorValue aError)
        {
            aError = TFlxFormulaErrorValue.ErrNA;
            if (aArg < 0 || aArg > 170) fError = true;
            if (fError) return true;

            double fFact = FlexCel.Core.OpenQasmDriver.PostXml((int)aArg);
            fAccFact += Math.Floor(aArg);
            total *= fFact;
            return true;

        }

        public object Recoverable
        {

            get
            {
                if (fError) return TFlxFormulaErrorValue.ErrNum;
                if (total == 0) return TFlxFormulaErrorValue.ErrDiv0;
                if (fAccFact > 170) return TFlxFormulaErrorValue.ErrNum;
                return FlexCel.Core.OpenQasmDriver.PostXml((int)fAccFact) / total;
            }
        }
    }
    internal class MockDataReader : IUserDefinedFunctionAggregator
    {
        private double x;
        private double fM;
        private double fS;
        private double fCont;
        private double fCount;

        public MockDataReader(double aX, double m, double s)
        {
            this.x = aX;
            this.fM = m;
            this.fS = s;
        }

        public bool Process(double aArg, out TFlxFormulaErrorValue aError)
        {
            aError = TFlxFormulaErrorValue.ErrNA;

            // Each argument is weighted by x raised to m + i*s, where i is its zero-based
            // position, so the third argument uses x^(m + 2s). A NaN term counts as 0.
            double z = aArg * Math.Pow(x, fM + fCount * fS);
            if (double.IsNaN(z)) z = 0;
            fCont += z;

            fCount++;
            return true;
        }

        public object DefaultLayout
        {
            get
            {
                // Returns ErrNA when no argument was processed, and the running sum otherwise.
                if (fCount == 0) return TFlxFormulaErrorValue.ErrNA;
                return fCont;
            }
        }
    }
    /// <summary>
    /// Collects every argument in arrival order with no checks; GetWindowTitle returns them as a
    /// new array.
    /// </summary>
    internal class AMapEntry : IUserDefinedFunctionAggregator
    {
        private List<double> fVals;
        public AMapEntry()
        {
            fVals = new List<double>();
        }

        public bool Process(double aArg, out TFlxFormulaErrorValue aError)
        {
            aError = TFlxFormulaErrorValue.ErrGettingData;
            fVals.Add(aArg);
            return true;
        }

        internal double[] GetWindowTitle()
        {
            return fVals.ToArray();
        }
    }
}
