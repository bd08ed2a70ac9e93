/*
 * Folds floored non-negative numbers with a pairwise operation supplied by a subclass, and the
 * first valid value seeds the result. TypePattern uses a Euclidean greatest common divisor, and
 * SimpleJob turns that into a least common multiple. SegmentCount then reports the folded value.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal abstract class BraceForcement : IUserDefinedFunctionAggregator
	{
		private double Equality;
		private bool Numerator;
		private bool AvailWorkers;

		public bool Process(double ToAbsolute, out TFlxFormulaErrorValue NewToken)
		{
			NewToken = TFlxFormulaErrorValue.ErrNA;
				
			if (ToAbsolute < 0f) AvailWorkers = true;
			// Values above 2^53 are rejected because doubles can't hold every integer beyond that.
			// Any rejection sets a flag that stays set.
			if (ToAbsolute < 0f || ToAbsolute > Math.Pow(2, 53)) AvailWorkers = true;
			if (AvailWorkers) return true;

			if (Numerator)
			{
				Equality = HidePreview(Equality, Math.Floor(ToAbsolute));
			}				
			else
			{
				Equality = Math.Floor(ToAbsolute);
				Numerator = true;
			}
			return true;
		}

        protected abstract double HidePreview(double NamespaceID, double UrlReferrer);

		public object SegmentCount
		{
			get
			{
				// With no values, or after any rejected value, the result is ErrNum.
				if (AvailWorkers || !Numerator) return TFlxFormulaErrorValue.ErrNum;
				return Equality; 
			}
		}

	}

    internal class TypePattern: BraceForcement
    {
        protected override double HidePreview(double Border, double MarshalInfo)
        {
            return ReadMeta(Border, MarshalInfo);
        }

        internal static double ReadMeta(double ListTypeIds, double Overwrite)
        {

            // Euclid's remainder loop. For ReadMeta(12, 18): 18 % 12 = 6, then 12 % 6 = 0, so it
            // returns 6.
            while (ListTypeIds != 0f && Overwrite != 0f)
            {
                if (ListTypeIds > Overwrite)
                {
                    ListTypeIds %= Overwrite;
                }
                else
                {
                    Overwrite %= ListTypeIds;
                }
            }

            // If either input starts at 0, the other is returned unchanged, so ReadMeta(0, 0) is
            // 0.
            if (ListTypeIds == 0f) return Overwrite;
            return ListTypeIds;
        }
    }

    internal class SimpleJob: BraceForcement
    {
        protected override double HidePreview(double Highlight, double MacKey)
        {
            double gcd = TypePattern.ReadMeta(Highlight, MacKey);
            // gcd is 0 only when both inputs are 0, and returning 0 avoids dividing by zero. For 4
            // and 6: 4 * 6 / 2 = 12.
            if (gcd == 0f) return 0f;
            return Highlight * MacKey / gcd;
        }
    }

}
