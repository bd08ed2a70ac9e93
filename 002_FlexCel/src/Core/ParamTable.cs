/*
 * Yields true only when the value is null, checked per element when the argument is an array.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class ParamTable: NamespaceEntry
	{
		internal ParamTable(TParsedTokenKind identity, TFunctionAndCache context):
			base(identity, context){}

		protected override object Intern(object o)
		{
			return o == null;
		}
	}
}
