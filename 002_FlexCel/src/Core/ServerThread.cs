/*
 * Pass-through token shared as one instance that reports kind GenericTypes. Evaluate forwards to
 * EvaluateNextWith with the caller's mode unchanged, and ReadResolution forwards to
 * TestMonthShift, so neither path alters the result.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class ServerThread : _default
	{
		private ServerThread() : base(1)
		{
		}

		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.GenericTypes;
			}
		}

		internal override object Evaluate(TParsedTokenList evaluator, TFormulaCellContext context, TRangeAggregator mode, TEvalState calcState, TEvaluationId calcStack)
		{
			return evaluator.EvaluateNextWith(context, mode, calcState, calcStack);
		}

		internal override object ReadResolution(TParsedTokenList evaluator, TFormulaCellContext context, TEvalState calcState, TEvaluationId calcStack)
		{
			return evaluator.TestMonthShift(context, calcState, calcStack);
		}

		internal static readonly ServerThread WordList = new ServerThread();
	}
}
