/*
 * Returns the current local date and time as a serial number in the workbook's date system, with
 * the time as the fraction; it takes no arguments.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class RgbFixture: TFunctionToken
	{
		internal RgbFixture(TParsedTokenKind node, TFunctionAndCache function): base(0, node, function) { }

		internal override object Evaluate(TParsedTokenList evaluator, TFormulaCellContext workbook, TRangeAggregator range, TEvalState source, TEvaluationId watcher)
		{
			return FlxDateTime.ToOADate(DateTime.Now, workbook.Dates1904);
		}
	}
}
