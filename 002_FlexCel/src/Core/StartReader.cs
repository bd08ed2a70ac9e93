/*
 * Comparison operator shared through one static instance; true for any nonzero compare result, so
 * only equal operands give false.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class StartReader : MathOperator
	{
		private StartReader() : base(2)
		{
		}

		internal override LoggerCacheKey DummyProp
		{
			get
			{
				return LoggerCacheKey.BrokerRaw;
			}
		}

		protected override bool IsStale(int compareResult)
		{
			return compareResult != 0;
		}

		internal static readonly StartReader TheEncoding = new StartReader();
	}
}
