/*
 * A function token taking no arguments. Its evaluation always yields #N/A, whatever context and
 * state it is given.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class OpenType : TFunctionToken
	{
		internal OpenType(TParsedTokenKind Defines, TFunctionAndCache FauxResultPath)
			: base(0, Defines, FauxResultPath)
		{
		}

		internal override object Evaluate(TParsedTokenList BookMeeting, TFormulaCellContext CheckSum, TRangeAggregator TimeFormatDays, TEvalState Street2, TEvaluationId SetIsSpecified)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}

	}
}
