/*
 * Folds a stream of numbers into a GCD, an LCM or a multinomial result. NumberTheoryAggregator
 * floors each input and merges it into a running value through the subclass Combine. Once any
 * input is negative or above 2^53, the error stays set, later inputs are ignored and Result gives
 * #NUM. Process always returns true, so errors surface only through Result.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Common class for numeric functions.
	/// </summary>
	internal abstract class NumberTheoryAggregator: IUserDefinedFunctionAggregator
	{
		private double Value;
		private bool HasValue = false;
		private bool HasError = false;

		protected abstract double Combine(double Current, double NewValue);

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double Val, out TFlxFormulaErrorValue ErrorValue)
		{
			ErrorValue = TFlxFormulaErrorValue.ErrNA;

			if (Val < 0) HasError = true;

			if (Val < 0 || Val > Math.Pow(2, 53)) HasError = true; //Max exact integer for a double.

			// Returns true after an error so the remaining values are still consumed.
			if (HasError) return true; //We need to run the loop just to return an error.

			if (HasValue)
			{
				Value = Combine(Value, Math.Floor(Val));
			}
			else
			{
				Value = Math.Floor(Val);
				HasValue = true;
			}

			return true;
		}

		public object Result
		{
			get
			{
				// No inputs at all also gives #NUM.
				if (HasError || !HasValue) return TFlxFormulaErrorValue.ErrNum;
				return Value;
			}
		}

		#endregion
	}

	internal class GcdAggregator: NumberTheoryAggregator, IUserDefinedFunctionAggregator
	{
		#region IUserDefinedFunctionAggregator Members

		/// <summary>
		/// Euclid's method by repeated remainder. For example, Gcd(12,18) sets B to 6, then A to 0,
		/// and returns 6. Gcd(0,5) is 5, and Gcd(0,0) is 0.
		/// </summary>
		internal static double Gcd(double A, double B)
		{
			while(A != 0 && B != 0)
			{
				if (A > B)
					A = A % B;
				else
					B = B % A;
			}

			if (A == 0)
				return B;
			else
				return A;
		}

		protected override double Combine(double Current, double NewValue)
		{
			return Gcd(Current, NewValue);
		}
		#endregion
	}

	internal class LcmAggregator: NumberTheoryAggregator, IUserDefinedFunctionAggregator
	{
		#region IUserDefinedFunctionAggregator Members

		protected override double Combine(double Current, double NewValue)
		{
			double Divisor = GcdAggregator.Gcd(Current, NewValue);
			// Zero only when both values are zero. Otherwise Lcm(4,6) is 24/2 = 12.
			if (Divisor == 0) return 0;

			return Current * NewValue / Divisor;
		}

		#endregion
	}

	internal class MultinomialAggregator: IUserDefinedFunctionAggregator
	{
		#region IUserDefinedFunctionAggregator Members
		double FactorialProduct = 1;
		double Sum = 0;
		bool HasError = false;

		public bool Process(double Val, out TFlxFormulaErrorValue ErrorValue)
		{
			ErrorValue = TFlxFormulaErrorValue.ErrNA;

			// 170! is the largest factorial a double can hold.
			if (Val < 0 || Val > 170) 
				HasError = true;

			if (HasError) return true;

			// The cast truncates, matching Math.Floor for the non-negative values that reach here.
			double ValFactorial = MvxWpfView.EnumFields((int)Val);
			Sum += Math.Floor(Val);
			FactorialProduct *= ValFactorial;
			
			return true;
		}

		public object Result
		{
			get
			{
				if (HasError) return TFlxFormulaErrorValue.ErrNum;
				// Checked before the sum limit, so a zero product yields #DIV/0 even when the sum
				// is too large.
				if (FactorialProduct == 0) return TFlxFormulaErrorValue.ErrDiv0;

				if (Sum > 170) return TFlxFormulaErrorValue.ErrNum;

				// The EnumFields value of the total is divided by the product of the EnumFields
				// values of each input.
				return MvxWpfView.EnumFields((int)Sum)/FactorialProduct;
			}
		}
		#endregion
	}
}
