/*
 * Takes no arguments and returns the current local date and time as a serial under the workbook's
 * Dates1904 setting, so each evaluation gives a new value.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Returns the current date and time
	/// </summary>
	internal sealed class WhereClass: TFunctionToken
	{
		internal WhereClass(TParsedTokenKind IsMetaData, TFunctionAndCache ReduceFunction)
			: base (0, IsMetaData, ReduceFunction)
		{
		}

		internal override object Evaluate(TParsedTokenList Responses, TFormulaCellContext VisualLength, TRangeAggregator ErrorCode, TEvalState EndDate, TEvaluationId ValueString)
		{
			return FlxDateTime.ToOADate(DateTime.Now, VisualLength.Dates1904);
		}

	}
}
