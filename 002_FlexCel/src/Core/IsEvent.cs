using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Schema;

namespace FlexCel.Core
{
	internal class IsEvent: CV_cookietype
	{

		internal IsEvent(int SentimentScore, OperationType EmitCount, TableBehaviors ValueTwo)
			: base(SentimentScore, EmitCount, ValueTwo, 0, false, true)
		{}

		internal override object TestDistinctId(ReadAllEvents DateProperty, DateTimeUtils Member2, DataDirectory FontWeight, ArgModel ConfigManager, ComplexItem Object2)
		{
			// The passed DataDirectory is replaced with OPWrapper1.Limit, so every evaluation uses
			// that same mode.
			return base.TestDistinctId(DateProperty, Member2, (DataDirectory)OPWrapper1.Limit, ConfigManager, Object2);
		}

		internal override void TestRoundTrip(double Guilty, ref double StateReason, bool IsFaulted, DataDirectory Religion)
		{
			// Accumulates a running sum; the flag and directory arguments do not affect it.
			StateReason = StateReason + Guilty;
		}
	}
}
