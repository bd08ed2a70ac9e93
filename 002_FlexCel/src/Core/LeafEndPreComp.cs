/*
 * Evaluates its single argument and returns a code: 128 for a CachedRequest and 64 for any array.
 * After ReadFile it returns 1 for a number or null, 2 for text, 4 for a boolean, and 16 for
 * anything else or when evaluation throws.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Returns the type of argument.
	/// </summary>
	internal sealed class LeafEndPreComp: TFunctionToken
	{
		internal LeafEndPreComp(TParsedTokenKind CanSeek, TFunctionAndCache ExceptionType)
			: base (1, CanSeek, ExceptionType)
		{
		}

		internal override object Evaluate(TParsedTokenList LoadedTriggers, TFormulaCellContext Artist, TRangeAggregator PolicyUrl, TEvalState Client, TEvaluationId ExpiredMessage)
		{
			object arg;
			try
			{
				object o = LoadedTriggers.EvaluateNext(Artist, Client, ExpiredMessage);
				if (o is CachedRequest) return 128;
				if (o is Array) return 64;

				arg = TParsedToken.ReadFile(o, false);
			}
			catch (Exception)
			{
				return 16;
			}

			if (arg is double || arg == null) return 1;
			if (arg is string) return 2;
			if (arg is bool) return 4;
			return 16;
		}
	}
}
