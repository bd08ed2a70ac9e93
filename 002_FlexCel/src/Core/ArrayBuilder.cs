/*
 * Zero-argument formula function whose Evaluate ignores the token list and context and always
 * returns the double 3.141592653589793, the same value as Math.PI.
 */
using System;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class ArrayBuilder: TFunctionToken
	{
		internal ArrayBuilder(TParsedTokenKind CanAccess2,  TFunctionAndCache Package2):base(0, CanAccess2, Package2){}

		#region Methods
		internal override object Evaluate(TParsedTokenList Philosophy2, TFormulaCellContext DataToken, TRangeAggregator BrokenDictionary, TEvalState ConsoleOutput, TEvaluationId AccessToken)
		{
			return 3.141592653589793d;
		}
		#endregion
	}
	#endregion
}
