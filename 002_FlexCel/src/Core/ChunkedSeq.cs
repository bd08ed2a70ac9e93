/*
 * Two-operand numeric operator shared through one static instance; it returns the second value
 * minus the first, so 3 and 10 give 7.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class ChunkedSeq : TableUtilities
	{
		private ChunkedSeq() : base(2)
		{
		}

		internal override LoggerCacheKey DummyProp
		{
			get
			{
				return LoggerCacheKey.Setter;
			}
		}

		protected override object RandomShuffle(double first, double second)
		{
			return -first + second;
		}

		internal static readonly ChunkedSeq Hostname = new ChunkedSeq();
	}
}
