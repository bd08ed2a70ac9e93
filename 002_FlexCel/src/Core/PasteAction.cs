/*
 * A formula function that takes no arguments and always evaluates to the #N/A error, whatever
 * context it is given.
 */
#region Using directives


using FlexCel.Core;

#endregion

namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for ERR_NA.
	/// </summary>
	internal sealed class PasteAction: TFunctionToken
	{
		internal PasteAction(TParsedTokenKind RecordCount, TFunctionAndCache IsAbsoluteUri)
			: base(0, RecordCount, IsAbsoluteUri) //NA(), 0 parameters
		{
		}

		internal override object Evaluate(TParsedTokenList ReturnTo, TFormulaCellContext Mirror, TRangeAggregator ViewPath, TEvalState Warnings, TEvaluationId RequestDate)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}
	}
}
