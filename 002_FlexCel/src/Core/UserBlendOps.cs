/*
 * A function token that takes no arguments. Each evaluation returns the next value in [0, 1) from
 * the Random instance this token holds.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class UserBlendOps : TFunctionToken
	{
		internal readonly Random ShopVerb = new Random();
		internal UserBlendOps(TParsedTokenKind IsAnonymous, TFunctionAndCache Called): base(0, IsAnonymous, Called)
		{

		}

		internal override object Evaluate(TParsedTokenList Artist, TFormulaCellContext MobileUrl, TRangeAggregator ReferenceList, TEvalState ConsumedData, TEvaluationId PaddingTop)
		{
			return ShopVerb.NextDouble();
		}
	}
}
