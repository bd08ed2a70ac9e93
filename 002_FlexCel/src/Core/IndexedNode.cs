/*
 * Yields true when TParsedToken.ReadFile, called with false, turns the value into a string,
 * checked per array element.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class IndexedNode: NamespaceEntry
	{
		internal IndexedNode(TParsedTokenKind identity, TFunctionAndCache context):
			base(identity, context){}

		protected override object Intern(object o)
		{
	        return TParsedToken.ReadFile(o,false) is string;
		}
	}
}
