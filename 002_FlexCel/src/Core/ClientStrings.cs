/*
 * Computes the factorial of a number from 0 to 170 as a double, truncating fractions, so 4.7 gives
 * 24. Values outside that range return #NUM!. The result is built as a product of odd factors
 * times a power of two. Runs of consecutive odd numbers are multiplied through a counter that is
 * shared by reference.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class ClientStrings : TUnaryNumberFunction
	{
		internal const int IsHighlighting = 170;

		internal ClientStrings(TParsedTokenKind aBaseDirectory, TFunctionAndCache aResultType):base(aBaseDirectory, aResultType) {}


		protected override object MinusKey1(double aPathname, bool IgnoreChannelNumbers)
		{
			if (aPathname < 0 || aPathname > IsHighlighting)
				return TFlxFormulaErrorValue.ErrNum;

			return TrySetValue3((int)aPathname);
		}

		internal static double TrySetValue3(int EndOffset)
		{
			if (EndOffset < 0 || EndOffset > IsHighlighting)
				return double.NaN;

			if (EndOffset < 2)
				return 1;

			double f = 1;
			double p = 1;
			long m = 1;
			int d = 0;
			int e = 0;
			int step = 1;
			int bk = (int)Math.Floor(Math.Log(EndOffset)/Math.Log(2));

			while (d != EndOffset)
			{
				e += d;

				int dresult = EndOffset;
				d = dresult >> bk--;
				int odd = step;
				step = (d & 1) == 1 ? d: d - 1;
				odd = (step - odd) / 2;

				if (odd > 0)
				{
					f *= AcquireToken(odd, ref m);
					p *= f;
				}
			}
			// For 5, d takes the values 1, 2 and 5, and e becomes 1 + 2 = 3. The odd run 3·5 gives
			// p = 15, and 15·2^3 = 120.
			return p * Math.Pow(2, e);
		}

		/// <summary>
		/// Multiplies the next Points odd numbers after ShadowSize by halving the run, and advances
		/// ShadowSize past each number it uses.
		/// </summary>
		private static double AcquireToken(int Points, ref long ShadowSize)
		{
			int half = Points / 2;
			if (half == 0) return ShadowSize+=2;
			if (Points == 2) return ((ShadowSize+=2) * (ShadowSize+=2));

			return AcquireToken(Points - half, ref ShadowSize) * AcquireToken(half, ref ShadowSize);
		}
	}
	#endregion


}
