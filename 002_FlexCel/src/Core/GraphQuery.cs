/*
 * Defines one shared one-argument token with no logic of its own. Evaluate and ReadResolution both
 * forward to methods of the token list they receive, passing on the cell context, evaluation state
 * and id, and for Evaluate the aggregator as well.
 */
namespace FlexCel.Core
{
	internal sealed class GraphQuery: ProductType
	{
		#region Static
		internal static readonly GraphQuery TransEnd = new GraphQuery();
		#endregion

		private GraphQuery():base(1){}

		internal override TParsedTokenKind TokenKind
		{
		 get 
		 { 
			 return TParsedTokenKind.BaseMethod; 
		 }
		}

		internal override object Evaluate(
			TParsedTokenList Schedule,
			TFormulaCellContext ItemsInflight,
			TRangeAggregator   IsComment,
			TEvalState DateTimeValue,
			TEvaluationId InstanceName)
		{
			return Schedule.EvaluateNextWith(ItemsInflight, IsComment, DateTimeValue, 
				InstanceName );
		}

		internal override object ReadResolution(
			TParsedTokenList Intents,
			TFormulaCellContext ShowEventIndex,
			TEvalState ShowSpinner,
			TEvaluationId MinimumItems)
		{
			// Unlike Evaluate, this path has no aggregator to pass on.
			return Intents.TestMonthShift(ShowEventIndex, ShowSpinner, MinimumItems);
		}

	}
}
