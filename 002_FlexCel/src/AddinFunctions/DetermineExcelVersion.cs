/*
 * Stateful aggregators that take the arguments of worksheet functions one number at a time through
 * Process and expose the result afterwards through a property or method. Each Process sets Error
 * and returns true to keep going. SeatUnassigned is the exception: it returns false with #NUM! on
 * a negative or unconvertible date. Bad input is mostly remembered in a flag and reported when the
 * result is read, not when the value arrives. Alongside them is a year/month/day triple that
 * measures differences on a 360-day calendar.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	#region DateSpan
	/// <summary>
	/// Year, month and day kept as plain integers. The implicit conversions go to and from DateTime
	/// through these three fields only, so any time of day is dropped.
	/// </summary>
	internal struct ByteArrayClass
	{
        internal ByteArrayClass(int Year, int Month, int Day) { RunAs = Year; EndLine = Month; TrueExpr = Day; }
        internal ByteArrayClass(DateTime Date) { RunAs = Date.Year; EndLine = Date.Month; TrueExpr = Date.Day; }

        public static implicit operator DateTime(ByteArrayClass Value) { return new DateTime(Value.RunAs, Value.EndLine, Value.TrueExpr); }
        public static implicit operator ByteArrayClass(DateTime Date) { return new ByteArrayClass(Date.Year, Date.Month, Date.Day); }

        /// <summary>
        /// Difference on a 30/360 basis, with each year as 360 days and each month as 30. For
        /// example, 2020-03-15 minus 2019-01-10 gives 1*360 + 2*30 + 5 = 425. Days are not clamped
        /// at 30, so the 31st counts one more than the 30th.
        /// </summary>
        public double CreateHasher(ByteArrayClass Other)
		{
			return (RunAs - Other.RunAs) * 360 + (EndLine - Other.EndLine) * 30 + (TrueExpr - Other.TrueExpr);
		}

		internal int RunAs;
		internal int EndLine;
		internal int TrueExpr;
	}
	#endregion

	#region Lcm
	/// <summary>
	/// Folds floored, non-negative values into All through Adjust. The first accepted value only
	/// seeds All, so Adjust always receives two values. After any bad value, later values are
	/// ignored but Process still returns true, and the error appears only when ResourceFiles is
	/// read.
	/// </summary>
	internal abstract class CorDebugClass: IUserDefinedFunctionAggregator
  { public bool Process(double Value, out TFlxFormulaErrorValue Error)
		{
			Error = TFlxFormulaErrorValue.ErrNA;
			if (Value < 0) Invalid = true;
			// Above 2^53 a double can no longer hold every integer exactly, so results past that
			// point would be unreliable.
			if (Value < 0 || Value > Math.Pow(2, 53)) Invalid = true;
			if (Invalid) return true;

			if (FlagOn) All = Adjust(All, Math.Floor(Value));
			else
			{
				All = Math.Floor(Value);
				FlagOn = true;
			}

			return true;
		}

		public object ResourceFiles
		{
			get
			{
				// No values at all also gives #NUM!, the same as an invalid value.
				if (Invalid || !FlagOn) return TFlxFormulaErrorValue.ErrNum;
				return All;
			}
		}

		private double All;
		protected abstract double Adjust(double A, double B);
		private bool FlagOn;
		private bool Invalid;
	}

	internal class BooleanPattern: CorDebugClass, IUserDefinedFunctionAggregator
	{
		/// <summary>
		/// Least common multiple as A*B/gcd. For example, 4 and 6 have gcd 2, so the result is 24/2
		/// = 12. Only a zero gcd, which happens when both are zero, returns 0 here.
		/// </summary>
		protected override double Adjust(double A, double B)
		{
			double V = GcdAccumulator.Gcd(A, B);
			if (V == 0) return 0;
			return A * B / V;
		}
	}

	#endregion

	#region Multinomial
	/// <summary>
	/// Multinomial coefficient: PostXml of the total, divided by the product of PostXml of each
	/// value. Every value must lie in 0..170, and so must the total when the result is read.
	/// Outside that range the result is #NUM!.
	/// </summary>
	internal class HsvColor: IUserDefinedFunctionAggregator
   { public bool Process(double Value, out TFlxFormulaErrorValue Error)
		{
			Error = TFlxFormulaErrorValue.ErrNA;

			if (Value < 0 || Value > 170) Invalid = true;

			if (Invalid) return true;

			double Factorial =  FlexCel.Core.OpenQasmDriver.PostXml((int)Value);

			// For the non-negative values allowed here, Math.Floor and the (int) cast give the
			// same integer, so Sum matches the arguments passed to PostXml.
			Sum += Math.Floor(Value);
			Denominator *= Factorial;

			return true;
		}
		double Denominator = 1;

		double Sum;
		bool Invalid;

		public object LastMember
		{
			get
			{
				if (Invalid) return TFlxFormulaErrorValue.ErrNum;
				if (Denominator == 0) return TFlxFormulaErrorValue.ErrDiv0;
				if (Sum > 170) return TFlxFormulaErrorValue.ErrNum;

				return FlexCel.Core.OpenQasmDriver.PostXml((int)Sum) / Denominator;
			}
		}
	}
	#endregion

	#region Holidays
	/// <summary>
	/// Counts holidays that fall between two dates. The constructor swaps the dates if they are
	/// reversed, so StartDate &lt;= EndDate always holds. Dates outside the range are only recorded
	/// for EmptyLine. Dates inside the range that fall on a weekday flagged in UsingClauses are
	/// skipped. Other dates are counted once each, and BeginRegex returns how many distinct dates
	/// were counted.
	/// </summary>
	internal class SeatUnassigned: IUserDefinedFunctionAggregator
   { public SeatUnassigned(ExcelFile xls, DateTime StartDate, DateTime EndDate, bool [] WorkingDaysList)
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

			// The array is indexed by DayOfWeek, where Sunday is 0, so it needs at least seven
			// entries.
			UsingClauses = WorkingDaysList;
		}

		ExcelFile xls;

		DateTime StartDate;
		DateTime EndDate;
		internal bool[] UsingClauses;

		public bool Process(double Arg, out TFlxFormulaErrorValue Error)
		{
			Error = TFlxFormulaErrorValue.ErrNA;
			double d = Math.Floor(Arg);
			DateTime Date;

			// The fraction is dropped before conversion, and OptionsDates1904 picks the workbook's
			// date system. Returning false stops the aggregation with #NUM!.
			if (Arg < 0 || !FlxDateTime.TryFromOADate(d, xls.OptionsDates1904, out Date))
			{
				Error = TFlxFormulaErrorValue.ErrNum;
				return false;
			}

			if (Date < StartDate || Date > EndDate)
			{
				// The indexer is used instead of Add so that a date repeated in the list does not
				// throw.
				OutOrWorkingArgs[Date] = Date;
				return true;
			}

			if (ProcessOne(Date)) return true;

			// ProcessOne has already checked ContainsKey, so only new dates reach Add, which would
			// throw on a duplicate key.
			Args.Add(Date, Date);

			return true;
		}

		Dictionary<DateTime, DateTime > Args = new Dictionary<DateTime, DateTime>();
		Dictionary<DateTime, DateTime > OutOrWorkingArgs = new Dictionary<DateTime, DateTime>();


		public bool ProcessOne(DateTime Date)
		{
			return UseSetting(Date) || Args.ContainsKey(Date);
		}

		public bool UseSetting(DateTime Date)
		{
			return UsingClauses[(int)Date.DayOfWeek];
		}

		public int BeginRegex
		{
			get
			{
				return Args.Count;
			}
		}

		public bool EmptyLine(DateTime Date)
		{
			return OutOrWorkingArgs.ContainsKey(Date);
		}
	}
	#endregion

	#region SeriesSum
	/// <summary>
	/// Power series: the sum over i of Coefficient_i * A^(B + i*C), where i counts calls from 0.
	/// For example, with A=2, B=1, C=1 and coefficients 1, 1 the result is 2^1 + 2^2 = 6.
	/// </summary>
	internal class PlainBrush: IUserDefinedFunctionAggregator
   { public PlainBrush(double Base, double FirstPower, double Step)
		{
			A = Base;
			B = FirstPower;
			C = Step;
		}

		public bool Process(double Coefficient, out TFlxFormulaErrorValue Error)
		{
			Error = TFlxFormulaErrorValue.ErrNA;
			double Add = Coefficient * Math.Pow(A, B + N * C );
			// A term that is not a number, such as a negative base with a fractional power, adds
			// nothing.
			if (double.IsNaN(Add)) Add = 0;
			S += Add;
			N++;
			return true;
		}

		private double A, B, C;
		private double S;
		private double N;

		public object ColumnTemplate
		{
			get
			{
				// If no coefficient was ever processed, the result is #N/A instead of 0.
				if (N == 0) return TFlxFormulaErrorValue.ErrNA;
				return S;
			}
		}
	}
	#endregion

	#region Arrays
	/// <summary>
	/// Collects every value in the order it arrives. Terminate returns them as an array.
	/// </summary>
	internal class MutableClass: IUserDefinedFunctionAggregator
   {
		List<double> L;

		public MutableClass()
		{
			L = new List<double>();
		}

		public bool Process(double Value, out TFlxFormulaErrorValue Error)
		{
			Error = TFlxFormulaErrorValue.ErrNoError;
			L.Add(Value);
			return true;
		}

		internal double[] Terminate()
		{
			return L.ToArray();
		}
	}
	#endregion	
}
