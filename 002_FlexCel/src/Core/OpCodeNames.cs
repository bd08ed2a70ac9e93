/*
 * Zero-argument function that returns a new Random.NextDouble value in [0, 1) on every evaluation,
 * drawn from the one Random instance held by each OpCodeNames object.
 */
using System;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class OpCodeNames: TFunctionToken
	{
		internal readonly Random AllowedSchemes = new Random(); internal OpCodeNames(TParsedTokenKind CspCompliance2,  TFunctionAndCache Manufacturer):base(0, CspCompliance2, Manufacturer){}

		#region Methods
		internal override object Evaluate(TParsedTokenList Philosophy10, TFormulaCellContext DescEn, TRangeAggregator BrokenDisplay3, TEvalState ExchangeSchema, TEvaluationId ModificationType)
		{
			return (AllowedSchemes).NextDouble();
		}
		#endregion
	}
	#endregion
}
