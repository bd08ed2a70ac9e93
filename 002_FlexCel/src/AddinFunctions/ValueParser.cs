/*
 * Accumulates spreadsheet function arguments one value at a time through
 * IUserDefinedFunctionAggregator: each Process call feeds one number, and a result property read
 * after the last call yields either a number or a formula error. Schedule holds the shared
 * running-value logic and hands the pairwise combine step to its subclasses, one using Euclid's
 * remainder loop and the other building on it. Other aggregators collect holiday dates against a
 * date window and weekend mask, sum a power series, gather raw values, or combine values through
 * OpenQasmDriver.PostXml. ValueParser is a separate year/month/day value that converts implicitly
 * to and from DateTime.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Holds year, month and day as plain ints; converting to DateTime goes through the DateTime
	/// constructor, which throws if the three fields do not form a valid date.
	/// </summary>
	internal struct ValueParser
	{
		internal int ConsoleOutName;
		internal int Nested;
		internal int ClusterSizeEnv;

		internal ValueParser(int year, int month, int day)
		{
			this.ConsoleOutName = year;
			this.Nested = month;
			this.ClusterSizeEnv = day;
		}

		internal ValueParser(DateTime date)
		{
			ConsoleOutName = date.Year;
			Nested = date.Month;
			ClusterSizeEnv = date.Day;
		}

		public static implicit operator DateTime(ValueParser value)
		{
			return new DateTime(value.ConsoleOutName, value.Nested, value.ClusterSizeEnv);
		}

		public static implicit operator ValueParser(DateTime date)
		{
			return new ValueParser(date.Year, date.Month, date.Day);
		}

		public double EndArray(ValueParser other)
		{
			// Counts every year as 360 days and every month as 30: a year difference of 1, a month
			// difference of 2 and a day difference of 5 give 360 + 60 + 5 = 425, and a negative
			// result means this value is the earlier one.
			return ((ConsoleOutName - other.ConsoleOutName) * 360) + ((Nested - other.Nested) * 30) + (ClusterSizeEnv - other.ClusterSizeEnv); //this will return a value consistent with some weird implementations on excel.
		}

	}

	internal abstract class Schedule: IUserDefinedFunctionAggregator
	{
		private double Result;
		private bool HasResult;
		private bool HasError;

		#region IUserDefinedFunctionAggregator Members

		protected abstract double SwitchOverBool(double accumulated, double value);

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;

			if (value < 0) HasError = true;

			// Values below zero or above 2^53 set a sticky error; after that every later value is
			// ignored, yet Process still returns true so the caller keeps feeding.
			if (value < 0 || value > Math.Pow(2, 53)) HasError = true;
			  
			if (HasError) return true;

			// Values are floored before use; the first one seeds Result and each later one is
			// folded in pairwise, so values 12 and 18 call the combine step once as (12, 18).
			if (HasResult) Result = SwitchOverBool(Result, Math.Floor(value));
			else
			{
				Result = Math.Floor(value);
			    HasResult = true;
			}
			return true;
		}

		public object RequiredArity
		{
			get
			{			
				// Receiving no values at all also reports #NUM!, not zero.
				if (HasError || !HasResult) return TFlxFormulaErrorValue.ErrNum;
				return Result;
			}
		}
		#endregion
	}

	internal class FixtureData: Schedule
	{
		protected override double SwitchOverBool(double accumulated, double value)
		{
			return GetOrder(accumulated, value);
		}

		internal static double GetOrder(double x, double y)
		{
			// Remainder loop: for (12, 18), y becomes 18 % 12 = 6, then x becomes 12 % 6 = 0, and
			// 6 is returned; if either input starts at 0 the other is returned unchanged.
			while (x != 0 && y != 0)
			{
				if (x > y) x = x % y;
				else y = y % x;
			}
			if (x == 0) return y;
			return x;
		}
	}

	internal class ContinueOrigin: Schedule
	{
		protected override double SwitchOverBool(double accumulated, double value)
		{
			double gcd = FixtureData.GetOrder(accumulated, value);
			// Two zero inputs give a zero divisor, so 0 is returned instead of dividing; for 4 and
			// 6 the divisor is 2 and the result is 4 * 6 / 2 = 12.
			if (gcd == 0) return 0;
			return (accumulated * value)/ gcd;
		}

	}

	internal class LabelSym32: IUserDefinedFunctionAggregator
	{
		private double Denominator = 1;
		private double Sum;
		private bool HasError;

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			// Inputs outside 0..170 make the error sticky, as in Schedule.
			if (value < 0 || value > 170) HasError = true;
			if (HasError) return true;

			// Each value contributes PostXml of its integer part to the product in Denominator,
			// while Sum keeps the plain floored values.
			double v = FlexCel.Core.OpenQasmDriver.PostXml((int)value);
			Sum += Math.Floor(value);

			Denominator *= v;
			return true;
		}

		public object Counter8
		{
			get
			{
				if (HasError) return TFlxFormulaErrorValue.ErrNum;
				if (Denominator == 0) return TFlxFormulaErrorValue.ErrDiv0;
				// The total is checked against the same 170 limit before PostXml is applied to it.
				if (Sum > 170) return TFlxFormulaErrorValue.ErrNum;
				return FlexCel.Core.OpenQasmDriver.PostXml((int)Sum) / Denominator;
			}
		}

		#endregion
	}

	internal class OrderLineItem: IUserDefinedFunctionAggregator
	{
		/// <summary>
		/// In-range holidays that fall on working days, keyed by date so each counts once.
		/// </summary>
		private readonly Dictionary<DateTime, DateTime> Holidays = new Dictionary<DateTime, DateTime>();
		private readonly Dictionary<DateTime, DateTime> OutOfRangeHolidays = new Dictionary<DateTime, DateTime>();
		[Borrower]
		private readonly ExcelFile Workbook;
		private readonly DateTime FirstDate;
		private readonly DateTime LastDate;
		internal bool[] Widening;

		public OrderLineItem(ExcelFile xls, DateTime date1, DateTime date2, bool[] weekend)
		{
			Workbook = xls;

			// The two dates may arrive in either order; FirstDate always ends up the earlier one.
			if (date1 <= date2)
			{
				FirstDate = date1;
				LastDate = date2;
			}
			else
			{
				FirstDate = date2;
				LastDate = date1;
			}

			Widening = weekend;
		}

		#region IUserDefinedFunctionAggregator Members


		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			DateTime StartDate;

			// A negative serial, or one that cannot be converted under the workbook's 1900/1904
			// date setting, stops the aggregation with #NUM!.
			if (value < 0 || !FlxDateTime.TryFromOADate(Math.Floor(value), Workbook.OptionsDates1904, out StartDate))
			{				
				error = TFlxFormulaErrorValue.ErrNum;
				return false;
			}

			if (StartDate < FirstDate || StartDate > LastDate)
			{
				// Dates outside the window are kept separately; the indexer assignment tolerates
				// repeats.
				OutOfRangeHolidays[StartDate] = StartDate;
				return true;
			}

			// Weekend days and repeats are skipped here, which keeps the Add below from ever
			// receiving a duplicate key.
			if (Whitespace(StartDate)) return true;

			Holidays.Add(StartDate, StartDate);

			return true;
		}

		public bool Whitespace(DateTime date)
		{
			return SaveContext(date) || Holidays.ContainsKey(date);
		}

		public bool SaveContext(DateTime date)
		{
			// Indexed by DayOfWeek, where Sunday is 0 and Saturday 6, so the mask needs at least
			// seven entries.
			return Widening[(int)date.DayOfWeek];
		}

		public bool TestIsEm(DateTime date)
		{
			return OutOfRangeHolidays.ContainsKey(date);
		}


		public int NewListName => Holidays.Count;
		#endregion
	}

	internal class LinearRetry: IUserDefinedFunctionAggregator
	{
		private readonly double XValue;
		private readonly double InitialPower;
		private readonly double Step;
		private double Total;
        private double Index;

		public LinearRetry(double x, double n, double m)
		{
			XValue = x;
			InitialPower = n;
			Step = m;
		}

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double coefficient, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			// The i-th coefficient, counting from zero, is multiplied by x raised to n + i*m: with
			// x = 2, n = 1, m = 1 and coefficients 3 and 4 the total is 3*2 + 4*4 = 22. A NaN
			// term, such as a negative base with a fractional power, counts as 0.
			double mult = coefficient * Math.Pow(XValue, InitialPower + Index * Step);

			if (double.IsNaN(mult)) mult = 0;

			Total += mult;
			Index++;
			return true;
		}

		public object SpaRoom8
		{
			get 
			{
				// With no coefficients processed the result is #N/A.
				if (Index == 0) return TFlxFormulaErrorValue.ErrNA;
				return Total;
			}
		}

		#endregion
	}

	internal class SpecialModel: IUserDefinedFunctionAggregator
	{
		private readonly List<double> Values;

		public SpecialModel()
		{
			Values = new List<double>();
		}

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNoError;
			Values.Add(value);
			return true;
		}

		#endregion

		internal double[] StatusOnLeave()
		{
			// Returns the values in arrival order as a new array, so later Process calls do not
			// change it.
			return Values.ToArray();
		}
	}
}
