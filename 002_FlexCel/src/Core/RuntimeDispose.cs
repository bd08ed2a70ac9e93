/*
 * A formula function with no arguments that returns the current local date and time as a serial
 * number, using the workbook's 1904 date setting.
 */
#region Using directives

using System;

using FlexCel.Core;

#endregion

namespace FlexCel.Core
{
	internal sealed class RuntimeDispose: TFunctionToken
	{
		internal RuntimeDispose(TParsedTokenKind Namespace, TFunctionAndCache SlidingTimeout)
			: base(0, Namespace, SlidingTimeout)//Fixed, 0 parameters
		{
		}

		internal override object Evaluate(TParsedTokenList TryToken, TFormulaCellContext EndDateTime, TRangeAggregator Normalize, TEvalState NamingStyle, TEvaluationId ThreeSection)
		{
			return FlxDateTime.ToOADate(DateTime.Now, EndDateTime.Dates1904);
		}
	}
}
