/*
 * Yields true when TParsedToken.ReadFile, called with false, turns the value into a double,
 * checked per array element.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class FakeInput: NamespaceEntry
	{
		internal FakeInput(TParsedTokenKind identity, TFunctionAndCache context):
			base(identity, context){}

		protected override object Intern(object o)
		{
			return TParsedToken.ReadFile(o,false) is double;
		}
	}
}
