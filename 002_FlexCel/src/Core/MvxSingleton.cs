/*
 * Evaluation goes straight to the inherited BindBlob with the GetSubstring.LastPartition mode and
 * a final true flag.
 */
namespace FlexCel.Core
{
	internal class MvxSingleton: PropertyKey
	{
		internal MvxSingleton(int ptgPos, TParsedTokenKind wwCounterType, TFunctionAndCache wwShowLogo)
			: base(ptgPos, wwCounterType, wwShowLogo, 0, true, false)
		{
		}

		internal override object Evaluate(TParsedTokenList wwBaseType, TFormulaCellContext wwWarningAssert, TRangeAggregator wwDateTime3, TEvalState wwFieldOfView, TEvaluationId wwNearest)
		{
			return BindBlob(wwBaseType, wwWarningAssert, GetSubstring.LastPartition, wwFieldOfView, wwNearest, true);
		}
	}
}
