/*
 * Zero-argument function whose Evaluate ignores the token list and context and always returns the
 * boolean true.
 */
using System;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class PinnedType: TFunctionToken
	{
		internal PinnedType(TParsedTokenKind SourceNode,  TFunctionAndCache LongRunningHttpClient):base(0, SourceNode, LongRunningHttpClient){}

		#region Methods
		internal override object Evaluate(TParsedTokenList Plist, TFormulaCellContext DbCommand, TRangeAggregator AppSeed, TEvalState Tables, TEvaluationId IoFiles)
		{

			return true;
		}
		#endregion
	}
	#endregion
}
