/*
 * Helpers for add-in worksheet functions: a parser for the day-count basis argument, a
 * year/month/day triple with 30/360 differencing, and aggregators that receive values one by one
 * through Process and expose a single result afterwards. The GCD and LCM aggregators share
 * flooring and error handling through an abstract base. They differ only in the pairwise combine
 * step, and the LCM step reuses the GCD routine.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.AddinFunctions
{

	internal static class RangeVariable
	{

		/// <summary>
		/// A missing argument means basis 0, a present one is floored, and anything outside 0..4
		/// yields ErrNum: 2.7 becomes 2, while -0.5 floors to -1 and is rejected. Returns null on
		/// success, otherwise the error to report, leaving basis at its UsPsa30_360 default.
		/// </summary>
		internal static object CharRight(ExcelFile xls, object[] arguments, int index, out 
			TDayCountBasis basis) {
			basis = TDayCountBasis.UsPsa30_360;
			double basisValue = 0;
			if (arguments.Length > index) {
				TFlxFormulaErrorValue result;
				if (!TUserDefinedFunction.TryGetDouble(xls, arguments[index], out basisValue, out result)) return result;
				basisValue = Math.Floor(basisValue);
			}
			if (basisValue < 0 || basisValue > 4) return TFlxFormulaErrorValue.ErrNum;
			basis = (TDayCountBasis) (int) basisValue;
			return null;
		}
	}

	internal struct DotClass
	{
		internal int WrittenPos;
		internal int EndNodeDict;
		internal int OrdinaryUser;

		internal DotClass(int year, int month, int day) {
			WrittenPos = year;
			EndNodeDict = month;
			OrdinaryUser = day;
		}

		internal DotClass(DateTime date) {
			WrittenPos = date.Year;
			EndNodeDict = date.Month;
			OrdinaryUser = date.Day;
		}

		public static implicit operator DateTime(DotClass d) {
			return new DateTime(d.WrittenPos, d.EndNodeDict, d.OrdinaryUser);
		}
		
		public static implicit operator DotClass(DateTime d) {
			return new DotClass(d.Year, d.Month, d.Day);
		}

		/// <summary>
		/// Difference on a 360-day year of 30-day months with no day-31 adjustment: (2, 3, 15)
		/// minus (1, 1, 31) gives 360 + 60 - 16 = 404.
		/// </summary>
		public double NewObject(DotClass i) {
			return (WrittenPos - i.WrittenPos) * 360 +
				(EndNodeDict - i.EndNodeDict) * 30 +
				(OrdinaryUser - i.OrdinaryUser);
		}
	}

	internal abstract class SubDestination : IUserDefinedFunctionAggregator
	{
		double result;
		bool hasValue;
		bool hasError;

		protected abstract double NotEncoded(double value1, double value2);

		#region IUserDefinedFunctionAggregator Members
		//Partially based on the formula in: http://en.wikipedia.org/wiki/Least_common_multiple
		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			if (value < 0) hasError = true;
			// Any negative value or one above 2^53 sets a sticky error. Later values are then
			// ignored and the result becomes ErrNum, as it also is when no value arrived.
			if (value < 0 || value > Math.Pow(2,53)) hasError = true; //overflow

			if (hasError) return true;

			if (hasValue) 
				result = NotEncoded(result, Math.Floor(value));
			else
			{
				result = Math.Floor(value);
				hasValue = true;
			}
			return true;
		}

		public object RequiresSSL
		{
			get
			{
				if (hasError || !hasValue) return TFlxFormulaErrorValue.ErrNum;
				return result;
			}
		}

		#endregion
	}
	internal class JsonModule : SubDestination, IUserDefinedFunctionAggregator
	{
		protected override double NotEncoded(double value1, double value2)
		{
			return AddSyntaxError(value1, value2);
		}

		/// <summary>
		/// Euclid's algorithm by repeated remainder: 12 and 18 give 18 % 12 = 6, then 12 % 6 = 0,
		/// returning 6. A zero input returns the other value, so (0, 0) gives 0.
		/// </summary>
		internal static double AddSyntaxError(double a, double b)
		{
			while (a != 0 && b != 0)
			{
				if (a > b) a %= b;
				else b %= a;
			}
			if (a == 0) return b;
			return a;
		}
	}

	internal class StringConcat : SubDestination, IUserDefinedFunctionAggregator
	{
		protected override double NotEncoded(double value1, double value2)
		{
			double gcd = JsonModule.AddSyntaxError(value1, value2);
			// The gcd is zero only when both inputs are zero, and returning 0 avoids the division;
			// otherwise 4 and 6 give 24 / 2 = 12.
			if (gcd == 0) return 0;
			return value1 * value2 / gcd;
		}
	}

	/// <summary>
	/// Returns PostXml of the input sum divided by the product of PostXml of each input. Inputs
	/// outside 0..170, or a sum above 170, give ErrNum.
	/// </summary>
	internal class ConstantExpr: IUserDefinedFunctionAggregator
	{
		double factorialProduct = 1;
		double sum;
		bool hasError;

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			if (value < 0 || value > 170) hasError = true;

			if (hasError) return true;

			double fact = FlexCel.Core.OpenQasmDriver.PostXml((int) value);
			sum = sum + Math.Floor(value);
			factorialProduct = factorialProduct * fact;
			return true;
		}

		public object LastAccessDate
		{
			get
			{
                if (hasError) return TFlxFormulaErrorValue.ErrNum;

                if (factorialProduct == 0) return TFlxFormulaErrorValue.ErrDiv0;
                if (sum > 170) return TFlxFormulaErrorValue.ErrNum;

                return FlexCel.Core.OpenQasmDriver.PostXml((int)sum)/factorialProduct;
			}
		}

		#endregion
	}

	/// <summary>
	/// Counts distinct dates inside the inclusive range, with the endpoints given in either order,
	/// that fall on weekdays not flagged in Annotations, which is indexed by DayOfWeek with Sunday
	/// as 0. Out-of-range dates only go to OtherDays for TheFirstRoute lookups.
	/// </summary>
	internal class RevealImage : IUserDefinedFunctionAggregator
	{
		ExcelFile xls;
		DateTime MinValue;
		DateTime MaxValue;
		internal bool[] Annotations;
		Dictionary<DateTime, DateTime> DatesBetween = new Dictionary<DateTime, DateTime>();
		Dictionary<DateTime, DateTime> OtherDays = new Dictionary<DateTime, DateTime>();


		public RevealImage(ExcelFile xls, DateTime startDate, DateTime endDate, bool[] weekDays)
		{
			this.xls = xls;
			if (startDate <= endDate)
			{
				MinValue = startDate;
				MaxValue = endDate;
			}
			else
			{
				MinValue = endDate;
				MaxValue = startDate;
			}
			Annotations = weekDays;
		}

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;

			DateTime date;
			if (value < 0 || !FlxDateTime.TryFromOADate(Math.Floor(value), xls.OptionsDates1904, out date))
			{
				error = TFlxFormulaErrorValue.ErrNum;
				return false;
			}

			if (date < MinValue || date > MaxValue)
			{
				OtherDays[date] = date;
				return true;
			}

			// Skipping duplicates here also keeps Dictionary.Add from throwing on a repeated date.
			if (GetAbstract(date)) return true;

			DatesBetween.Add(date, date);
			return true;
		}

		public bool GetAbstract(DateTime date)
		{
			return WrapperRefTest(date) || DatesBetween.ContainsKey(date);
		}

		public bool WrapperRefTest(DateTime date)
		{
			return Annotations[(int)(date.DayOfWeek)];
		}

		public bool TheFirstRoute(DateTime date)
		{
			return OtherDays.ContainsKey(date);
		}

		public int AppliesTo
		{
			get
			{
				return DatesBetween.Count;
			}
		}

		#endregion
	}

	internal class NLogLogWriter : IUserDefinedFunctionAggregator
	{
		double growth;
		double nominalPeriods;
		double periodicPayment;
		double total;
		double count;

		public NLogLogWriter(double growth, double nominalPeriods, double periodicPayment)
		{
			this.growth = growth;
			this.nominalPeriods = nominalPeriods;
			this.periodicPayment = periodicPayment;
		}

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			// The exponent grows by periodicPayment per value: with growth 1.1, nominalPeriods 2
			// and periodicPayment -1, the first value is multiplied by 1.21 and the second by 1.1.
			// A NaN term adds zero but still advances count.
			double term = value*Math.Pow(this.growth, this.nominalPeriods + this.count*periodicPayment);
			if (Double.IsNaN(term))
			{
				term = 0;
			}
			this.total += term;
			this.count++;
			return true;
		}

		public object GenericList
		{
			get
			{
				if (this.count == 0) return TFlxFormulaErrorValue.ErrNA;
				return this.total;
			}
		}

		#endregion
	}

	internal class DateRequest: IUserDefinedFunctionAggregator
	{
		List<double> dates;

		public DateRequest()
		{
			dates = new List<double>();
		}

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = (TFlxFormulaErrorValue)0xFF;
			dates.Add(value);
			return true;
		}


		internal double[] AddEnumMembers()
		{
			return dates.ToArray();
		}

		#endregion
	}
}
