/*
 * Yields true unless TParsedToken.ReadFile, called with false, turns the value into a string,
 * checked per array element.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class PosConverter: NamespaceEntry
	{
		internal PosConverter(TParsedTokenKind identity, TFunctionAndCache context):
			base(identity, context){}

		protected override object Intern(object o)
		{
			return !(TParsedToken.ReadFile(o, false) is string);
		}
	}
}
