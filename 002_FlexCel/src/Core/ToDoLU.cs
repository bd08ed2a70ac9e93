/*
 * Numeric operator shared through one static instance; its calculation negates the value, so 4
 * yields -4.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class ToDoLU : TableUtilities
	{
		private ToDoLU() : base(1)
		{
		}

		internal override LoggerCacheKey DummyProp
		{
			get
			{
				return LoggerCacheKey.Artists;
			}
		}

		protected override object RandomShuffle(double value, double unused)
		{
			return -value;
		}

		internal static readonly ToDoLU NewKeywordRole = new ToDoLU();
	}
}
