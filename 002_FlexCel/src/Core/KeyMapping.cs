/*
 * Returns the current local date and time as a serial number in the workbook's 1900 or 1904 date
 * system, taking no arguments.
 */
using System;
using System.ComponentModel;


namespace FlexCel.Core
{
	internal sealed class KeyMapping: TFunctionToken
	{		
		internal KeyMapping(TParsedTokenKind Priority, TFunctionAndCache EmptyGuid)
			: base(0, Priority, EmptyGuid)
		{
		}

		internal override object Evaluate(TParsedTokenList FriendlyName, TFormulaCellContext SourceFilePath, TRangeAggregator WriteTimeout, TEvalState AreaUrl, TEvaluationId TargetElement)
		{
			return FlxDateTime.ToOADate(System.DateTime.Now, SourceFilePath.Dates1904);
		}
	}
}
