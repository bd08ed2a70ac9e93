/*
 * Evaluates a single argument and returns it as text: an error value passes through unchanged, and
 * anything TParsedToken.ReadFile does not turn into a string becomes the empty string.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// This function returns a text.
	/// </summary>
	internal sealed class DialogIds: TFunctionToken
	{
		internal DialogIds(TParsedTokenKind retValCorrect, TFunctionAndCache modules)
			: base(1, retValCorrect, modules)
		{
		}

		#region Overrides
		internal override object Evaluate(TParsedTokenList debuglimit, TFormulaCellContext PostIOcontext, TRangeAggregator Warden, TEvalState Result1, TEvaluationId Response)
		{
			object args = debuglimit.EvaluateNext(PostIOcontext, Result1, Response);
			if (args is TFlxFormulaErrorValue) return args;

			string ts = TParsedToken.ReadFile(args, PostIOcontext.Dates1904) as string;
			// Non-text results map to an empty string, so the caller never gets null.
			if (ts == null)
				return string.Empty;

			return ts;
		}
		#endregion
	}
}
