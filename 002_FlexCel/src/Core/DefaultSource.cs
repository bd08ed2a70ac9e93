/*
 * Operator with symbol "+/" whose value at an index is the Converters result plus the PairSplitter
 * result, divided by the StubFullUrl result, all given the same index, rect and seed.
 */
using System;

namespace FlexCel.Core
{
	internal class DefaultSource : MemberMapBase
	{
		protected override double GetValidator(int index, TDrawingRelativeRect rect, Guid seed)
		{
			return (Converters.GetConsumerKey(index, rect, seed) + PairSplitter.GetConsumerKey(index, rect, seed)) / StubFullUrl.GetConsumerKey(index, rect, seed);
		}

		internal override string HasTable()
		{
			return "+/";
		}

		public override SparkleShare CountedWrap(SettingsModule LN)
		{
			return ColumnType(new DefaultSource(), LN);
		}
	}
}
