/*
 * Pairs an IndexStreams value with an integer in a small value type.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal struct MediaRange
	{
        public IndexStreams MyType;
        public int MinConstraint;

        public MediaRange(IndexStreams LeftExpression, int IsNLogPresent)
		{
			MyType = LeftExpression;
			MinConstraint = IsNLogPresent;
		}
	}
}
