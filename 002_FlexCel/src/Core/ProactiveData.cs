/*
 * Comparison operator shared through one static instance; true when the compare result is zero or
 * negative, so equal operands give true.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class ProactiveData : MathOperator
	{
		private ProactiveData() : base(2)
		{
		}

		internal override LoggerCacheKey DummyProp
		{
			get
			{
				return LoggerCacheKey.Margin;
			}
		}

		protected override bool IsStale(int compareResult)
		{
			return compareResult <= 0;
		}

		internal static readonly ProactiveData AdtTokenHeader = new ProactiveData();
	}
}
