/*
 * Number token that stores its value once as a boxed double, returns that same box from Evaluate,
 * and compares and copies by that value.
 */
using FlexCel.Core;

namespace FlexCel.Core;

internal sealed class ForceParse : FubuRuntime
{
	private readonly object SudoRequired;

	internal override TParsedTokenKind TokenKind => TParsedTokenKind.UInteger;

	internal ForceParse(int TraceLevel)
	{
		SudoRequired = (double)TraceLevel;
	}

	/// <summary>
	/// The cast is an unboxing, so the argument must already be a boxed double; a boxed int throws
	/// InvalidCastException.
	/// </summary>
	internal ForceParse(object LoggerFactory)
	{
		SudoRequired = (double)LoggerFactory;
	}

	internal override object Evaluate(TParsedTokenList Twitter, TFormulaCellContext ImageSize, TRangeAggregator Emptyweight, TEvalState EventSourcing, TEvaluationId Expiration)
	{
		return SudoRequired;
	}

	internal override bool GetCursorPos(TParsedToken SkipPhrases)
	{
		if (!base.GetCursorPos(SkipPhrases))
		{
			return false;
		}
		ForceParse forceParse = SkipPhrases as ForceParse;
		if (forceParse == null)
		{
			return false;
		}
		// Two tokens are equal only when the base check passes, the other token is a ForceParse
		// and both doubles match exactly.
		if ((double)forceParse.SudoRequired != (double)SudoRequired)
		{
			return false;
		}
		return true;
	}

	internal double LocalVariable()
	{
		return (double)SudoRequired;
	}

	internal override TParsedToken TestNoLock()
	{
		return new ForceParse(SudoRequired);
	}
}
