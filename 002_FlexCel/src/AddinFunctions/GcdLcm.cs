namespace FlexCel.AddinFunctions
{
	using System;
	using FlexCel.Core;


	// Accumulates the values of a GCD or LCM calculation.
	internal abstract class GcdLcmAccumulator : IUserDefinedFunctionAggregator
	{
		private double CurrentValue;
		private bool HasValue;
		private bool HasError;

		protected abstract double Combine(double accumulated, double value);

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			if (value < 0)
				HasError = true;

			// Values from 2^53 on are rejected because doubles beyond that cannot hold every
			// integer, so remainders would no longer be exact.
			if (value < 0 || value >= Math.Pow(2, 53)) HasError = true;

			// Once any value is out of range the flag stays set, and later values are skipped so
			// the result stays an error.
			if (HasError) return true;
			if (HasValue)
				CurrentValue = Combine(CurrentValue, Math.Floor(value));
			else
			{
				CurrentValue = Math.Floor(value);
				HasValue = true;
			}
			return true;
		}

		public object Result
		{
			get 
			{
				if (HasError) return TFlxFormulaErrorValue.ErrNum;
				// An argument list that supplied no values gives an error rather than a default of
				// zero.
				if (!HasValue) return TFlxFormulaErrorValue.ErrNum;

				return CurrentValue;
			}
		}
		#endregion
	}

	// Greatest common divisor.
	internal class GcdAccumulator : GcdLcmAccumulator
	{
		protected override double Combine(double accumulated, double value)
		{
			return Gcd(accumulated, value);
		}

		internal static double Gcd(double a, double b)
		{
			//http://en.wikipedia.org/wiki/Euclidean_algorithm
			while (a != 0 && b != 0)
				if (a > b)
					a %= b;
				else
					b %= a;
			// One side reaching zero leaves the divisor in the other; with both inputs zero the
			// result is 0.
			if (a == 0)
				return b;
			return a;
		}
	}

	// Least common multiple.
	internal class LcmAccumulator : GcdLcmAccumulator
	{
		protected override double Combine(double accumulated, double value)
		{
			double gcd = GcdAccumulator.Gcd(accumulated, value);
			// A zero gcd means both values are zero, and the LCM is then taken as 0 instead of
			// dividing by zero.
			if (gcd == 0) return 0;
			// For 4 and 6, gcd 2 gives 4*6/2 = 12.
			return accumulated * value/gcd;
		}
	}

	/// <summary>
	/// Calculates a GCD value.
	/// </summary>
	public class GcdImpl : BaseGCDLCM
	{
		/// <summary>
		/// Creates an instance of the GCD Function.
		/// </summary>
		public GcdImpl() : base("GCD")
		{
		}

		internal override GcdLcmAccumulator CreateAccumulator()
		{
			return new GcdAccumulator();
		}
	} //GCD


	/// <summary>
	/// Calculates a LCM value.
	/// </summary>
	public class LcmImpl : BaseGCDLCM
	{
		/// <summary>
		/// Creates an instance of the LCM Function.
		/// </summary>
		public LcmImpl()
			: base("LCM")
		{
		}

		internal override GcdLcmAccumulator CreateAccumulator()
		{
			return new LcmAccumulator();
		}
	} //LCM
} //Namespace
