/*
 * Returns today's date as a whole-day serial number in the workbook's date system, dropping the
 * current time; it takes no arguments.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class TableCommand: TFunctionToken
	{
		internal TableCommand(TParsedTokenKind node, TFunctionAndCache function): base(0, node, function) { }

		internal override object Evaluate(TParsedTokenList evaluator, TFormulaCellContext workbook, TRangeAggregator range, TEvalState source, TEvaluationId watcher)
		{
			return Math.Floor(FlxDateTime.ToOADate(DateTime.Now, workbook.Dates1904));
		}
	}
}
