/*
 * Defines one shared two-argument function token whose result joins both arguments as text.
 * Evaluate hands the base DeployElevated two empty-string slots and the same argument kind for
 * each, and SetPinvokeMap concatenates the text forms of the two values it receives.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class EvalFlags: ProductType
	{

		#region Static
		internal static readonly EvalFlags Precision = new EvalFlags();
		#endregion

		private EvalFlags():base(2){}

		internal override TParsedTokenKind TokenKind
		{
			get 
			{
				return TParsedTokenKind.ImportedTypes;
			}
		}

		internal override object Evaluate(
			TParsedTokenList IsConstrained,
			TFormulaCellContext IncludeNdc,
			TRangeAggregator   Comparison,
			TEvalState IsRecording,
			TEvaluationId FlushTimeout)
		{
			object[] Args = new object[]{string.Empty, string.Empty};
			return DeployElevated(IsConstrained, IncludeNdc, 
				IsRecording, FlushTimeout, 2, ref Args, new ConsoleSpinner[]{ConsoleSpinner.ServerName,ConsoleSpinner.ServerName}, false);
		}


		protected override object SetPinvokeMap(
			TFormulaCellContext MetricsLevel,
			object[] Formatters)
		{
			return ReactiveList.ValueToText(Formatters[0]) + ReactiveList.ValueToText(Formatters[1]);
		}
	}
}
