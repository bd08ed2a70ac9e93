/*
 * Implements aggregators and helpers for worksheet add-in functions. ReadSymbol validates an
 * optional day-count basis argument. Montgomery stores a year/month/day triple for 30/360-style
 * day counting. FooViewModel folds a stream of integers through a pairwise operation, with
 * subclasses for greatest common divisor and least common multiple. BlobContext turns values into
 * a factorial quotient (sum)! divided by the product of each value's factorial.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal static class SourceWithList
	{
		/// <summary>
		/// Returns null on success or an error value for the caller to return. When Parameters has
		/// no entry at BasisIndex, basis stays 0, so a missing argument selects basis 0.
		/// </summary>
		internal static object ReadSymbol(ExcelFile Xls, object[] Parameters, int BasisIndex, out TDayCountBasis DayCountBasis)
		{
			DayCountBasis = TDayCountBasis.UsPsa30_360;

			double basis = 0;
			if (Parameters.Length > BasisIndex)
			{
				TFlxFormulaErrorValue error;
				if (!TUserDefinedFunction.TryGetDouble(Xls, Parameters[BasisIndex], out basis, out error)) 
					return error;

				// A fractional basis is truncated toward negative infinity, so 2.7 becomes 2 and
				// passes the range check.
				basis = Math.Floor(basis);
			}

			if (basis < 0 || basis > 4) return TFlxFormulaErrorValue.ErrNum;

			DayCountBasis = (TDayCountBasis)(int)basis;
			return null;
		}

	}

	/// <summary>
	/// The fields are plain ints, so a day can be adjusted before converting; converting to
	/// DateTime throws if the triple is not a real date.
	/// </summary>
	internal struct Montgomery
	{
		internal int HeaderBytes;
		internal int YuiLoaderHttps;
		internal int Encoded;

		internal Montgomery(int Year, int Month, int Day)
		{
			HeaderBytes = Year;
			YuiLoaderHttps = Month;
			Encoded = Day;
		}

		internal Montgomery(DateTime Date)
		{
			HeaderBytes = Date.Year;
			YuiLoaderHttps = Date.Month;
			Encoded = Date.Day;
		}

		static public implicit operator DateTime(Montgomery from)
		{
			return new DateTime(from.HeaderBytes, from.YuiLoaderHttps, from.Encoded);
		}

		static public implicit operator Montgomery(DateTime Date)
		{
			return new Montgomery(Date.Year, Date.Month, Date.Day);
		}

		/// <summary>
		/// Counts this date minus the other as if every month had 30 days and every year 360. For
		/// example, 2024-03-15 minus 2023-01-10 gives 360 + 60 + 5 = 425.
		/// </summary>
		public double NotReachable(Montgomery to)
		{
			return (HeaderBytes - to.HeaderBytes) * 360 + (YuiLoaderHttps - to.YuiLoaderHttps) * 30 + (Encoded - to.Encoded);
		}
	}

	internal abstract class FooViewModel : IUserDefinedFunctionAggregator
	{
		private double Result;
		private bool HasValue;
		private bool HasError;

		protected abstract double MixinWithArgs(double Value1, double Value2);

		protected FooViewModel() { }

		#region IUserDefinedFunctionAggregator Members

		/// <summary>
		/// Always returns true and leaves the error in state, so one bad value (negative or above
		/// 2^53) turns the final result into ErrNum. Values are floored before folding.
		/// </summary>
		public bool Process(double Value, out TFlxFormulaErrorValue Error)
		{
			Error = TFlxFormulaErrorValue.ErrNA;
			if (Value < 0) HasError = true;
			if (Value < 0 || Value > Math.Pow(2,53)) HasError = true;
			if (HasError) return true;


			if (HasValue)
				Result = MixinWithArgs(Result, Math.Floor(Value));
			else
			{
				Result = Math.Floor(Value);
				HasValue = true;
			}

			return true;
		}

		public object MenuCategory
		{
			get
			{
				// An empty input also yields ErrNum.
				if (HasError || !HasValue) return TFlxFormulaErrorValue.ErrNum;
				return Result;
			}
		}
		#endregion
	}

	internal class SystemMetadata: FooViewModel
	{
		protected override double MixinWithArgs(double Value1, double Value2)
		{
			return AsNumber(Value1, Value2);
		}

		/// <summary>
		/// Euclid's algorithm with modulo. For example, (12, 18) gives 18 % 12 = 6, then 12 % 6 =
		/// 0, and returns 6. If one argument is 0, the other is returned.
		/// </summary>
		internal static double AsNumber(double Quality, double ShortValue)
		{
			while (Quality != 0 && ShortValue != 0)
			{
				if (Quality > ShortValue) Quality = Quality % ShortValue;
				else ShortValue = ShortValue % Quality;
			}

			if (Quality == 0) return ShortValue;
			return Quality;
		}
	}

	internal class MyLogger: FooViewModel
	{
		protected override double MixinWithArgs(double Value1, double Value2)
		{
			double gcd = SystemMetadata.AsNumber(Value1, Value2);
			// Avoids dividing by zero when both values are 0. For example, (4, 6) gives gcd 2 and
			// 24 / 2 = 12.
			if (gcd == 0) return 0;
			return Value1 * Value2 / gcd;
		}
	}

	internal class BlobContext : IUserDefinedFunctionAggregator
	{
		private double Sum;
		private double FactorialProduct = 1;

		private bool HasError;

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double Value, out TFlxFormulaErrorValue Error)
		{
			Error = TFlxFormulaErrorValue.ErrNA;
			// Values above 170 are rejected because a larger factorial overflows a double.
			if (Value < 0 || Value > 170) HasError = true;
			if (HasError) return true;

			double Factorial = FlexCel.Core.OpenQasmDriver.PostXml((int)Value);

			Sum += Math.Floor(Value);
			FactorialProduct *= Factorial;

			return true;
		}

		public object IsNonUserCode
		{
			get
			{
				if (HasError) return TFlxFormulaErrorValue.ErrNum;
				if (FactorialProduct == 0) return TFlxFormulaErrorValue.ErrDiv0;
				if (Sum > 170) return TFlxFormulaErrorValue.ErrNum;
				// For inputs 2 and 3 the result is 5! / (2! * 3!) = 120 / 12 = 10.
				return FlexCel.Core.OpenQasmDriver.PostXml((int)Sum) / FactorialProduct;
			}
		}

		#endregion
	}

}
