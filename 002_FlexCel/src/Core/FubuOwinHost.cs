/*
 * Yields true only for the ErrNA error value, so other errors and non-error values give false, per
 * array element.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class FubuOwinHost: NamespaceEntry
	{
		internal FubuOwinHost(TParsedTokenKind identity, TFunctionAndCache context):
			base(identity, context){}

		protected override object Intern(object o)
		{
			return o is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)o == TFlxFormulaErrorValue.ErrNA;
		}
	}
}
