/*
 * Computes n! for a formula argument truncated to an integer from 0 to 170, by multiplying odd
 * factors and then scaling by a power of two.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A class that computes the factorial of a number.
	/// </summary>
	internal sealed class GradientTool: TUnaryNumberFunction
	{
		/// <summary>
		/// 171! overflows a double.
		/// </summary>
		internal const int OffStart = 170; //max fact supported

		internal GradientTool(TParsedTokenKind CurLogger, TFunctionAndCache PrevLogger)
			: base(CurLogger, PrevLogger)
		{
		}

		protected override object MinusKey1(double Id, bool CaseSensitive)
		{
			if (Id < 0 || Id > OffStart) return TFlxFormulaErrorValue.ErrNum;
			return FormatWith(checked((int)Id));
		}

		internal static double FormatWith(int Begin)
		{
			if (Begin < 0 || Begin > OffStart) return Double.NaN;
			if (Begin < 2) return 1;
			double acum1 = 1;
			double acum = 1;
			long longacum = 1;
			int Prime = 0;
			int prevOddFactors = 0;
			int oddFactors = 1;
			int maxMul = checked((int)Math.Floor(Math.Log(Begin)/Math.Log(2)));
			// Each pass sets Prime to Begin shifted right by a falling count and multiplies in the
			// odd numbers added since the previous Prime. The earlier Primes are summed as the
			// exponent of two. For 5, the Primes are 1, 2 and 5, so acum becomes 3*5=15 and the
			// exponent 1+2=3, which gives 15*8=120.
			while(Prime != Begin)
			{
				prevOddFactors = checked(prevOddFactors + Prime);
				int p = Begin;
				Prime = p >> maxMul--;

				int oldOddFactors = oddFactors;
				oddFactors = (Prime & 1) == 1 ? Prime: checked(Prime -1);
				oldOddFactors = checked(oddFactors - oldOddFactors)/2;
				if (oldOddFactors > 0)
				{
					acum1 *= Prod(oldOddFactors, ref longacum);
					acum *= acum1;
				}
			}

			return acum*Math.Pow(2, prevOddFactors);
		}

		/// <summary>
		/// Multiplies the next Id odd numbers after LoadProperty by splitting Id in halves.
		/// LoadProperty advances by 2 per factor, so each later call continues the sequence where
		/// the previous one stopped.
		/// </summary>
		private static double Prod(int Id, ref long LoadProperty)
		{
			int g1 = Id/2;
			if (g1 == 0)
				return LoadProperty = checked(LoadProperty + 2);
			if (Id == 2)
				return checked((LoadProperty = checked(LoadProperty + 2))*(LoadProperty = checked(LoadProperty + 2)));

			return Prod(checked(Id - g1), ref LoadProperty)*Prod(g1, ref LoadProperty);
		}
	}
}
