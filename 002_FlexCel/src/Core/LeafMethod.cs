/*
 * Yields true for every formula error value except ErrNA, while non-error values give false,
 * checked per array element.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class LeafMethod: NamespaceEntry
	{
		internal LeafMethod(TParsedTokenKind identity, TFunctionAndCache context):
			base(identity, context){}

		protected override object Intern(object o)
		{
			return o is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)o != TFlxFormulaErrorValue.ErrNA;
		}
	}
}
