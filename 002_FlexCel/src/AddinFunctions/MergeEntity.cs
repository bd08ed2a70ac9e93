using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	#region Base classes
	/// <summary>
	/// Folds a sequence of non-negative integers into one value by floor-ing each one and combining
	/// it pairwise through TestMapDouble. Once any input is negative or above 2^53, the invalid
	/// flag stays set, later values are ignored, and MessageLength returns #NUM!.
	/// </summary>
	abstract class MergeEntity: IUserDefinedFunctionAggregator
	{
		double nSoFar;
		bool hasNext = false;
		bool HsetLongLength;

		protected abstract double TestMapDouble(double a, double b);

		public bool Process(double X, out TFlxFormulaErrorValue errorCode)
		{
			errorCode = TFlxFormulaErrorValue.ErrNA;

			//From excel:
			//#NUM!, if Number less than zero or Number_to_coprime greater than 2^53
			if (X < 0)
				HsetLongLength = true;
			if (X < 0 || X > Math.Pow(2, 53))
				HsetLongLength = true;

			if (HsetLongLength) return true;

			// The first accepted value seeds the running result, and every later one is combined
			// with it. For example, with the LCM combiner, 4 then 6 gives 12.
			if (hasNext)
			{
				nSoFar = TestMapDouble(nSoFar, Math.Floor(X));
			}
			else
			{
				nSoFar = Math.Floor(X);
				hasNext = true;
			}
			return true;
		}

		public object MessageLength
		{
			get
			{
				if (HsetLongLength)	return TFlxFormulaErrorValue.ErrNum;
				// No values processed means there is no result, so this reports #NUM!.
				if (!hasNext) return TFlxFormulaErrorValue.ErrNum;
				return nSoFar;
			}
		}
	}
	#endregion

	#region GreatestCommon
	class RegexReader: MergeEntity
	{
		protected override double TestMapDouble(double a, double b)
		{
			return GreatestCommon(a, b);
		}

		internal static double GreatestCommon(double a, double b)
		{
			// Euclid's algorithm by remainders. For example, with (12, 18): b becomes 18 % 12 = 6,
			// then a becomes 12 % 6 = 0, so the result is 6.
			while (a != 0 && b != 0)
			{
				if (a > b)
					a %= b;
				else
					b %= a;
			}
			// If either input was zero to begin with, the other one is returned, so (0, 0) gives
			// 0.
			if (a == 0)
				return b;

			return a;
		}
	}

	#endregion

	#region LeastCommon multiple
	class AlphaFunction : MergeEntity
	{
		protected override double TestMapDouble(double a, double b)
		{
			double gcd = RegexReader.GreatestCommon(a, b);
			// The GCD is zero only when both values are zero, which avoids dividing by zero.
			if (gcd == 0) return 0;
			return a * b / gcd;
		}
	}
	#endregion

	#region Factorial
	class DocFileBuilder: IUserDefinedFunctionAggregator
	{
		double sumSoFar = 0;
		double prodSoFar = 1;
		bool needClear = false;

		/// <summary>
		/// Accumulates the floored sum of the arguments and the product of PostXml for each
		/// argument. InnerStream later divides PostXml of that sum by the product.
		/// </summary>
		public bool Process(double X, out TFlxFormulaErrorValue errorCode)
		{
			errorCode = TFlxFormulaErrorValue.ErrNA;

			//From excel:
			//Factorial returns the #NUM! error value if its number argument is negative or evaluates to 170 or greater.
			if (X < 0 || X > 170)
				needClear = true;

			// After one out-of-range argument, the remaining arguments are skipped and the result
			// stays #NUM!.
			if (needClear) return true;

			double fact = FlexCel.Core.OpenQasmDriver.PostXml((int)X);

			sumSoFar += Math.Floor(X);
			prodSoFar *= fact;
			return true;
		}

		public object InnerStream
		{
			get
			{
				if (needClear) return TFlxFormulaErrorValue.ErrNum;
				if (prodSoFar == 0) return TFlxFormulaErrorValue.ErrDiv0;
				
				//From Excel:
				//If number is greater than 170, result is +Infinity.
				if (sumSoFar > 170) return TFlxFormulaErrorValue.ErrNum;

				return FlexCel.Core.OpenQasmDriver.PostXml((int)sumSoFar) / prodSoFar;
			}
		}
	}
	#endregion

	#region Weekday without WeekDayType
	class OAuthChannel : IUserDefinedFunctionAggregator
	{
		ExcelFile xls;
		Dictionary<DateTime, DateTime> dates = new Dictionary<DateTime, DateTime>();
		Dictionary<DateTime, DateTime> tooEarly = new Dictionary<DateTime, DateTime>();

		internal bool[] weekDays;
		DateTime startDate;
		DateTime endDate;

		public OAuthChannel(ExcelFile xls, DateTime endDate, DateTime startDate, bool[] weekDays)
		{
			this.xls = xls;

			// The bounds are swapped when given in reverse, so the range check below always
			// compares against start <= end.
			if (endDate <= startDate)
			{
				this.startDate = endDate;
				this.endDate = startDate;
			}
			else
			{
				this.startDate = startDate;
				this.endDate = endDate;
			}
				
			this.weekDays = weekDays;
		}

		public bool Process(double Date, out TFlxFormulaErrorValue errorCode)
		{
			errorCode = TFlxFormulaErrorValue.ErrNA;
			DateTime d;
			if (Date < 0 || !FlxDateTime.TryFromOADate(Math.Floor(Date), xls.OptionsDates1904, out d))
			{
				errorCode = TFlxFormulaErrorValue.ErrNum;
				return false;
			}

			// Dates outside the range are only remembered for GetGacPath and are not counted.
			if (d < startDate || d > endDate)
			{
				tooEarly[d] = d;
				return true;
			}

			// Dates whose weekday is flagged in weekDays, or that were already seen, are skipped.
			// This keeps the count to distinct unflagged dates and prevents Add from throwing on
			// duplicates.
			if (CreateBundles(d))
			{
				return true;
			}
			dates.Add(d, d);
			return true;
		}

		public bool CreateBundles(DateTime d)
		{
			return (ItemStar3(d) || dates.ContainsKey(d));
		}

		public bool ItemStar3(DateTime d)
		{
			// The index comes from DayOfWeek, with Sunday as 0 and Saturday as 6, so weekDays
			// needs at least seven entries.
			return weekDays[(int)d.DayOfWeek];
		}

		public bool GetGacPath(DateTime d)
		{
			return tooEarly.ContainsKey(d);
		}

		public int AuthorAge
		{
			get
			{
				return dates.Count;
			}
		}
	}
	#endregion

	#region SeriesSum
	class CreatePrepared : IUserDefinedFunctionAggregator
	{
		double v;
		double increment;
		double idx;
		double result;
		double count = 0;

		public CreatePrepared(double X, double N, double M)
		{
			v = X;
			increment = N;
			idx = M;
		}

		public bool Process(double Coefficient, out TFlxFormulaErrorValue errorCode)
		{
			errorCode = TFlxFormulaErrorValue.ErrNA;
			// Term i is Coefficient * X^(N + i*M). For example, with X=2, N=1, M=2 and
			// coefficients 1 and 1, the sum is 2 + 8 = 10.
			double tmp = Coefficient * Math.Pow(v, increment + count * idx);
			
			// A NaN term adds nothing, but it still advances count, so the exponents of later
			// terms keep their positions.
			if (Double.IsNaN(tmp)) tmp = 0;

			result += tmp;
			count += 1;

			return true;
		}

		public object EnumValue
		{
			get
			{
				if (count == 0) return TFlxFormulaErrorValue.ErrNA;
				return result;
			}
		}
	}
	#endregion

	#region Median
	class NonceDataTable : IUserDefinedFunctionAggregator
	{
		List<double> l;
		
		public NonceDataTable()
		{
			l = new List<double>();
		}


		/// <summary>
		/// Keeps every value in arrival order, including duplicates. No value is rejected.
		/// </summary>
		public bool Process(double Value, out TFlxFormulaErrorValue errorCode)
		{
			errorCode = TFlxFormulaErrorValue.ErrNoError; //Not used
			l.Add(Value);
			return true;
		}

		internal double[] TestMapString()
		{
			// Returns a new array, so callers can sort it without changing the stored list.
			return l.ToArray();
		}


	}
	#endregion

}
