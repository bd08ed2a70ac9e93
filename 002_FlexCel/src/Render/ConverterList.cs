/*
 * Pairs an integer with an array of doubles, both set by the constructor.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct ConverterList
	{
		public int AmbiguousMatch;
		public double[] EpochPosition;

		public ConverterList(int IntValues, double[] IsWildcard)
		{
			AmbiguousMatch = IntValues;
			EpochPosition = IsWildcard;
		}
	}
}
