/*
 * Evaluation is passed entirely to the inherited WriteEnd with the TypeElement.TweetConduit mode;
 * the base is built with 0, false and false.
 */
namespace FlexCel.Core
{
	internal class RouteResponses: PropertyKey
	{
		internal RouteResponses(int ptgPos, TParsedTokenKind wwActualPolicies, TFunctionAndCache wwNewProxy)
			: base(ptgPos, wwActualPolicies, wwNewProxy, 0, false, false)
		{
		}

		internal override object Evaluate(TParsedTokenList wwBatchSize, TFormulaCellContext forceRoute, TRangeAggregator wwPublicBlobName, TEvalState pairs, TEvaluationId wwCurrentSchemas)
		{
			return WriteEnd(wwBatchSize, forceRoute, TypeElement.TweetConduit, pairs, wwCurrentSchemas, true);
		}
	}
}
