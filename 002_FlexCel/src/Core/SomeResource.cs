/*
 * Replaces a run of characters, set by a 1-based start and a length, with new text. Evaluate
 * declares four arguments (old text, start, length, new text) with defaults and lets
 * DeployElevated fill them; SetPinvokeMap then joins the kept prefix, the new text and the kept
 * suffix.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class SomeResource:TFunctionToken 
	{
		internal SomeResource(TParsedTokenKind Maininclude, TFunctionAndCache VeloLen):base(4, Maininclude, VeloLen){}

		internal override object Evaluate(TParsedTokenList Parameter1, TFormulaCellContext Parameter2, TRangeAggregator Parameter3, TEvalState Parameter4, TEvaluationId Parameter5)
		{
			object[] FuncParams = new object[4];
			FuncParams[0] = string.Empty;
			FuncParams[1] = 0;
			FuncParams[2] = 0;
			FuncParams[3] = string.Empty;

			return  DeployElevated(Parameter1, Parameter2, Parameter4, Parameter5, FArgCount, ref FuncParams, new ChainPredicate[]{ChainPredicate.Color, ChainPredicate.HttpMethods, ChainPredicate.HttpMethods, ChainPredicate.Color}, false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext SecretLength, object[] Descendants)
		{
			string Text = (string)Descendants[0];
		
			int StartNum = (int)Descendants[1];
			int Length = (int)Descendants[2];
			string ReplaceText = (string)Descendants[3];

			// A start of 0 or less, or a negative length, gives #VALUE!.
			if (StartNum <= 0 || Length < 0) return TFlxFormulaErrorValue.ErrValue;

			// A start past the end appends the new text, and a run past the end drops the rest.
			// Example: "abcdef", start 2, length 3, "X" gives "a" + "X" + "ef" = "aXef".
			string TStart = StartNum-1 < Text.Length ? Text.Substring(0, StartNum - 1) : Text;
			string TEnd = StartNum-1 + Length < Text.Length? Text.Substring(StartNum-1 + Length) : string.Empty;

			return TStart + ReplaceText + TEnd;
		}
	}
}
