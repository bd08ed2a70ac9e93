/*
 * Singleton Accessor built with 0 whose Evaluate ignores every argument, including the token list
 * and the evaluation state, and always returns ParamTable.TargetsByLevel.
 */
using FlexCel.Core;

namespace FlexCel.Core;

internal class EmittedEvent : Accessor
{
	internal static readonly EmittedEvent BytesReceived = new EmittedEvent();

	internal override TParsedTokenKind TokenKind => TParsedTokenKind.CancelPrompt;

	private EmittedEvent()
		: base(0)
	{
	}

	internal override object Evaluate(TParsedTokenList SelectColumns, TFormulaCellContext FormsAuth, TRangeAggregator SwitchListType, TEvalState DatabaseSchema, TEvaluationId AlphaOnly)
	{
		return ParamTable.TargetsByLevel;
	}
}
