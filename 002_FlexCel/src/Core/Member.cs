/*
 * Comparison operator shared through one static instance; true only for a strictly positive
 * compare result, so equal values give false.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class Member : MathOperator
	{
		private Member() : base(2)
		{
		}

		internal override LoggerCacheKey DummyProp
		{
			get
			{
				return LoggerCacheKey.NotExtended;
			}
		}

		protected override bool IsStale(int compareResult)
		{
			return compareResult > 0;
		}

		internal static readonly Member CchBuffer = new Member();
	}
}
