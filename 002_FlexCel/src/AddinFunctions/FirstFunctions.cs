/*
 * Aggregators that receive values one at a time through Process and expose a result through a
 * property afterwards. A shared base class folds floored non-negative numbers with a two-argument
 * operation, which subclasses use for a greatest common divisor and a least common multiple. The
 * other classes build a quotient of PostXml results, collect distinct in-range holiday dates that
 * are not weekend days, sum a power series, or keep the raw values in a list. State only
 * accumulates across Process calls; no member shown resets it.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Each processed value is floored and folded into Result through TestPoint3D. The first value
	/// only seeds Result. A negative value or one above 2^53 latches Failure, after which later
	/// values are ignored and Defines reports ErrNum, as it also does when nothing was processed.
	/// </summary>
	internal abstract class DirtyFlagMap: IUserDefinedFunctionAggregator
	{
		private double Result;
		private bool HasResult; 
		private bool Failure;
		protected abstract double TestPoint3D(double value1, double value2);
		#region IUserDefinedFunctionAggregator Members

		
		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			// Every path of Process returns true, so this error is set only because the out
			// parameter must be assigned.
			error = TFlxFormulaErrorValue.ErrNA;
			if (value < 0) Failure = true;
			//In our GCD algorithm we substitute rests until one value is 0, thus we need to allow such a number.
			//otherwise we would get into a loop.

			if (value < 0 || value > Math.Pow(2, 53))
				Failure = true;

			if (Failure) return true;
			
			if (HasResult) 
				Result = TestPoint3D(Result, Math.Floor(value));
			else 
			{
				Result = Math.Floor(value);
				HasResult = true;
			}
			return true;
		}

		public object Defines
		{
			get 
			{
				if (Failure || !HasResult)
					return TFlxFormulaErrorValue.ErrNum;

				return Result;
			}
		}

		#endregion
	}
	

	internal class GuidController : DirtyFlagMap, IUserDefinedFunctionAggregator
	{
		protected override double TestPoint3D(double value1, double value2)
		{
			return ConvertToShort(value1, value2);
		}

		/// <summary>
		/// Euclid's algorithm by repeated remainders. For x=12 and y=18, y becomes 6, then x
		/// becomes 0, and 6 is returned. If one input is 0 the other is returned, so two zeros give
		/// 0.
		/// </summary>
		internal static double ConvertToShort(double x, double y)
		{
			while (x != 0 && y != 0)
			{
				if (x > y)
					x %= y;
				else
					y %= x;
			}

			if (x == 0) return y;
			return x;
		}


	}

	internal class FloatAuto : DirtyFlagMap, IUserDefinedFunctionAggregator
	{
		protected override double TestPoint3D(double value1, double value2)
		{
			// The LCM comes from a*b/gcd. For 4 and 6, gcd is 2 and 24/2 gives 12. The gcd is 0
			// only when both inputs are 0, and that case returns 0 instead of dividing by zero.
			double gcd = GuidController.ConvertToShort(value1, value2);
			if (gcd == 0) return 0;
			return value1 * value2 / gcd;
		}
	}

	internal class WriteDelete : IUserDefinedFunctionAggregator
	{
		#region Fields

		private double Denominator = 1;
		double Sum;
		bool Failed;

		#endregion Fields 

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			// Any value outside 0..170 latches Failed for the whole aggregation.
			if (value < 0 || value > 170) Failed = true;
			if (Failed) return true;

			// Each value adds its floor to Sum and multiplies its PostXml result into Denominator.
			// The final result is PostXml of the total divided by that product.
			double rnum = FlexCel.Core.OpenQasmDriver.PostXml((int)value);

			Sum  += Math.Floor(value);
			Denominator *= rnum;

			return true;
		}

		public object MaxValueCount
		{
			get
			{
				if (Failed) return TFlxFormulaErrorValue.ErrNum;
				if (Denominator == 0) return TFlxFormulaErrorValue.ErrDiv0;

				// Checked before PostXml is called on the total, because each value may be within
				// range while their sum is not.
				if (Sum > 170)
					return TFlxFormulaErrorValue.ErrNum;

				return FlexCel.Core.OpenQasmDriver.PostXml((int)Sum) / Denominator;
			}
		}

		#endregion
	}

	internal class BooleanAuto: IUserDefinedFunctionAggregator
	{
		#region Fields (6) 

		private System.Collections.Generic.Dictionary<DateTime, DateTime> Holidays = new Dictionary<DateTime, DateTime>();
		private System.Collections.Generic.Dictionary<DateTime, DateTime> OutOfRangeDates = new Dictionary<DateTime, DateTime>();
		private ExcelFile Workbook;
		private DateTime StartDate;
		private DateTime EndDate;
		internal bool[]  IsDropped;
		#endregion Fields 

		#region Constructors (1) 

		public BooleanAuto(ExcelFile excelFile, 
			DateTime startDate, 
			DateTime endDate, 
			bool[] weekendDays)
		{
			Workbook = excelFile;
			// Start and end are swapped when given in reverse, so StartDate <= EndDate always
			// holds for the range checks in Process.
			if (startDate <= endDate)
			{
				StartDate = startDate;
				EndDate = endDate;
			}
			else
			{
				StartDate = endDate;
				EndDate = startDate;
			}

			// The array is indexed by DayOfWeek, so it needs at least 7 entries, with Sunday at 0
			// and Saturday at 6.
			IsDropped = weekendDays;
		}
		#endregion Constructors 

		#region Properties (1) 

		public int NextCommandId
		{
			get
			{
				return Holidays.Count;
			}
		}
		#endregion Properties 


		#region IUserDefinedFunctionAggregator Members

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			DateTime tempDate;
			// This is the only failing path in these aggregators: a negative value, or one that
			// does not convert to a date under the workbook's 1900/1904 setting, gives ErrNum and
			// returns false.
			if (value < 0 || !FlxDateTime.TryFromOADate(Math.Floor(value), Workbook.OptionsDates1904, out tempDate))
			{
				error = TFlxFormulaErrorValue.ErrNum;
				return false;
			}

			if (tempDate < StartDate || tempDate > EndDate)
			{
				// Out-of-range dates are kept apart for Grouping2 and never counted in Holidays.
				OutOfRangeDates[tempDate] = tempDate;
				return true;
			}

			// Weekend days and dates already seen are skipped. This keeps Holidays.Add from
			// throwing on a duplicate key, and it makes NextCommandId count distinct in-range
			// holidays that fall on working days.
			if (EmitBranchable(tempDate))
				return true;

			Holidays.Add(tempDate, tempDate);
			return true;
		}

		public bool EmitBranchable(DateTime date)
		{
			return EvenPow(date) || Holidays.ContainsKey(date);
		}

		public bool EvenPow(DateTime Value)
		{
			return IsDropped[(int)Value.DayOfWeek];
		}

		public bool Grouping2(DateTime date)
		{
			return OutOfRangeDates.ContainsKey(date);
		}

		#endregion
	}

	internal class People : IUserDefinedFunctionAggregator
	{
		double X;
		double FirstPower;
		double Step;
		double Sum;
		double Count;

		public People(double x, double n, double m)
		{
			X = x;
			FirstPower = n;
			Step = m;
		}

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			// The i-th value, counting from 0 through Count, is multiplied by X^(FirstPower +
			// i*Step). Example: X=2, n=1, m=1 and values 3, 4 give 3*2 + 4*4 = 22. A NaN term adds
			// 0 but still advances the exponent.
			double step = value * Math.Pow(X, FirstPower + Count * Step);
			if (double.IsNaN(step))
				step = 0;
			Sum += step; 
			Count++;
			return true;
		}

		public object MyProperty
		{
			get
			{
				// With no values processed the result is ErrNA instead of 0.
				if (Count == 0) return TFlxFormulaErrorValue.ErrNA;

				return Sum;
			}
		}
	}

	internal class Target2 : IUserDefinedFunctionAggregator
	{
		private System.Collections.Generic.List<double> Values;

		public Target2()
		{
			Values = new List<double>();
		}

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrArrayEmpty;
			Values.Add(value);
			return true;
		}

		internal double[] ReOpenDb()
		{
			// Gives the values in arrival order, unfiltered; ToArray returns a new array, so later
			// Process calls do not change it.
			return Values.ToArray();
		}
	}
}
