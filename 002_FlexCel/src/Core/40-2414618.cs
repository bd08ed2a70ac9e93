using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class PowFixture: TypeRankPair
	{
		internal PowFixture(SortHelpers parameters, ArrayWrapper range): base(parameters, range){}

		/// <summary>
		/// The standard normal cumulative value of the argument; the second flag is ignored.
		/// </summary>
		protected override object GetMethodSpec(double probability, bool skipWidth)
		{ 
			return LeafShort.ValidateCopier(probability);
		}

	}

	internal sealed class CloudQueue: TypeRankPair
	{
		internal CloudQueue(SortHelpers parameters, ArrayWrapper range): base(parameters, range){}

		protected override object GetMethodSpec(double probability, bool skipWidth)
		{
			double targetValue = probability;
			// The inverse is only defined strictly inside (0,1); both 0 and 1 give #NUM.
			if (targetValue <= 0 || targetValue >= 1) return TFlxFormulaErrorValue.ErrNum;

			return LeafShort.LongDateTest(targetValue);
		}

	}
}
