/*
 * One-argument function that evaluates its argument and passes an error value straight through;
 * otherwise it returns the string TParsedToken.ReadFile gives for that value under the cell's
 * Dates1904 setting.
 */
namespace FlexCel.Core
{
	internal sealed class HttpService: TFunctionToken
	{

		internal HttpService(TParsedTokenKind InvokeAccessor, TFunctionAndCache Attendees): base(1, InvokeAccessor, Attendees)
		{
			
		}

		internal override object Evaluate(TParsedTokenList SecondsRunning, TFormulaCellContext AssistantLogo, TRangeAggregator Confidence, TEvalState SomeBoolean, TEvaluationId Orderings)
		{
			object Description3 = SecondsRunning.EvaluateNext(AssistantLogo, SomeBoolean, Orderings);
			if (Description3 is TFlxFormulaErrorValue) return Description3;
			string Initialize6 = TParsedToken.ReadFile(Description3, AssistantLogo.Dates1904) as string;
			// Any non-string result from ReadFile, including null, becomes an empty string rather
			// than an error.
			if (Initialize6 == null) return string.Empty;
			return Initialize6;
		}
	}
}
