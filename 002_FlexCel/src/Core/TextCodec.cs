/*
 * A ComLogger variant that takes the square root of the base result when it is a double; any other
 * result passes through unchanged. A negative double gives NaN from Math.Sqrt.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class TextCodec:ComLogger
	{
		internal TextCodec(TParsedTokenKind KeyMaker, TFunctionAndCache ExtraParam, int Identifiers):base(KeyMaker, ExtraParam, Identifiers){}

		internal override object Evaluate(TParsedTokenList AllTypes, TFormulaCellContext DelayStatus, TRangeAggregator IntoIdentifier, TEvalState ReceiveCalls, TEvaluationId UnexpectedType)
		{
			object o =  base.Evaluate(AllTypes, DelayStatus, IntoIdentifier, ReceiveCalls, UnexpectedType);
			if (o is double) return Math.Sqrt((double)o);

			return o;
		}
	}
}
