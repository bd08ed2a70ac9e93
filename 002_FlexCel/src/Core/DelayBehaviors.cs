/*
 * Yields true when a value is any formula error value, and false otherwise, checked per array
 * element.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class DelayBehaviors: NamespaceEntry
	{
		internal DelayBehaviors(TParsedTokenKind identity, TFunctionAndCache context):
			base(identity, context){}

		protected override object Intern(object o)
		{
			return o is TFlxFormulaErrorValue;
		}
	}
}
