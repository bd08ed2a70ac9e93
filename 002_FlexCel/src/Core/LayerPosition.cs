/*
 * Comparison operator shared through one static instance; true when MathOperator's compare result
 * is zero or positive, so equal values give true.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class LayerPosition : MathOperator
	{
		private LayerPosition() : base(2)
		{
		}

		internal override LoggerCacheKey DummyProp
		{
			get
			{
				return LoggerCacheKey.LpCommand;
			}
		}

		protected override bool IsStale(int compareResult)
		{
			return compareResult >= 0;
		}

		internal static readonly LayerPosition EventReaders = new LayerPosition();
	}
}
