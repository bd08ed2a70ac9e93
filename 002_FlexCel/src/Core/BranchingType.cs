/*
 * Numeric operator shared through one static instance; its calculation divides the value by 100,
 * so 50 yields 0.5.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class BranchingType : TableUtilities
	{
		private BranchingType() : base(1)
		{
		}

		internal override LoggerCacheKey DummyProp
		{
			get
			{
				return LoggerCacheKey.CaretOpacity;
			}
		}

		protected override object RandomShuffle(double value, double unused)
		{
			return value / 100.0;
		}

		internal static readonly BranchingType LockOnInsert = new BranchingType();
	}
}
