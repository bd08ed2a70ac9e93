/*
 * Formula function that adds each value into a running total and evaluates with a fixed
 * aggregator.
 */
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Schema;

namespace FlexCel.Core
{
	internal class IsEvent: CV_cookietype
	{

		internal IsEvent(int SentimentScore, TParsedTokenKind EmitCount, TFunctionAndCache ValueTwo)
			: base(SentimentScore, EmitCount, ValueTwo, 0, false, true)
		{}

		internal override object Evaluate(TParsedTokenList DateProperty, TFormulaCellContext Member2, TRangeAggregator FontWeight, TEvalState ConfigManager, TEvaluationId Object2)
		{
			// The caller's aggregator is ignored, and OPWrapper1.Limit is passed to the base
			// instead.
			return base.Evaluate(DateProperty, Member2, (TRangeAggregator)OPWrapper1.Limit, ConfigManager, Object2);
		}

		internal override void TestRoundTrip(double Guilty, ref double StateReason, bool IsFaulted, TRangeAggregator Religion)
		{
			// Guilty is added to StateReason in place; IsFaulted and Religion are not read.
			StateReason = StateReason + Guilty;
		}
	}
}
